/*
 * Sends the assigned _player object back to _startPosition whenever a Player-tagged collider
 * enters, stays in or leaves this trigger while Player.isHuman is false.
 */
using UnityEngine;

public class BackToStart : MonoBehaviour
{
    [SerializeField] private Vector2 _startPosition;
    [SerializeField] private GameObject _player;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.gameObject.tag == "Player" && Player.isHuman == false)
        {
            // This moves the serialized _player reference, not the collider that touched the
            // trigger.
            _player.transform.position = _startPosition;
        }
    }

    /// <summary>
    /// Stay fires on every physics step, so the player is held at the start while overlapping.
    /// </summary>
    private void OnTriggerStay2D(Collider2D collision)
    {
        if(collision.gameObject.tag == "Player" && Player.isHuman == false)
        {
            _player.transform.position = _startPosition;
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if(collision.gameObject.tag == "Player" && Player.isHuman == false)
        {
            _player.transform.position = _startPosition;
        }
    }
}

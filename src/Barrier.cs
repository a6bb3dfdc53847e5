/*
 * Damages Player.instance by 100 on entry and on every physics step that a Player-tagged collider
 * stays inside this trigger while Player.isHuman is false. Death destroys the barrier's own
 * GameObject.
 */
using UnityEngine;

public class Barrier : MonoBehaviour
{
    public static Barrier instance;
    private void Awake()
    {
        // The last Barrier to run Awake becomes the shared instance.
        instance = this;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.gameObject.tag == "Player" && Player.isHuman == false)
        {
            Player.instance.GetDamage(100);
        }
    }
    private void OnTriggerStay2D(Collider2D collision)
    {
        if(collision.gameObject.tag == "Player" && Player.isHuman == false)
        {
            Player.instance.GetDamage(100);
        }
    }
    
    public void Death()
    {
        Destroy(gameObject);
    }
}

/*
 * Hides the win panel at start. On any Player-tagged entry it shows the panel, hides _texts and
 * sets Time.timeScale to 0, which pauses time-scaled updates.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ChangeLevel : MonoBehaviour
{
    [SerializeField] private GameObject _winPanel;
    [SerializeField] private GameObject _texts;

    private void Start() 
    {
        _winPanel.SetActive(false);
    }

    private void OnTriggerEnter2D(Collider2D collision) 
    {
        if (collision.gameObject.tag == "Player")
        {
            _winPanel.SetActive(true);
            _texts.SetActive(false);
            Time.timeScale = 0f;
        }
    }
}

/*
 * Public wrappers that load a scene by build index and quit the application.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ChangeSceneManager : MonoBehaviour
{
    public void ChangeScene(int sceneNumber)
    {
        SceneManager.LoadScene(sceneNumber);
    }
    public void QuitGame()
    {
        Application.Quit();
    }
}

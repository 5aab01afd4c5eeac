/*
 * Menu button handlers that load a scene by build index or quit the application.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PressStart : MonoBehaviour
{
    public void PressButton(int i)
    {
        SceneManager.LoadScene(i);
    }

    public void Exit() {

        Application.Quit();
    
    }

}

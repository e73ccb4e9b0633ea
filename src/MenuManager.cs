/*
 * Handlers for the menu buttons: one loads the scene named Game, the other asks the application to
 * quit and logs it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuManager : MonoBehaviour
{
    public void PlayPressed() => SceneManager.LoadScene("Game");

    public void ExitPressed()
    {
        Application.Quit();
        Debug.Log("Exit");
    }
}

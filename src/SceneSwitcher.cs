/*
 * Provides menu actions that load the scene named "PlayerMovement" or quit the application. The
 * input callback loads only in the performed phase, so the started and canceled phases of the same
 * press do not reload it.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace Ralbetra
{
    public class SceneSwitcher : MonoBehaviour
    {
        public void PressButtonToPlay(InputAction.CallbackContext context)
        {
            if (context.performed)
            {
                PlayGame();
            }
        }
        public void PlayGame()
        {
            SceneManager.LoadScene("PlayerMovement");
        }
        
        public void QuitGame()
        {
            Application.Quit();
        }
    }
}

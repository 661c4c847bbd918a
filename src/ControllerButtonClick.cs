using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;

namespace Ralbetra
{
    /// <summary>
    /// Fires a UI button after its input action has been held for timeToConfirm seconds, showing
    /// progress in a fill image.
    /// </summary>
    public class ControllerButtonClick : MonoBehaviour
    {
        public InputAction action;
        public Button buttonToClick;
        public Image imageFill;

        float confirmTime; 
        public float timeToConfirm;
        bool holding;

        void Awake()
        {
            // The action is enabled here and handlers are attached once; OnDestroy detaches them.
            action.performed += OnClick;
            action.canceled += OnRelease;
            action.Enable();

            holding = false;
        }

        void Update() 
        {
            bool wasFull = confirmTime >= timeToConfirm;
            // If we're holding the button, add to the confirm time, otherwise subtract.
            confirmTime += ( holding ? Time.deltaTime : -Time.deltaTime );
            // Once the time passes the stored time, press the button for the player, once per hold.
            if (confirmTime >= timeToConfirm && !wasFull) 
            {
                buttonToClick.onClick.Invoke();
            }

            // Clamp off the values put in into proper edge case ranges.
            confirmTime = Mathf.Clamp(confirmTime, 0, timeToConfirm);
            // Set the UI overlay image to represent 0-1 based on the confirm time.
            imageFill.fillAmount = confirmTime / timeToConfirm;
        }

        void OnDestroy()
        {
            action.performed -= OnClick;
            action.canceled -= OnRelease;
            action.Disable();
        }

        void OnClick(InputAction.CallbackContext context)
        {
            holding = true;
        }

        void OnRelease(InputAction.CallbackContext context)
        {
            holding = false;
        }
    }
}

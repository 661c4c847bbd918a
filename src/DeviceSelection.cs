/*
 * Drives one controller's panel in the device selection menu. The icon slides left or right to
 * pick a side. Holding confirm while on a side fills a bar for two seconds, then assigns the
 * device to that player through Game. Side is -1 for player one, 0 for unassigned in the middle
 * and 1 for player two, matching Game.GetPlayerMovement. The menu forwards stick moves to MoveLeft
 * or MoveRight and confirm phases to ChangeHoldPhase, and Update eases the visuals toward the
 * targets these set.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Ralbetra
{
    public class DeviceSelection : MonoBehaviour
    {
        public InputDevice device;
        /// <summary>
        /// Holds -1, 0 or 1, since both move methods clamp it to that range.
        /// </summary>
        int selectedPlayer;

        Vector3 targetPosition;
        Color startColor;
        Color targetColor;

        public float xPos = 100;
        // To show whatever player we are on.
        public RectTransform controllerIcon;
        public Image[] arrows;
        public CanvasGroup confirmButton;
        public Image confirmBar;

        bool confirmInProgress;
        float currentHoldTime;
        const float holdTime = 2f;
        bool deviceConfirmed;
        
        // If we've already moved, we don't want to allow holding.
        public bool moved {get; protected set;}

        void Start()
        {
            // Pass by a copy.
            targetPosition = controllerIcon.anchoredPosition;

            startColor = arrows[0].color;
            targetColor = startColor;
        }

        void Update()
        {
            if (deviceConfirmed == false)
            {
                // For side 0 this returns null, so the check only matters once a side is chosen.
                PlayerMovement myMovement = Game.s.GetPlayerMovement(selectedPlayer);
                // If the chosen side already has a controller, the panel is pushed back to the
                // middle and its hold progress is cleared.
                if ( myMovement != null && myMovement.device != null)
                {
                    currentHoldTime = 0;
                    selectedPlayer = 0;
                    GenericMove();
                }

                // Hold progress rises while confirm is held and drains after release; the clamp
                // below keeps it between 0 and 2 seconds.
                currentHoldTime += (confirmInProgress ? Time.deltaTime : -Time.deltaTime);

                // The value is clamped to holdTime every frame, so this becomes true on the first
                // held frame after progress reaches 2 seconds.
                if (currentHoldTime > holdTime)
                {
                    deviceConfirmed = true;
                    SelectDevice();
                }
            }

            currentHoldTime = Mathf.Clamp(currentHoldTime, 0, holdTime);
            Vector3 currentPosition = controllerIcon.anchoredPosition;
            // This is a per-frame fraction, for example 0.25 at 60 fps, so position and colours
            // close a share of the remaining gap each frame.
            float lerpVal = 15f * Time.deltaTime;
            controllerIcon.anchoredPosition = Vector3.Lerp(currentPosition, targetPosition, lerpVal);
            foreach (var item in arrows)
            {
                item.color = Color.Lerp(item.color, targetColor, lerpVal);
            }

            // The confirm prompt fades in on either side (|±1| = 1) and fades out in the middle
            // (0).
            confirmButton.alpha = Mathf.Lerp( confirmButton.alpha, Mathf.Abs(selectedPlayer), lerpVal);
            confirmBar.fillAmount = currentHoldTime / holdTime;
        }
        public void SelectDevice()
        {
            if (selectedPlayer != 0)
            {
                Game.s.AssignDevice(selectedPlayer, device);
            }
        }

        public void MoveLeft()
        {
            if (deviceConfirmed == false)
                {
                    // From -1 this stays at -1, and each call moves at most one step.
                    selectedPlayer = Mathf.Clamp(selectedPlayer - 1, -1, 1);
                    GenericMove();
                }

        }
        public void MoveRight()
        {
            if (deviceConfirmed == false)
                {
                    selectedPlayer = Mathf.Clamp(selectedPlayer + 1, -1, 1);
                    GenericMove();
                }

        }
            
        void GenericMove()
        {
            // Calculate the new rectangle target position.
            targetPosition = new Vector3(selectedPlayer * xPos, 0);
            // Set the new rectangle color based on whether or not a player is selected.
            targetColor = (selectedPlayer != 0) ? Color.clear : startColor;
            // The new position of the message that pops up.
            confirmButton.GetComponent<RectTransform>().anchoredPosition = new Vector3(selectedPlayer * (xPos + 75), 0);
            // Further moves are blocked until the menu calls ResetMovement once the stick returns
            // near centre.
            moved = true;
        }

        public void ResetMovement()
        {
            moved = false;
        }
        public void ChangeHoldPhase(InputActionPhase phase)
        {
            // A press is ignored while the panel is in the middle; a release always ends the hold.
            if (selectedPlayer != 0 || phase == InputActionPhase.Canceled)
            {
                Debug.Log(phase);
                switch (phase)
                {
                    case InputActionPhase.Performed:
                        confirmInProgress = true;
                        break;
                    case InputActionPhase.Canceled:
                        confirmInProgress = false;
                        break;
                }
            }
        }
    }
}

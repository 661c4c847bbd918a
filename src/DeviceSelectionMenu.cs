using UnityEngine;
using UnityEngine.InputSystem;
using System.Collections.Generic;

namespace Ralbetra
{
    /// <summary>
    /// Keeps one DeviceSelection panel per connected gamepad and routes menu input to the panel of
    /// the device that sent it.
    /// </summary>
    public class DeviceSelectionMenu : MonoBehaviour
    {
        public RectTransform deviceGroup;
        public GameObject devicePanelPrefab;
        Dictionary<InputDevice, DeviceSelection> devicePanels;

        void OnEnable()
        {
            // A fresh dictionary on every enable, so panels from an earlier enable are no longer
            // tracked.
            devicePanels = new Dictionary<InputDevice, DeviceSelection>();
            UpdatePanel();
            // if a new controller plugs in, call our "ChangeDevice" function
            InputSystem.onDeviceChange += ChangeDevice;

            Game.s.SetGameState( GameState.DeviceSelection );
            // Hides the menu once both players have devices.
            Game.s.onGameStart.AddListener( Hide );
        }

        void OnDisable()
        {
            InputSystem.onDeviceChange -= ChangeDevice;
            Game.s.onGameStart.RemoveListener( Hide );
        }

        void Hide()
        {
            gameObject.SetActive(false);
        }

        void ChangeDevice(InputDevice device, InputDeviceChange change)
        {
            // SO we need to check to see if thats a controller that
            // has been pugged in / re - connected / disconnected

            // check to see if this is a Gamepad device
            if (device is Gamepad)
            {   
                // Only known devices can lose their panel, and only unknown ones can gain one.
                if (devicePanels.ContainsKey(device))
                {
                    // if something has happend then we need to destroy the panel, +
                    // clean up the devicePanels dictionary

                    if (change == InputDeviceChange.Removed ||
                        change == InputDeviceChange.Disconnected ||
                        change == InputDeviceChange.Disabled)
                    {
                        // The panel object is destroyed before its entry is dropped so no stale
                        // reference stays in the map.
                        Destroy(devicePanels[device].gameObject);
                        devicePanels.Remove(device);
                    }
                }
                else
                {
                    // if something has been added to our controller connection
                    // then spawn / instantiate a new panel and
                    // set its parent to the "DeviceGroup".
                    if(change == InputDeviceChange.Added)
                        devicePanels.Add(device, AddPanel(device));
                }
            }
        }

        public void RegisterConfirm(InputAction.CallbackContext context)
        {
            InputDevice device = context.control.device;
            if (devicePanels.ContainsKey(device))
                devicePanels[device].ChangeHoldPhase(context.phase);
        }

        void UpdatePanel()
        {
            // Destroy is deferred to the end of the frame, so the index loop still visits every
            // child.
            for (int i = 0; i < deviceGroup.childCount; i++)
            {
                Destroy(deviceGroup.GetChild(i).gameObject);
            }

            foreach (InputDevice item in Gamepad.all)
            {
                // Gamepads only; other devices never get a panel.
                devicePanels.Add(item, AddPanel(item));
            }
        }

        public void RegisterMovement(InputAction.CallbackContext context)
        {
            InputDevice device = context.control.device;

            if (devicePanels.ContainsKey(context.control.device))
            {
                // A cancelled action reads as 0 so the stick counts as centred.
                float readX = context.canceled ? 0 : context.ReadValue<float>();
                DeviceSelection deviceSelection = devicePanels[device];
                // The panel learns its device from movement input, so an unmoved panel confirms
                // with no device.
                deviceSelection.device = device;

                // One step per push: beyond 0.7 moves once, and below 0.2 rearms; the gap stops
                // jitter near one threshold from repeating moves.
                if (Mathf.Abs(readX) > 0.7f && deviceSelection.moved == false)
                {
                    if (readX > 0)
                    {
                        deviceSelection.MoveRight();
                    }
                    else
                    {
                        deviceSelection.MoveLeft();
                    }
                }

                if (Mathf.Abs(readX) < 0.2f && deviceSelection.moved == true)
                {
                    deviceSelection.ResetMovement();
                }
            }
        }

        DeviceSelection AddPanel(InputDevice inputDevice)
        {
            GameObject go = Instantiate(devicePanelPrefab, deviceGroup);
            // Hides the first text child in the new panel.
            go.GetComponentInChildren<TMPro.TextMeshProUGUI>().gameObject.SetActive(false);
            return go.GetComponent<DeviceSelection>();
        }
    }
}

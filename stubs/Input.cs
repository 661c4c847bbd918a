// Stand-in for Unity's input system: devices that the host plugs in and takes out, and actions
// whose controls the host presses. No hardware is read.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public enum InputActionPhase
    {
        Started,
        Performed,
        Canceled
    }

    public enum InputDeviceChange
    {
        Added,
        Removed,
        Disconnected,
        Disabled
    }

    public class InputControl
    {
        public InputDevice device { get; protected set; }
    }

    public class InputDevice : InputControl
    {
        public InputDevice()
        {
            device = this;
        }

        public string name { get; internal set; }

        public override string ToString() => name;
    }

    public class Gamepad : InputDevice
    {
        public static IReadOnlyList<Gamepad> all => InputSystem.devices.OfType<Gamepad>().ToList();
    }

    public static class InputSystem
    {
        static readonly List<InputDevice> connected = new List<InputDevice>();

        public static IReadOnlyList<InputDevice> devices => connected;

        public static event Action<InputDevice, InputDeviceChange> onDeviceChange;

        public static TDevice AddDevice<TDevice>(string name) where TDevice : InputDevice, new()
        {
            var device = new TDevice { name = name };
            connected.Add(device);
            DeviceChange(device, InputDeviceChange.Added);
            return device;
        }

        public static void RemoveDevice(InputDevice device)
        {
            connected.Remove(device);
            DeviceChange(device, InputDeviceChange.Removed);
        }

        /// <summary>A listener that throws is logged and the others still hear of the change.</summary>
        static void DeviceChange(InputDevice device, InputDeviceChange change)
        {
            foreach (Action<InputDevice, InputDeviceChange> listener in onDeviceChange?.GetInvocationList() ?? Array.Empty<Delegate>())
            {
                try
                {
                    listener(device, change);
                }
                catch (Exception e)
                {
                    Debug.LogError(e.Message);
                }
            }
        }
    }

    public class InputAction
    {
        bool enabled;

        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public void Enable()
        {
            enabled = true;
        }

        public void Disable()
        {
            enabled = false;
        }

        /// <summary>The host presses a control bound to this action; an action not enabled sends nothing.</summary>
        public void Trigger(CallbackContext context)
        {
            if (!enabled)
                return;
            // A Started phase reaches no event here, whereas Unity's InputAction also raises a
            // started event.
            if (context.performed)
                performed?.Invoke(context);
            if (context.canceled)
                canceled?.Invoke(context);
        }

        public struct CallbackContext
        {
            readonly float value;

            public CallbackContext(InputControl control, InputActionPhase phase, float value)
            {
                this.control = control;
                this.phase = phase;
                this.value = value;
            }

            public InputControl control { get; }
            public InputActionPhase phase { get; }
            public bool performed => phase == InputActionPhase.Performed;
            public bool canceled => phase == InputActionPhase.Canceled;

            /// <summary>
            /// Only a float reading works: ReadValue&lt;Vector2&gt;() unboxes a float as Vector2
            /// and throws InvalidCastException, whereas Unity reads a stick as a Vector2.
            /// </summary>
            public TValue ReadValue<TValue>() where TValue : struct => (TValue)(object)value;

            /// <summary>Pressed at half way or more.</summary>
            public bool ReadValueAsButton() => Mathf.Abs(value) >= 0.5f;
        }
    }
}

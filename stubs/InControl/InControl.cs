// Stand-in for the InControl input library: one gamepad (InputManager.ActiveDevice, also in Devices)
// whose controls read the Value a test sets (all zero at first); WasPressed compares with the previous frame.
using System.Collections.Generic;

namespace InControl
{
    public class InputControl
    {
        public float Value { get; set; }
        public float LastValue { get; private set; }
        public bool IsPressed => Value != 0f;
        public bool WasPressed => IsPressed && LastValue == 0f;

        internal void Commit() => LastValue = Value;

        public static implicit operator bool(InputControl control) => control.IsPressed;
        public static implicit operator float(InputControl control) => control.Value;
    }

    public class TwoAxisInputControl
    {
        readonly InputControl x, y;
        public TwoAxisInputControl(InputControl x, InputControl y) { this.x = x; this.y = y; }
        public float X => x.Value;
        public float Y => y.Value;
    }

    public class InputDevice
    {
        public readonly InputControl LeftStickX = new InputControl(), LeftStickY = new InputControl(),
            RightStickX = new InputControl(), RightStickY = new InputControl(),
            Action1 = new InputControl(), Action2 = new InputControl(),
            LeftTrigger = new InputControl(), RightTrigger = new InputControl(),
            LeftBumper = new InputControl(), RightBumper = new InputControl();

        InputControl[] Buttons => new[] { Action1, Action2, LeftBumper, RightBumper, LeftTrigger, RightTrigger };
        static readonly InputControl none = new InputControl();

        public TwoAxisInputControl LeftStick => new TwoAxisInputControl(LeftStickX, LeftStickY);
        /// <summary>
        /// Direction is the left stick alone in this stub; InControl's Direction also takes the
        /// D-pad into account.
        /// </summary>
        public TwoAxisInputControl Direction => LeftStick;

        public InputControl AnyButton
        {
            get { foreach (var b in Buttons) if (b.IsPressed) return b; return none; }
        }

        internal void Commit()
        {
            foreach (var c in new[] { LeftStickX, LeftStickY, RightStickX, RightStickY }) c.Commit();
            foreach (var b in Buttons) b.Commit();
        }
    }

    public static class InputManager
    {
        public static InputDevice ActiveDevice { get; set; } = new InputDevice();
        public static readonly List<InputDevice> Devices = new List<InputDevice> { ActiveDevice };

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook()
        {
            UnityEngine.Engine.FrameEnd += () => { ActiveDevice.Commit(); foreach (var d in Devices) if (d != ActiveDevice) d.Commit(); };
        }
    }
}

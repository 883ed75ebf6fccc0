// Stand-in of Unity's Input System for running the scripts here: actions with their callbacks, and the
// device's side, which sends a phase and its value to the enabled actions of a name.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public enum InputActionPhase
    {
        Started,
        Performed,
        Canceled
    }

    public class InputAction
    {
        static readonly List<InputAction> enabledActions = new List<InputAction>();

        public InputAction(string name)
        {
            this.name = name;
        }

        public string name { get; }

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public void Enable()
        {
            if (!enabledActions.Contains(this))
            {
                enabledActions.Add(this);
            }
        }

        public void Disable() => enabledActions.Remove(this);

        public static void Raise(string actionName, InputActionPhase phase, object value = null)
        {
            foreach (InputAction action in enabledActions.FindAll(a => a.name == actionName))
            {
                Action<CallbackContext> callback = phase == InputActionPhase.Started ? action.started : phase == InputActionPhase.Performed ? action.performed : action.canceled;
                callback?.Invoke(new CallbackContext(value));
            }
        }

        public struct CallbackContext
        {
            readonly object value;

            public CallbackContext(object value)
            {
                this.value = value;
            }

            /// <summary>
            /// Unboxing throws on a null value or another type; Unity throws
            /// InvalidOperationException on a type mismatch and gives default when no control
            /// drives the action.
            /// </summary>
            public T ReadValue<T>() where T : struct => (T)value;
        }
    }
}

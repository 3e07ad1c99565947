// Stand-in for Unity's API: the Input System package (PlayerInput, named InputActions with their phases,
// interactions, and the mouse). The headless Player feeds it.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public enum InputActionPhase { Disabled, Waiting, Started, Performed, Canceled }

    public interface IInputInteraction { }

    public class InputAction
    {
        public InputAction(string name) { this.name = name; }

        public string name { get; }

        /// <summary>
        /// A new action starts out Waiting, so it raises events at once, unlike Unity, where it
        /// stays Disabled and raises nothing until Enable is called.
        /// </summary>
        public InputActionPhase phase { get; private set; } = InputActionPhase.Waiting;

        private object value;

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        /// <summary>
        /// A value of another type gives default here, unlike Unity, which throws when the
        /// requested type does not match the control's value.
        /// </summary>
        public T ReadValue<T>() where T : struct => value is T t ? t : default;

        /// <summary>Moves the action into a phase and raises that phase's event (the Player's way in).</summary>
        internal void Trigger(InputActionPhase newPhase, object newValue, IInputInteraction interaction)
        {
            value = newValue;
            phase = newPhase;
            var context = new CallbackContext(this, newPhase, newValue, interaction);
            switch (newPhase)
            {
                case InputActionPhase.Started: started?.Invoke(context); break;
                case InputActionPhase.Performed: performed?.Invoke(context); break;
                case InputActionPhase.Canceled: canceled?.Invoke(context); break;
            }
            if (newPhase != InputActionPhase.Started) phase = InputActionPhase.Waiting;
        }

        public struct CallbackContext
        {
            private readonly InputAction m_Action;
            private readonly InputActionPhase m_Phase;
            private readonly object m_Value;

            internal CallbackContext(InputAction action, InputActionPhase phase, object value, IInputInteraction interaction)
            {
                m_Action = action;
                m_Phase = phase;
                m_Value = value;
                this.interaction = interaction;
            }

            public InputAction action => m_Action;

            public InputActionPhase phase => m_Action == null ? InputActionPhase.Waiting : m_Phase;

            public bool started => phase == InputActionPhase.Started;

            public bool performed => phase == InputActionPhase.Performed;

            public bool canceled => phase == InputActionPhase.Canceled;

            public IInputInteraction interaction { get; }

            public T ReadValue<T>() where T : struct => m_Value is T t ? t : default;
        }
    }

    public class InputActionAsset : ScriptableObject
    {
        private readonly Dictionary<string, InputAction> actions = new Dictionary<string, InputAction>();

        public InputAction this[string actionName] =>
            actions.TryGetValue(actionName, out var action) ? action : throw new KeyNotFoundException($"Cannot find action '{actionName}'");

        /// <summary>
        /// A second action with the same name silently replaces the first in the dictionary.
        /// </summary>
        public InputAction AddAction(string name) => actions[name] = new InputAction(name);

        internal InputAction FindAction(string name) => actions.TryGetValue(name, out var action) ? action : null;
    }

    public class PlayerInput : MonoBehaviour
    {
        [SerializeField] private InputActionAsset m_Actions;

        public InputActionAsset actions { get => m_Actions; set => m_Actions = value; }
    }

    public class Vector2Control
    {
        internal Vector2 value;

        public Vector2 ReadValue() => value;
    }

    public class ButtonControl
    {
        internal bool pressed;
        internal bool releasedThisFrame;

        public bool wasReleasedThisFrame => releasedThisFrame;
    }

    public class Mouse
    {
        /// <summary>
        /// There is always a mouse here, unlike Unity, where current is null when no mouse is
        /// connected.
        /// </summary>
        public static Mouse current { get; } = new Mouse();

        public Vector2Control position { get; } = new Vector2Control();

        public ButtonControl leftButton { get; } = new ButtonControl();
    }
}

namespace UnityEngine.InputSystem.Interactions
{
    public class TapInteraction : IInputInteraction { }

    public class SlowTapInteraction : IInputInteraction { }
}

// Stand-in for Unity's Input System package (UnityEngine.InputSystem): a keyboard and a mouse whose
// state the host sets, and actions bound to keys that compare them once a frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public class ButtonControl
    {
        public bool isPressed { get; set; }
    }

    public class Vector2Control
    {
        public Vector2 value { get; set; }

        public Vector2 ReadValue() => value;
    }

    public class Keyboard
    {
        private readonly Dictionary<string, ButtonControl> keys = new Dictionary<string, ButtonControl>();

        public static Keyboard current { get; internal set; } = new Keyboard();

        /// <summary>
        /// A key by the name that ends its binding path: "f" for "&lt;Keyboard&gt;/f".
        /// </summary>
        public ButtonControl this[string key] => keys.TryGetValue(key, out var control) ? control : keys[key] = new ButtonControl();
    }

    public class Mouse
    {
        public static Mouse current { get; internal set; } = new Mouse();

        /// <summary>
        /// In screen pixels, from the bottom left.
        /// </summary>
        public Vector2Control position { get; } = new Vector2Control();
        public ButtonControl rightButton { get; } = new ButtonControl();
    }

    public class InputAction
    {
        internal static readonly List<InputAction> enabledActions = new List<InputAction>();
        private readonly List<(string part, string key)> bindings = new List<(string, string)>();
        private Vector2 value;

        internal InputAction(string binding)
        {
            if (binding != null)
                bindings.Add((null, Key(binding)));
        }

        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        private static string Key(string path) => path.Substring(path.LastIndexOf('/') + 1);

        public void Enable()
        {
            if (!enabledActions.Contains(this))
                enabledActions.Add(this);
        }

        public void Disable() => enabledActions.Remove(this);

        /// <summary>
        /// A button reads as a float, 1 while pressed; a 2DVector as a Vector2.
        /// </summary>
        public T ReadValue<T>() => (T)(typeof(T) == typeof(float) ? value.x : (object)value);

        /// <summary>
        /// Only "2DVector", with the parts Up, Down, Left and Right.
        /// </summary>
        public CompositeSyntax AddCompositeBinding(string composite) => new CompositeSyntax(this);

        internal static void UpdateAll()
        {
            foreach (var action in enabledActions.ToArray())
                action.Update();
        }

        /// <summary>
        /// Performed when the value changes to another non-zero one, canceled when it returns to
        /// zero. A 2DVector is normalized, as in Unity's default mode.
        /// </summary>
        private void Update()
        {
            Vector2 now = bindings.Any(b => b.part == null)
                ? new Vector2(Pressed(null), 0f)
                : new Vector2(Pressed("Right") - Pressed("Left"), Pressed("Up") - Pressed("Down")).normalized;
            if (now == value)
                return;
            value = now;
            (now == Vector2.zero ? canceled : performed)?.Invoke(new CallbackContext(this));
        }

        private float Pressed(string part) => bindings.Any(b => b.part == part && Keyboard.current[b.key].isPressed) ? 1f : 0f;

        public struct CallbackContext
        {
            private readonly InputAction action;

            internal CallbackContext(InputAction action) => this.action = action;

            public T ReadValue<T>() => action.ReadValue<T>();
        }

        public struct CompositeSyntax
        {
            private readonly InputAction action;

            internal CompositeSyntax(InputAction action) => this.action = action;

            public CompositeSyntax With(string name, string binding)
            {
                action.bindings.Add((name, Key(binding)));
                return this;
            }
        }
    }

    public class InputActionMap
    {
        private readonly List<InputAction> actions = new List<InputAction>();

        /// <summary>
        /// The name is the asset's; actions are reached through their references here.
        /// </summary>
        public InputAction AddAction(string name, string binding = null)
        {
            var action = new InputAction(binding);
            actions.Add(action);
            return action;
        }

        public void Enable() => actions.ForEach(a => a.Enable());
        public void Disable() => actions.ForEach(a => a.Disable());
    }

    public class InputActionReference
    {
        public InputAction action { get; private set; }

        public static InputActionReference Create(InputAction action) => new InputActionReference { action = action };
    }
}

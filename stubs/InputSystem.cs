// Stand-in for Unity's Input System (UnityEngine.InputSystem): actions bound to keyboard keys by name, and
// a keyboard that the host presses and releases keys on. Not Unity's code: written from the game's calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public static class Keyboard
    {
        static readonly HashSet<string> down = new();
        internal static readonly List<InputAction> actions = new();

        public static void Press(string key) => Set(key, true);
        public static void Release(string key) => Set(key, false);
        internal static bool IsDown(string key) => down.Contains(key);

        static void Set(string key, bool pressed)
        {
            if (pressed) down.Add(key);
            else down.Remove(key);
            foreach (var action in actions.ToList()) action.Changed();
        }

        internal static void Reset()
        {
            down.Clear();
            actions.Clear();
        }
    }

    /// <summary>
    /// A button on one key, or a 2D vector on four (up, down, left, right). started fires when its keys
    /// go from all up to one down, canceled when they are all up again.
    /// </summary>
    public class InputAction : IDisposable
    {
        public struct CallbackContext { }

        readonly string[] keys;
        bool actuated;
        public event Action<CallbackContext> started, canceled;

        public InputAction(params string[] keys) => this.keys = keys;

        public void Enable()
        {
            if (!Keyboard.actions.Contains(this)) Keyboard.actions.Add(this);
        }

        public void Dispose()
        {
            Keyboard.actions.Remove(this);
            started = canceled = null;
        }

        public TValue ReadValue<TValue>() where TValue : struct
        {
            float Key(int i) => Keyboard.actions.Contains(this) && Keyboard.IsDown(keys[i]) ? 1 : 0;
            var v = new Vector2(Key(3) - Key(2), Key(0) - Key(1));
            return (TValue)(object)(v.magnitude > 1 ? v * (1 / v.magnitude) : v);
        }

        internal void Changed()
        {
            bool now = keys.Any(Keyboard.IsDown);
            if (now && !actuated) started?.Invoke(default);
            if (!now && actuated) canceled?.Invoke(default);
            actuated = now;
        }
    }
}

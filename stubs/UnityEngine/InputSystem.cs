// Stand-in for Unity's Input System (UnityEngine.InputSystem): actions with bindings (a 2D-vector
// composite too), started/performed/canceled, enable and disable, binding overrides saved and
// loaded as JSON, display strings and interactive rebinding. The host presses and releases
// controls by path and sets the mouse delta (InputSystem.Press, Release, SetMouseDelta).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button }
    public enum InputActionPhase { Disabled, Waiting, Started, Performed, Canceled }

    public class InputBinding
    {
        public string name;
        public string path;
        public string overridePath;
        public bool isComposite;
        public bool isPartOfComposite;
        public string effectivePath => overridePath ?? path;
    }

    public class InputAction
    {
        public struct CallbackContext
        {
            public InputActionPhase phase { get; internal set; }
            public bool performed => phase == InputActionPhase.Performed;
        }

        internal readonly List<InputBinding> bindingList = new List<InputBinding>();
        public string name { get; }
        public InputActionType type { get; }
        public InputActionMap actionMap { get; internal set; }
        public bool enabled { get; private set; }
        public InputActionPhase phase { get; private set; } = InputActionPhase.Disabled;
        public event Action<CallbackContext> started, performed, canceled;

        public InputAction(string name = null, InputActionType type = InputActionType.Value, string binding = null)
        {
            this.name = name;
            this.type = type;
            if (binding != null) bindingList.Add(new InputBinding { path = binding });
        }

        public void Enable()
        {
            if (enabled) return;
            enabled = true;
            phase = InputActionPhase.Waiting;
            InputSystem.enabledActions.Add(this);
        }

        /// <summary>
        /// Disabling here only resets the phase and fires no callbacks. Unity instead cancels an
        /// action that is in progress, which fires canceled.
        /// </summary>
        public void Disable()
        {
            enabled = false;
            phase = InputActionPhase.Disabled;
            InputSystem.enabledActions.Remove(this);
        }

        bool Bound(string controlPath) => bindingList.Any(b => !b.isComposite && b.effectivePath == controlPath);

        internal void ControlChanged(string controlPath, bool pressed)
        {
            // Value actions never raise started, performed or canceled in this stub; only Button
            // actions do. In Unity, Value actions raise them too whenever their control's value
            // changes.
            if (type != InputActionType.Button || !Bound(controlPath)) return;
            if (pressed && phase == InputActionPhase.Waiting)
            {
                Fire(started, InputActionPhase.Started);
                Fire(performed, InputActionPhase.Performed);
            }
            else if (!pressed && phase == InputActionPhase.Performed)
            {
                Fire(canceled, InputActionPhase.Canceled);
                phase = InputActionPhase.Waiting;
            }
        }

        void Fire(Action<CallbackContext> callbacks, InputActionPhase newPhase)
        {
            phase = newPhase;
            try { callbacks?.Invoke(new CallbackContext { phase = newPhase }); }
            catch (Exception e) { Debug.LogException(e); }
        }

        /// <summary>
        /// Only a Vector2 can be read here, because the result is always a boxed Vector2 cast to
        /// TValue. So ReadValue&lt;float&gt; throws InvalidCastException, whereas Unity reads float
        /// and other value types from their controls.
        /// </summary>
        public TValue ReadValue<TValue>() where TValue : struct
        {
            Vector2 value = Vector2.zero;
            if (enabled)
            {
                foreach (InputBinding b in bindingList.Where(b => !b.isComposite))
                {
                    if (b.effectivePath == "<Mouse>/delta") value += InputSystem.mouseDelta;
                    else if (b.isPartOfComposite && InputSystem.pressed.Contains(b.effectivePath)) value += Direction(b.name);
                }
                if (bindingList.Any(b => b.isComposite)) value = value.normalized;
            }
            return (TValue)(object)value;
        }

        static Vector2 Direction(string part) => part switch
        {
            "up" => new Vector2(0, 1),
            "down" => new Vector2(0, -1),
            "left" => new Vector2(-1, 0),
            "right" => new Vector2(1, 0),
            _ => Vector2.zero,
        };

        public CompositeSyntax AddCompositeBinding(string composite)
        {
            bindingList.Add(new InputBinding { name = composite, path = composite, isComposite = true });
            return new CompositeSyntax(this);
        }

        public struct CompositeSyntax
        {
            readonly InputAction action;
            internal CompositeSyntax(InputAction action) { this.action = action; }
            public CompositeSyntax With(string part, string path)
            {
                action.bindingList.Add(new InputBinding { name = part.ToLowerInvariant(), path = path, isPartOfComposite = true });
                return this;
            }
        }
    }

    public class InputActionMap : IEnumerable<InputAction>
    {
        readonly List<InputAction> actions = new List<InputAction>();
        public string name { get; }
        public InputActionMap(string name) { this.name = name; }

        public InputAction AddAction(string name, InputActionType type = InputActionType.Value, string binding = null)
        {
            var action = new InputAction(name, type, binding) { actionMap = this };
            actions.Add(action);
            return action;
        }

        public void Enable() => actions.ForEach(a => a.Enable());
        public void Disable() => actions.ForEach(a => a.Disable());
        public IEnumerator<InputAction> GetEnumerator() => actions.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class InputActionAsset : IEnumerable<InputAction>
    {
        readonly List<InputActionMap> maps = new List<InputActionMap>();
        public InputActionMap AddActionMap(string name)
        {
            var map = new InputActionMap(name);
            maps.Add(map);
            return map;
        }

        public void Enable() => maps.ForEach(m => m.Enable());
        public void Disable() => maps.ForEach(m => m.Disable());
        public IEnumerator<InputAction> GetEnumerator() => maps.SelectMany(m => m).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public interface IInputActionCollection2 : IEnumerable<InputAction> { }

    public static class InputActionRebindingExtensions
    {
        public static string GetBindingDisplayString(this InputAction action) =>
            string.Join("/", action.bindingList.Where(b => !b.isComposite).Select(b => DisplayName(b.effectivePath)));

        public static string GetBindingDisplayString(this InputAction action, int bindingIndex) => DisplayName(action.bindingList[bindingIndex].effectivePath);

        static string DisplayName(string path)
        {
            string control = path.Substring(path.IndexOf('/') + 1);
            switch (control)
            {
                case "leftButton": return "LMB";
                case "rightButton": return "RMB";
                case "middleButton": return "MMB";
                default: return char.ToUpperInvariant(control[0]) + control.Substring(1);
            }
        }

        /// <summary>
        /// Each saved binding is keyed by its index within its action instead of by binding id, as
        /// Unity keys it. So JSON saved by Unity does not load here, and JSON saved here does not
        /// load in Unity.
        /// </summary>
        public static string SaveBindingOverridesAsJson(this IInputActionCollection2 actions)
        {
            var overrides = actions.SelectMany(a => a.bindingList.Select((b, i) => (a, b, i)))
                .Where(x => x.b.overridePath != null)
                .Select(x => new Dictionary<string, object> { ["action"] = x.a.actionMap?.name + "/" + x.a.name, ["index"] = x.i, ["path"] = x.b.overridePath });
            return JsonSerializer.Serialize(new Dictionary<string, object> { ["bindings"] = overrides.ToList() });
        }

        public static void LoadBindingOverridesFromJson(this IInputActionCollection2 actions, string json, bool removeExisting = true)
        {
            if (removeExisting)
            {
                foreach (InputBinding b in actions.SelectMany(a => a.bindingList)) b.overridePath = null;
            }
            if (string.IsNullOrWhiteSpace(json)) return;
            foreach (JsonElement entry in JsonDocument.Parse(json).RootElement.GetProperty("bindings").EnumerateArray())
            {
                string actionName = entry.GetProperty("action").GetString();
                InputAction action = actions.FirstOrDefault(a => a.actionMap?.name + "/" + a.name == actionName);
                int index = entry.GetProperty("index").GetInt32();
                if (action != null && index < action.bindingList.Count) action.bindingList[index].overridePath = entry.GetProperty("path").GetString();
            }
        }

        public static RebindingOperation PerformInteractiveRebinding(this InputAction action, int bindingIndex = -1) =>
            new RebindingOperation(action, bindingIndex < 0 ? 0 : bindingIndex);

        public sealed class RebindingOperation : IDisposable
        {
            readonly InputAction action;
            readonly int bindingIndex;
            Action<RebindingOperation> onComplete;

            internal RebindingOperation(InputAction action, int bindingIndex) { this.action = action; this.bindingIndex = bindingIndex; }

            /// <summary>The match completes at once: the host presses one control at a time.</summary>
            public RebindingOperation OnMatchWaitForAnother(float seconds) => this;

            public RebindingOperation OnComplete(Action<RebindingOperation> callback)
            {
                onComplete = callback;
                return this;
            }

            /// <summary>
            /// Starting works here even while the action is enabled, unlike Unity, which throws if
            /// the action is still enabled when the rebind starts.
            /// </summary>
            public RebindingOperation Start()
            {
                InputSystem.rebinding = this;
                return this;
            }

            internal void Match(string controlPath)
            {
                InputSystem.rebinding = null;
                action.bindingList[bindingIndex].overridePath = controlPath;
                onComplete?.Invoke(this);
            }

            public void Dispose()
            {
                if (InputSystem.rebinding == this) InputSystem.rebinding = null;
            }
        }
    }

    public static class InputSystem
    {
        internal static readonly HashSet<InputAction> enabledActions = new HashSet<InputAction>();
        internal static readonly HashSet<string> pressed = new HashSet<string>();
        internal static InputActionRebindingExtensions.RebindingOperation rebinding;
        internal static Vector2 mouseDelta;

        /// <summary>The host presses a control, e.g. "&lt;Keyboard&gt;/e"; a rebinding that waits takes it.</summary>
        public static void Press(string controlPath)
        {
            if (rebinding != null)
            {
                rebinding.Match(controlPath);
                return;
            }
            if (!pressed.Add(controlPath)) return;
            foreach (InputAction action in enabledActions.ToList()) action.ControlChanged(controlPath, true);
        }

        public static void Release(string controlPath)
        {
            if (!pressed.Remove(controlPath)) return;
            foreach (InputAction action in enabledActions.ToList()) action.ControlChanged(controlPath, false);
        }

        /// <summary>The mouse movement that the next frame reads.</summary>
        public static void SetMouseDelta(Vector2 delta) => mouseDelta = delta;

        internal static void EndFrame() => mouseDelta = Vector2.zero;

        internal static void Reset()
        {
            foreach (InputAction action in enabledActions.ToList()) action.Disable();
            pressed.Clear();
            rebinding = null;
            mouseDelta = Vector2.zero;
        }
    }
}

// Stand-in for Unity's UI (UnityEngine.Events, UnityEngine.UI) and TextMeshPro (TMPro):
// buttons, sliders and input fields carry the listeners that the scene wires; the console is
// the screen, so each change of an active text prints as "<object name>: <text>".
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        protected readonly List<Delegate> listeners = new List<Delegate>();

        /// <summary>A copy whose listeners on objects of a copied tree point at the copies (persistent listeners).</summary>
        internal UnityEventBase CloneFor(Dictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            foreach (Delegate d in listeners)
            {
                copy.listeners.Add(d.Target is Object o && map.TryGetValue(o, out Object to) ? Delegate.CreateDelegate(d.GetType(), to, d.Method) : d);
            }
            return copy;
        }

        protected void InvokeAll(params object[] args)
        {
            foreach (Delegate d in listeners.ToList())
            {
                try { d.DynamicInvoke(args); }
                catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() => InvokeAll();
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void Invoke(T0 arg0) => InvokeAll(arg0);
    }
}

namespace UnityEngine.UI
{
    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Image : Behaviour
    {
        public Color color = new Color(1, 1, 1, 1);
        public Sprite sprite;
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        /// <summary>
        /// These bounds are plain fields, so changing them does not re-clamp value, unlike Unity's
        /// setters, which do.
        /// </summary>
        public float minValue;
        public float maxValue = 1;
        [SerializeField] float current;

        public float value
        {
            get { return current; }
            set
            {
                float v = Math.Clamp(value, minValue, maxValue);
                if (v == current) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}

namespace TMPro
{
    using UnityEngine;
    using UnityEngine.UI;

    public class TMP_Text : Behaviour
    {
        [SerializeField] string current = "";

        public string text
        {
            get { return current; }
            set { ConsoleScreen.Change(this, ref current, value); }
        }

        internal void Show()
        {
            if (current != "") Console.WriteLine(name + ": " + current);
        }

        /// <summary>
        /// The size is a fixed 10 units per character by 20 high, not measured from the glyphs as
        /// TextMeshPro does.
        /// </summary>
        public Bounds textBounds => new Bounds(Vector3.zero, new Vector3(current.Length * 10f, 20f, 0));
        /// <summary>
        /// Does nothing in this stub, while TextMeshPro rebuilds the text mesh here.
        /// </summary>
        public void ForceMeshUpdate() { }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : Selectable
    {
        public class OnChangeEvent : UnityEngine.Events.UnityEvent<string> { }
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        [SerializeField] string current = "";

        public string text
        {
            get { return current; }
            set
            {
                if (ConsoleScreen.Change(this, ref current, value)) onValueChanged.Invoke(value);
            }
        }
    }

    /// <summary>The console is the screen: a change of a shown text prints as "&lt;object name&gt;: &lt;text&gt;".</summary>
    static class ConsoleScreen
    {
        internal static bool Change(Component owner, ref string current, string value)
        {
            if (value == current) return false;
            current = value;
            if (!owner.gameObject.isPrefab && owner.gameObject.activeInHierarchy) Console.WriteLine(owner.name + ": " + value);
            return true;
        }
    }
}

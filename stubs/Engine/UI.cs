// Stands in for the Unity engine: UnityEvent (with persistent calls for the host's wiring) and the UI components as plain state.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        class Call { public Object target; public string method; public object argument; }
        List<Call> calls = new List<Call>();

        public void AddPersistentCall(Object target, string method, object argument = null)
        {
            calls.Add(new Call { target = target, method = method, argument = argument });
        }

        internal UnityEventBase Copy(Func<object, object> remap)
        {
            var e = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (Call c in calls) e.AddPersistentCall((Object)remap(c.target), c.method, remap(c.argument));
            return e;
        }

        protected void InvokePersistent(object value)
        {
            foreach (Call c in calls.ToArray())
                if (c.target != null) EngineHost.Send(c.target, c.method, c.argument ?? value, false);
        }
    }

    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke()
        {
            InvokePersistent(null);
            foreach (UnityAction a in listeners.ToArray()) a();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            foreach (UnityAction<T0> a in listeners.ToArray()) a(arg0);
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        [SerializeField] bool m_IsOn;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        public bool isOn
        {
            get { return m_IsOn; }
            set { if (m_IsOn != value) { m_IsOn = value; onValueChanged.Invoke(value); } }
        }
    }

    public class Slider : Selectable
    {
        /// <summary>
        /// This is a plain field, so setting it neither clamps it to a range nor raises a change
        /// event, unlike Unity's Slider.
        /// </summary>
        public float value;
    }

    public class InputField : Selectable
    {
        [SerializeField] string m_Text = "";
        public UnityEvent<string> onValueChanged = new UnityEvent<string>();
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();
        public string text
        {
            get { return m_Text; }
            set { value = value ?? ""; if (m_Text != value) { m_Text = value; onValueChanged.Invoke(value); } }
        }
    }
}

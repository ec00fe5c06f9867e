// A plain stand-in for the Unity engine's UI, events and event system, written from the calls the game's
// scripts and the example make. It is not Unity's code: nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        protected List<Delegate> calls = new List<Delegate>();

        /// <summary>
        /// A copy of this event with each listener passed through rebind.
        /// </summary>
        internal UnityEventBase Copy(Func<Delegate, Delegate> rebind)
        {
            UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType());
            foreach (Delegate d in calls) { copy.calls.Add(rebind(d)); }
            return copy;
        }

        /// <summary>
        /// Calls every listener; an exception is printed and the rest are still called.
        /// </summary>
        protected void Call(Action<Delegate> call)
        {
            foreach (Delegate d in calls.ToArray())
            {
                try { call(d); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { calls.Add(call); }
        public void Invoke() { Call(d => ((UnityAction)d)()); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { calls.Add(call); }
        public void Invoke(T0 arg0) { Call(d => ((UnityAction<T0>)d)(arg0)); }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = string.Empty;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
        public UnityEvent onClick = new UnityEvent();
    }

    public class Toggle : Behaviour
    {
        bool on;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        /// <summary>
        /// onValueChanged is sent when it changes.
        /// </summary>
        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value) { return; }
                on = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Slider : Behaviour
    {
        float min = 0, max = 1, current;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        public float minValue { get { return min; } set { min = value; Set(current); } }
        public float maxValue { get { return max; } set { max = value; Set(current); } }

        /// <summary>
        /// Kept between minValue and maxValue; onValueChanged is sent whenever it changes, also when a new
        /// limit moves it.
        /// </summary>
        public float value { get { return current; } set { Set(value); } }

        void Set(float v)
        {
            v = Mathf.Clamp(v, min, max);
            if (v == current) { return; }
            current = v;
            onValueChanged.Invoke(v);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current;

        void OnEnable() { current = this; }

        /// <summary>
        /// False: the example's only pointer over a world object is the click that sends it OnMouseDown, and a
        /// press on a button goes straight to its onClick.
        /// </summary>
        public bool IsPointerOverGameObject() { return false; }
    }
}

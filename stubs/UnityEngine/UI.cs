// Stand-in for the Unity engine's UI and events, which are not rebuilt here: the members the game's
// scripts call. Nothing is drawn; the host's `show` prints what these hold.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal abstract UnityEventBase Copy();
    }

    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }

        public void RemoveAllListeners() { listeners.Clear(); }

        public void Invoke() { listeners.ToArray().ForEach(l => l()); }

        /// <summary>
        /// The copy keeps listeners added at run time; in Unity an instantiated clone keeps only
        /// the listeners saved with the object, since run-time ones are not serialized.
        /// </summary>
        internal override UnityEventBase Copy() { return new UnityEvent { listeners = new List<UnityAction>(listeners) }; }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }

        public void RemoveAllListeners() { listeners.Clear(); }

        public void Invoke(T0 arg0) { listeners.ToArray().ForEach(l => l(arg0)); }

        internal override UnityEventBase Copy() { return new UnityEvent<T0> { listeners = new List<UnityAction<T0>>(listeners) }; }
    }

    static class ArrayExtensions
    {
        public static void ForEach<T>(this T[] items, System.Action<T> action) { System.Array.ForEach(items, action); }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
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

    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new UnityEvent();
        public bool interactable = true;
    }

    public class Slider : MonoBehaviour
    {
        float min, max = 1, current;

        public RectTransform fillRect;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        public float minValue { get { return min; } set { min = value; Set(current); } }

        public float maxValue { get { return max; } set { max = value; Set(current); } }

        /// <summary>Kept within minValue..maxValue; a change is sent to onValueChanged.</summary>
        public float value { get { return current; } set { Set(value); } }

        void Set(float v)
        {
            v = Mathf.Clamp(v, min, max);
            if (v != current)
            {
                current = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}

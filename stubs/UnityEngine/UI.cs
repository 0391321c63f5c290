// Stands in for Unity's UI and events: UnityEvent, uGUI components (Text, Image, Button, Slider, InputField...) and the
// EventSystem. Nothing is drawn; there is no UI raycasting, and clicks come from the host.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class PersistentCall
    {
        public GameObject target;
        public string method;
    }

    /// <summary>Prefab listeners call their method on the target's component that has it, with the event's argument if it takes one.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        internal List<PersistentCall> mPersistent = new List<PersistentCall>();

        protected void InvokePersistent(object arg)
        {
            if (Prefab.Loading) return;
            foreach (PersistentCall call in mPersistent.ToArray())
            {
                if (call.target == null) continue;
                foreach (Component c in call.target.mComponents.ToArray())
                {
                    MethodInfo m = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .FirstOrDefault(x => x.Name == call.method && x.GetParameters().Length <= 1);
                    if (m == null) continue;
                    m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg });
                    break;
                }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] List<UnityAction> mListeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { mListeners.Add(call); }
        public void Invoke()
        {
            InvokePersistent(null);
            if (!Prefab.Loading) foreach (UnityAction a in mListeners.ToArray()) a();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        /// <summary>
        /// Only persistent calls run, and there is no AddListener; Unity's UnityEvent&lt;T0&gt;
        /// also takes and calls runtime listeners.
        /// </summary>
        public void Invoke(T0 arg) { InvokePersistent(arg); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }
    public class Text : Graphic
    {
        public string text = "";
    }
    public class RawImage : Graphic
    {
        public Texture texture;
    }
    public class Image : Graphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
        public Sprite sprite;
        public Type type;
        public FillMethod fillMethod;
        public int fillOrigin;
        float mFillAmount = 1f;
        public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
    }
    public class Canvas : Behaviour { }
    public class GridLayoutGroup : Behaviour
    {
        public Vector2 spacing;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public void OnPointerClick(PointerEventData eventData)
        {
            if (interactable && isActiveAndEnabled) onClick.Invoke();
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public float minValue;
        public float maxValue = 1f;
        public SliderEvent onValueChanged = new SliderEvent();
        float mValue;
        /// <summary>Setting it, clamped to the range, raises onValueChanged when it changes.</summary>
        public float value
        {
            get { return mValue; }
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (v == mValue) return;
                mValue = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class InputField : Selectable
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        public string text = "";
        /// <summary>
        /// Nothing here raises onEndEdit; in Unity the field raises it when editing ends.
        /// </summary>
        public SubmitEvent onEndEdit = new SubmitEvent();
    }
}

namespace UnityEngine.EventSystems
{
    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public Vector2 position;
        /// <summary>
        /// The event system argument is dropped; Unity's constructor keeps it in the event data.
        /// </summary>
        public PointerEventData(EventSystem eventSystem) { }
    }
    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
        void OnEnable() { current = this; }
        /// <summary>No UI is laid out here, so a raycast meets nothing.</summary>
        public void RaycastAll(PointerEventData eventDataPosition, List<RaycastResult> raycastResults) { raycastResults.Clear(); }
    }
}

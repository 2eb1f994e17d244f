// Stand-in for the Unity engine: the UI components, events and pointer handlers that the app's scripts use.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();

        /// <summary>Calls each listener; one that throws is printed and the others still run.</summary>
        public void Invoke()
        {
            foreach (var call in listeners.ToArray()) Engine.Try(() => call());
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }
    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        // Listeners added at run time are not copied by Instantiate.
        internal override Component Copy()
        {
            var copy = (Button)base.Copy();
            copy.onClick = new ButtonClickedEvent();
            return copy;
        }
    }

    public class Text : MonoBehaviour { public string text = ""; }

    public class InputField : MonoBehaviour { public string text = ""; }

    public class Image : MonoBehaviour
    {
        public Color color = Color.white;
        public Sprite sprite;
    }
}

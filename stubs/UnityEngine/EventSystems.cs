// Stand-in for UnityEngine.EventSystems: the current EventSystem with a settable pointer-over state, and pointer click handlers.
namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
        // Set by the host when the pointer is over a UI element.
        public bool pointerOverGameObject;

        public bool IsPointerOverGameObject() { return pointerOverGameObject; }
        void OnEnable() { current = this; }
        void OnDisable() { if (current == this) current = null; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }
}

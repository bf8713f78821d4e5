// The engine stand-in: the UI event system; a scene with UI always has one, so one is made where the missing scene has none.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
    }

    public class EventSystem : MonoBehaviour
    {
        private static EventSystem current_;

        public static EventSystem current => current_ != null ? current_ : current_ = new GameObject("EventSystem").AddComponent<EventSystem>();

        /// <summary>Nothing takes focus: there is no keyboard or pointer to route.</summary>
        public void SetSelectedGameObject(GameObject selected) { }

        /// <summary>A tap lands on a named object, not on a point over the UI.</summary>
        public bool IsPointerOverGameObject() => false;
    }
}

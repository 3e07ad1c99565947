// Stand-in for Unity's API: the event system as the scripts use it. Raycasts hit the 2D colliders under
// the pointer; UI Toolkit panels take no part (there is no layout headless).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }

        private void OnEnable() => current = this;

        private void OnDisable()
        {
            if (current == this) current = null;
        }

        public bool IsPointerOverGameObject() => Hits(InputSystem.Mouse.current.position.ReadValue()).Count > 0;

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            // Hits are appended to whatever the list already holds, unlike Unity's RaycastAll,
            // which clears the list first.
            foreach (var collider in Hits(eventData.position))
                raycastResults.Add(new RaycastResult { gameObject = collider.gameObject });
        }

        internal static List<Collider2D> Hits(Vector2 screenPosition)
        {
            var camera = Camera.main;
            // With no main camera, nothing is ever hit.
            return camera == null ? new List<Collider2D>() : Collider2D.At(camera.ScreenToWorldPoint(screenPosition));
        }
    }
}

// Stand-in for Unity's UnityEngine.EventSystems: the pointer handler interfaces and the event
// system that knows whether the pointer is over a UI object; the host part's clicks drive it.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public class EventSystem : Behaviour
    {
        private GameObject _pointerOver;

        public static EventSystem current
        {
            get
            {
                EventSystem[] systems = FindObjectsByType<EventSystem>(FindObjectsSortMode.None);
                return systems.Length > 0 ? systems[0] : null;
            }
        }

        public bool IsPointerOverGameObject() => _pointerOver != null;

        /// <summary>
        /// A mouse click on target: pointer enter, down, up and exit to its handlers, then a
        /// Button's onClick or a Toggle's flip; whileDown runs while the button is held.
        /// </summary>
        public static void Click(GameObject target, System.Action whileDown = null)
        {
            EventSystem system = current;
            if (system != null)
                system._pointerOver = target;
            var data = new PointerEventData();
            var handlers = new List<Component>(target.Components);
            foreach (Component c in handlers)
                EngineLoop.Guard(() => (c as IPointerEnterHandler)?.OnPointerEnter(data));
            foreach (Component c in handlers)
                EngineLoop.Guard(() => (c as IPointerDownHandler)?.OnPointerDown(data));
            whileDown?.Invoke();
            foreach (Component c in handlers)
                EngineLoop.Guard(() => (c as IPointerUpHandler)?.OnPointerUp(data));
            foreach (Component c in handlers)
                EngineLoop.Guard(() => (c as IPointerExitHandler)?.OnPointerExit(data));
            if (system != null)
                system._pointerOver = null;
            if (target.TryGetComponent(out UI.Button button) && button.enabled)
                button.onClick.Invoke();
            if (target.TryGetComponent(out UI.Toggle toggle) && toggle.enabled)
                toggle.isOn = !toggle.isOn;
        }
    }
}

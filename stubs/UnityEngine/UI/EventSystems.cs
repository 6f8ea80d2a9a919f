// Stand-in for UnityEngine.EventSystems (Unity UI): EventSystem.current keeps the selection and sends select/deselect to the handlers; pointer events come from the host or a test.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface ISelectHandler : IEventSystemHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public interface IDeselectHandler : IEventSystemHandler
    {
        void OnDeselect(BaseEventData eventData);
    }

    public partial class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public partial class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }

    public abstract partial class UIBehaviour : MonoBehaviour
    {
    }

    public partial class EventSystem : UIBehaviour
    {
        /// <summary>Enabled event systems in the order they were enabled; current is the first.</summary>
        private static readonly List<EventSystem> systems = new List<EventSystem>();

        static EventSystem()
        {
            Host.Resetting += () =>
            {
                systems.Clear();
                pointed = pressed = null;
            };
        }

        public static EventSystem current
        {
            get { return systems.Count > 0 ? systems[0] : null; }
        }

        private GameObject currentSelected;

        public bool sendNavigationEvents = true;

        public GameObject currentSelectedGameObject
        {
            get { return currentSelected; }
        }

        /// <summary>True while SetSelectedGameObject is sending its deselect and select calls.</summary>
        public bool alreadySelecting { get; private set; }

        private void OnEnable()
        {
            systems.Add(this);
        }

        private void OnDisable()
        {
            systems.Remove(this);
        }

        /// <summary>
        /// As Unity's: ignored while a selection is in progress or when the object is already selected;
        /// otherwise sends OnDeselect to the old object's handlers, then OnSelect to the new one's.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            if (alreadySelecting)
            {
                Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
                return;
            }
            alreadySelecting = true;
            if (selected == currentSelected)
            {
                alreadySelecting = false;
                return;
            }
            BaseEventData eventData = new BaseEventData(this);
            GameObject previous = currentSelected;
            foreach (IDeselectHandler handler in Handlers<IDeselectHandler>(previous))
            {
                Send(() => handler.OnDeselect(eventData));
            }
            currentSelected = selected;
            foreach (ISelectHandler handler in Handlers<ISelectHandler>(selected))
            {
                Send(() => handler.OnSelect(eventData));
            }
            alreadySelecting = false;
        }

        /// <summary>As Unity's event execution: a handler that throws is logged and the rest still run.</summary>
        private static void Send(System.Action call)
        {
            try
            {
                call();
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>The components of an active object that take the event: every T, but a Behaviour only when active and enabled.</summary>
        private static List<T> Handlers<T>(GameObject target) where T : class
        {
            List<T> handlers = new List<T>();
            if (target == null || !target.activeInHierarchy)
            {
                return handlers;
            }
            foreach (Component component in target.GetComponents<Component>())
            {
                T handler = component as T;
                if (handler == null)
                {
                    continue;
                }
                Behaviour behaviour = component as Behaviour;
                if (behaviour != null && !behaviour.isActiveAndEnabled)
                {
                    continue;
                }
                handlers.Add(handler);
            }
            return handlers;
        }
    }
}

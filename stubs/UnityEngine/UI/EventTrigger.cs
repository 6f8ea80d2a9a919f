// Stand-in for UnityEngine.EventSystems.EventTrigger (Unity UI): its triggers list calls each entry's callback for the click, select and deselect the input stand-in sends.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Only three of Unity's trigger types, numbered 0 to 2, unlike Unity's, where PointerEnter is
    /// 0.
    /// </summary>
    public enum EventTriggerType
    {
        PointerClick,
        Select,
        Deselect
    }

    public class EventTrigger : MonoBehaviour, IPointerClickHandler, ISelectHandler, IDeselectHandler
    {
        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (Entry entry in triggers)
            {
                if (entry.eventID == id) entry.callback.Invoke(eventData);
            }
        }

        public void OnPointerClick(PointerEventData eventData) { Execute(EventTriggerType.PointerClick, eventData); }

        public void OnSelect(BaseEventData eventData) { Execute(EventTriggerType.Select, eventData); }

        public void OnDeselect(BaseEventData eventData) { Execute(EventTriggerType.Deselect, eventData); }
    }
}

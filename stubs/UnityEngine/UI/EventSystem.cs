// Stand-in for the Unity engine: the event system (the selected UI object) and its event data and handlers.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface ISelectHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public class BaseEventData
    {
        internal readonly EventSystem eventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            this.eventSystem = eventSystem;
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }

    public class EventSystem : Behaviour
    {
        static readonly List<EventSystem> enabledSystems = new List<EventSystem>();

        [NonSerialized] GameObject selected;

        /// <summary>The most recently enabled event system that is still alive.</summary>
        public static EventSystem current
        {
            get
            {
                for (int i = enabledSystems.Count - 1; i >= 0; i--)
                    if (enabledSystems[i] != null)
                        return enabledSystems[i];
                return null;
            }
        }

        public GameObject currentSelectedGameObject
        {
            get { return selected; }
        }

        /// <summary>Selects the object and calls OnSelect on its active ISelectHandler components.</summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            // No OnDeselect reaches the previously selected object in this stub, whereas Unity
            // sends one before selecting the new object.
            if (selected == this.selected)
                return;
            this.selected = selected;
            if (selected == null)
                return;
            BaseEventData eventData = new BaseEventData(this);
            foreach (ISelectHandler handler in selected.GetComponents<ISelectHandler>())
                if (!(handler is Behaviour b) || b.isActiveAndEnabled)
                    handler.OnSelect(eventData);
        }

        void OnEnable()
        {
            enabledSystems.Remove(this);
            enabledSystems.Add(this);
        }

        void OnDisable()
        {
            enabledSystems.Remove(this);
        }
    }
}

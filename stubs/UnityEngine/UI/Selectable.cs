// Stand-in for the Unity engine: UI controls (Selectable, Button, Toggle, InputField), used from the console.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : Behaviour
    {
        public bool interactable { get; set; } = true;

        /// <summary>The previous active interactable Selectable under the same menu, in hierarchy order.</summary>
        public Selectable FindSelectableOnUp()
        {
            return Neighbour(-1);
        }

        /// <summary>The next active interactable Selectable under the same menu, in hierarchy order.</summary>
        public Selectable FindSelectableOnDown()
        {
            return Neighbour(1);
        }

        Selectable Neighbour(int step)
        {
            List<Selectable> list = new List<Selectable>();
            foreach (Selectable s in MenuRoot().GetComponentsInChildren<Selectable>())
                if (s == this || (s.isActiveAndEnabled && s.interactable))
                    list.Add(s);
            int i = list.IndexOf(this) + step;
            return i >= 0 && i < list.Count ? list[i] : null;
        }

        /// <summary>The nearest ancestor holding a behaviour that derives from a class named Menu, or else the root.</summary>
        Transform MenuRoot()
        {
            for (Transform t = transform; t != null; t = t.parent)
                foreach (MonoBehaviour mb in t.gameObject.GetComponents<MonoBehaviour>())
                    for (Type type = mb.GetType(); type != null; type = type.BaseType)
                        if (type.Name == "Menu")
                            return t;
            return transform.root;
        }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        bool on;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        /// <summary>Setting it raises onValueChanged when the value changes.</summary>
        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value)
                    return;
                on = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class InputField : Selectable, IPointerClickHandler
    {
        string content = "";

        public Graphic placeholder { get; set; }

        public string text
        {
            get { return content; }
            set { content = value ?? ""; }
        }

        /// <summary>A click selects the field.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            eventData.eventSystem.SetSelectedGameObject(gameObject);
        }
    }
}

// Stand-in for the Unity engine: GameObject, a named holder of components with activation, layer and tag.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] bool active = true;

        /// <summary>
        /// Any int is kept as the layer here. Unity accepts only 0 to 31 and reports an error for
        /// anything else.
        /// </summary>
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = (Transform)Attach(components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
            Engine.Register(this);
            foreach (Type type in components)
                if (type != typeof(RectTransform))
                    AddComponent(type);
        }

        internal GameObject(string name, bool active, Type transformType)
        {
            this.name = name;
            this.active = active;
            transform = (Transform)Attach(transformType);
            Engine.Register(this);
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active == value)
                return;
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy)
                Engine.Activate(this, !was);
        }

        /// <summary>
        /// A tag that was never defined simply gives false here, unlike Unity, which reports an
        /// error for an undefined tag.
        /// </summary>
        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        Component Attach(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) && !(transform is RectTransform))
            {
                Transform old = transform;
                transform = (Transform)Attach(type);
                components.Remove(transform);
                components[0] = transform;
                old.HandOver(transform);
                return transform;
            }
            Component component = Attach(type);
            Engine.Added(component);
            return component;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal void Remove(Component component)
        {
            components.Remove(component);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (!c.destroyed && type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (!c.destroyed && c is T t)
                    return t;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            return components.Where(c => !c.destroyed).OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(transform, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(Transform t, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy)
                return;
            found.AddRange(t.gameObject.GetComponents<T>());
            foreach (Transform child in t.children)
                Collect(child, includeInactive, found);
        }

        /// <summary>
        /// Inactive objects are searched too here. Unity's GetComponentInParent and
        /// GetComponentsInParent skip components on inactive objects unless includeInactive is
        /// passed.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return default(T);
        }

        public T[] GetComponentsInParent<T>()
        {
            List<T> found = new List<T>();
            for (Transform t = transform; t != null; t = t.parent)
                found.AddRange(t.gameObject.GetComponents<T>());
            return found.ToArray();
        }
    }
}

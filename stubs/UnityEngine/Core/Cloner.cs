// Stand-in for the Unity engine: Instantiate's copy of a GameObject hierarchy. Every component is made anew
// (its field initialisers run), the serialized fields are copied, and references to objects inside the
// copied hierarchy are pointed at their clones; then the clone wakes (Awake, OnEnable) if it is active.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    static class Cloner
    {
        static readonly object Skip = new object();
        static readonly Assembly engine = typeof(Object).Assembly;

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Tuple<Vector3, Quaternion> pose)
        {
            GameObject source = original is Component c ? c.gameObject : original as GameObject;
            // Anything but a GameObject or component throws here, while Unity's Instantiate also
            // copies other objects such as a Material or ScriptableObject.
            if (source == null)
                throw new ArgumentException("Instantiate copies GameObjects and components only: " + original);
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CloneTree(source, map, pairs);
            root.name = source.name + "(Clone)";
            foreach (KeyValuePair<Component, Component> p in pairs)
                CopyFields(p.Key, p.Value, map);

            Transform t = root.transform;
            t.SetParent(parent, false);
            if (pose != null)
            {
                t.position = pose.Item1;
                t.rotation = pose.Item2;
            }
            else if (parent == null || worldPositionStays)
            {
                t.position = source.transform.position;
                t.rotation = source.transform.rotation;
            }
            foreach (KeyValuePair<Component, Component> p in pairs)
                if (p.Value is Behaviour b)
                    Engine.Track(b);
            if (root.activeInHierarchy)
                Engine.Activate(root, true);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject copy = new GameObject(source.name, source.activeSelf, source.transform.GetType());
            copy.layer = source.layer;
            copy.tag = source.tag;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components)
            {
                if (c.destroyed || c is Transform)
                    continue;
                Component clone = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.owner = copy;
                copy.components.Add(clone);
                map[c] = clone;
                pairs.Add(new KeyValuePair<Component, Component>(c, clone));
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map, pairs);
                childCopy.transform.SetParentQuiet(copy.transform);
            }
            return copy;
        }

        static bool Serialized(FieldInfo f, bool engineType)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized)
                return false;
            if (engineType)
                return true;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth = 0)
        {
            for (Type t = source.GetType(); t != null && t != typeof(Object) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Serialized(f, t.Assembly == engine))
                        continue;
                    object value = CloneValue(f.GetValue(source), f.FieldType, map, depth);
                    if (value != Skip)
                        f.SetValue(target, value);
                }
            }
        }

        static object CloneValue(object value, Type type, Dictionary<Object, Object> map, int depth)
        {
            // A null field stays null here; Unity's serializer fills a null field of a
            // serializable class with a new instance.
            if (value == null)
                return null;
            if (value is Object o)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type vt = value.GetType();
            if (vt.IsPrimitive || vt.IsEnum || value is string || value is decimal)
                return value;
            if (depth > 10)
                return Skip;
            if (value is Array array)
            {
                Type element = vt.GetElementType();
                Array copy = Array.CreateInstance(element, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object item = CloneValue(array.GetValue(i), element, map, depth + 1);
                    copy.SetValue(item == Skip ? null : item, i);
                }
                return copy;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = vt.GetGenericArguments()[0];
                IList copy = (IList)Activator.CreateInstance(vt);
                foreach (object item in (IList)value)
                {
                    object cloned = CloneValue(item, element, map, depth + 1);
                    copy.Add(cloned == Skip ? null : cloned);
                }
                return copy;
            }
            bool ours = vt.Assembly == engine || (!vt.Assembly.FullName.StartsWith("System") && vt.Assembly != typeof(object).Assembly);
            if (vt.IsValueType)
            {
                if (!ours || vt.Assembly == engine)
                    return value;
                object copy = value;
                CopyFields(value, copy, map, depth + 1);
                return copy;
            }
            if (!ours || !(vt.Assembly == engine || (vt.Attributes & TypeAttributes.Serializable) != 0) || typeof(Delegate).IsAssignableFrom(vt))
                return Skip;
            // The copy takes the value's runtime type, while Unity's serializer, without
            // SerializeReference, rebuilds a plain class field as its declared type.
            object instance = vt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(vt, true)
                : RuntimeHelpers.GetUninitializedObject(vt);
            CopyFields(value, instance, map, depth + 1);
            return instance;
        }
    }
}

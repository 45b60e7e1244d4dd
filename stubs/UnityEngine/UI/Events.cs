// Stand-in for the Unity engine: UnityAction and UnityEvent (runtime listeners plus persistent, copied ones).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>A listener set up with the prefab: a public method named on a target. Instantiate copies it
    /// and points the target at the clone when the target is inside the copied hierarchy.</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
    }

    public abstract class UnityEventBase
    {
        public List<PersistentCall> persistentCalls = new List<PersistentCall>();

        public void AddPersistentListener(Object target, string methodName)
        {
            persistentCalls.Add(new PersistentCall { target = target, methodName = methodName });
        }

        /// <summary>Calls the named public method with the argument when it takes one, or else with none.</summary>
        protected void InvokePersistent(Type argType, object arg)
        {
            foreach (PersistentCall call in persistentCalls.ToArray())
            {
                if (call.target == null)
                    continue;
                Type type = call.target.GetType();
                MethodInfo method = argType == null ? null : type.GetMethod(call.methodName, new[] { argType });
                object[] args = method == null ? null : new[] { arg };
                if (method == null)
                    method = type.GetMethod(call.methodName, Type.EmptyTypes);
                method.Invoke(call.target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            calls.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            calls.Remove(call);
        }

        public void RemoveAllListeners()
        {
            calls.Clear();
        }

        public void Invoke()
        {
            InvokePersistent(null, null);
            foreach (UnityAction call in calls.ToArray())
                call();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            calls.Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            calls.Remove(call);
        }

        public void RemoveAllListeners()
        {
            calls.Clear();
        }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(typeof(T0), arg0);
            foreach (UnityAction<T0> call in calls.ToArray())
                call(arg0);
        }
    }
}

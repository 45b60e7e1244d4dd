// Stand-in for the Unity engine: the player loop. It keeps every object, calls the messages by name
// (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnGUI, OnDisable, OnDestroy, ...), runs the
// coroutines, carries out Destroy at the end of the frame and builds the scene again on LoadScene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<Behaviour> pendingStart = new List<Behaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> messages = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static Action sceneBuilder;
        static bool loading;
        static bool reloadRequested;
        static bool quitRequested;
        static bool focusSent;
        static double lastFrame;

        internal static bool inFixedUpdate;

        /// <summary>True once Application.Quit has been carried out (OnApplicationQuit called).</summary>
        public static bool hasQuit { get; private set; }

        internal static float realtime
        {
            get { return (float)clock.Elapsed.TotalSeconds; }
        }

        /// <summary>Builds the scene with the given code, as a scene load would: every object is made first,
        /// then Awake and OnEnable run on the active ones. Whatever scene was there is unloaded.</summary>
        public static void Load(Action buildScene)
        {
            Unload();
            sceneBuilder = buildScene;
            hasQuit = quitRequested = false;
            Build();
        }

        /// <summary>Loads the scene, then runs frames until Application.Quit, paced by Application.targetFrameRate.</summary>
        public static void Run(Action buildScene)
        {
            Load(buildScene);
            lastFrame = clock.Elapsed.TotalSeconds;
            while (!hasQuit)
            {
                double start = clock.Elapsed.TotalSeconds;
                Step();
                // A targetFrameRate of zero or less gives a fixed 60 frames per second here,
                // whereas Unity takes such a value to mean the platform's default rate.
                int fps = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
                double rest = 1.0 / fps - (clock.Elapsed.TotalSeconds - start);
                if (rest > 0)
                    Thread.Sleep(TimeSpan.FromSeconds(rest));
            }
        }

        /// <summary>One frame, with the real time passed since the last one.</summary>
        public static void Step()
        {
            double now = clock.Elapsed.TotalSeconds;
            float delta = (float)(now - lastFrame);
            lastFrame = now;
            Step(delta);
        }

        /// <summary>One frame that advances the unscaled game clock by the given seconds.</summary>
        public static void Step(float seconds)
        {
            Time.Advance(Math.Min(seconds, Time.maximumDeltaTime));
            Input.BeginFrame();
            RunStarts();
            while (Time.fixedClock + Time.fixedDeltaTime <= Time.frameTime)
            {
                Time.fixedClock += Time.fixedDeltaTime;
                inFixedUpdate = true;
                CallAll("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
                Resume(typeof(WaitForFixedUpdate));
                inFixedUpdate = false;
            }
            RunStarts();
            CallAll("Update");
            Resume(null);
            CallAll("LateUpdate");
            // OnGUI runs once per frame here, with no GUI event behind it. Unity calls it at least
            // twice a frame, for layout and for repaint, and once more for each input event.
            CallAll("OnGUI");
            Resume(typeof(WaitForEndOfFrame));
            if (!focusSent)
            {
                focusSent = true;
                // OnApplicationFocus(true) is sent just once, at the end of the first frame. Unity
                // sends it again each time the player window gains or loses focus, and that never
                // happens in this stub.
                Broadcast("OnApplicationFocus", true);
            }
            ProcessDestroys();
            if (reloadRequested)
            {
                reloadRequested = false;
                Unload();
                Build();
            }
            if (quitRequested && !hasQuit)
            {
                Broadcast("OnApplicationQuit", null);
                PlayerPrefs.Save();
                hasQuit = true;
            }
        }

        internal static void RequestReload()
        {
            reloadRequested = true;
        }

        internal static void RequestQuit()
        {
            quitRequested = true;
        }

        static void Build()
        {
            loading = true;
            try
            {
                sceneBuilder?.Invoke();
            }
            finally
            {
                loading = false;
            }
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null && go.activeInHierarchy)
                    Activate(go, true);
        }

        static void Unload()
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parent == null)
                    DestroyNow(go);
            objects.Clear();
            behaviours.Clear();
            pendingStart.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static int RootIndex(GameObject go)
        {
            return objects.Where(o => !o.destroyed && o.transform.parent == null).ToList().IndexOf(go);
        }

        internal static List<Object> FindAll(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in objects)
            {
                if (!go.activeInHierarchy)
                    continue;
                if (type.IsInstanceOfType(go))
                    found.Add(go);
                foreach (Component c in go.components)
                    if (!c.destroyed && type.IsInstanceOfType(c))
                        found.Add(c);
            }
            return found;
        }

        /// <summary>A component was added; on an active object outside a scene load it wakes at once.</summary>
        internal static void Added(Component component)
        {
            if (component is Behaviour b)
            {
                behaviours.Add(b);
                if (!loading && b.owner.activeInHierarchy)
                    Wake(b);
            }
        }

        internal static void Track(Behaviour b)
        {
            behaviours.Add(b);
        }

        static void Wake(Behaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake", null);
            }
            if (b.enabled && !b.enabledCalled && !b.destroyed && b.owner.activeInHierarchy)
            {
                b.enabledCalled = true;
                Call(b, "OnEnable", null);
                if (!b.started)
                    pendingStart.Add(b);
            }
        }

        static void Disable(Behaviour b)
        {
            if (b.enabledCalled)
            {
                b.enabledCalled = false;
                Call(b, "OnDisable", null);
            }
        }

        /// <summary>The object became active (or inactive) in the hierarchy: wake or disable what it holds.</summary>
        internal static void Activate(GameObject go, bool active)
        {
            if (loading)
                return;
            foreach (Component c in go.components.ToArray())
            {
                if (c is Behaviour b && !b.destroyed)
                {
                    if (active)
                        Wake(b);
                    else
                        Disable(b);
                }
                if (!active && c is MonoBehaviour mb)
                    StopCoroutines(mb);
            }
            foreach (Transform child in go.transform.Children())
                if (child.gameObject.activeSelf && go.activeInHierarchy == active)
                    Activate(child.gameObject, active);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (loading || !b.awoken || !b.owner.activeInHierarchy)
                return;
            if (b.enabled)
                Wake(b);
            else
                Disable(b);
        }

        static void RunStarts()
        {
            while (pendingStart.Count > 0)
            {
                Behaviour[] batch = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (Behaviour b in batch)
                {
                    if (!b.started && b.isActiveAndEnabled)
                    {
                        b.started = true;
                        Call(b, "Start", null);
                    }
                }
            }
        }

        static MethodInfo FindMessage(Type type, string name)
        {
            KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
            MethodInfo found;
            if (messages.TryGetValue(key, out found))
                return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod);
            messages[key] = found;
            return found;
        }

        static void Call(Behaviour b, string name, object arg)
        {
            MethodInfo m = FindMessage(b.GetType(), name);
            if (m == null)
                return;
            try
            {
                m.Invoke(b, m.GetParameters().Length == 0 ? null : new object[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        static void CallAll(string name)
        {
            foreach (Behaviour b in behaviours.ToArray())
                if (b.started && b.isActiveAndEnabled && FindMessage(b.GetType(), name) != null)
                    Call(b, name, null);
        }

        static void Broadcast(string name, object arg)
        {
            foreach (Behaviour b in behaviours.ToArray())
                if (b.isActiveAndEnabled)
                    Call(b, name, arg);
        }

        /// <summary>Calls a message on every behaviour of one object (as physics does for collisions).</summary>
        internal static void SendMessage(GameObject go, string name, object arg)
        {
            if (!go.activeInHierarchy)
                return;
            foreach (Component c in go.components.ToArray())
                if (c is Behaviour b && !b.destroyed && b.awoken)
                    Call(b, name, arg);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            try
            {
                if (!co.routine.MoveNext())
                {
                    co.done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                co.done = true;
                Debug.LogException(e);
                return;
            }
            object waiting = co.routine.Current;
            co.yieldFrame = Time.frameCount;
            if (waiting is WaitForSeconds wait)
                co.resumeTime = Time.time + wait.seconds;
            else if (waiting is IEnumerator nested && !(waiting is CustomYieldInstruction))
                waiting = StartCoroutine(co.owner, nested);
            co.waiting = waiting;
        }

        /// <summary>Moves on every coroutine waiting for this point of the frame: WaitForFixedUpdate,
        /// WaitForEndOfFrame, or (null) everything else.</summary>
        static void Resume(Type point)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done)
                    continue;
                if (!co.owner || !co.owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                    continue;
                }
                object w = co.waiting;
                bool ready;
                if (w is WaitForFixedUpdate || w is WaitForEndOfFrame)
                    ready = w.GetType() == point;
                else if (point != null || co.yieldFrame >= Time.frameCount)
                    ready = false;
                else if (w is WaitForSeconds)
                    ready = Time.time >= co.resumeTime;
                else if (w is CustomYieldInstruction custom)
                    ready = !custom.keepWaiting;
                else if (w is Coroutine other)
                    ready = other == null || other.done;
                else
                    ready = true;
                if (ready)
                    Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void StopCoroutine(Coroutine co)
        {
            if (co != null)
                co.done = true;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines)
                if (co.owner == (object)owner)
                    co.done = true;
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void ProcessDestroys()
        {
            while (true)
            {
                List<KeyValuePair<Object, float>> due = pendingDestroy.Where(p => p.Value <= Time.time).ToList();
                if (due.Count == 0)
                    return;
                pendingDestroy.RemoveAll(p => p.Value <= Time.time);
                foreach (KeyValuePair<Object, float> p in due)
                    DestroyNow(p.Key);
            }
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
                return;
            if (obj is GameObject go)
            {
                List<GameObject> tree = new List<GameObject>();
                Collect(go, tree);
                foreach (GameObject g in tree)
                    foreach (Component c in g.components.ToArray())
                        if (c is Behaviour b)
                            Disable(b);
                foreach (GameObject g in tree)
                    foreach (Component c in g.components.ToArray())
                        Remove(c);
                foreach (GameObject g in tree)
                {
                    g.destroyed = true;
                    objects.Remove(g);
                }
                if (go.transform.parent != null)
                    go.transform.parent.children.Remove(go.transform);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else if (obj is Component component)
            {
                if (component is Behaviour b)
                    Disable(b);
                Remove(component);
                component.owner.Remove(component);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void Remove(Component c)
        {
            if (c.destroyed)
                return;
            if (c is Behaviour b)
            {
                if (b.awoken)
                    Call(b, "OnDestroy", null);
                behaviours.Remove(b);
                if (b is MonoBehaviour mb)
                    StopCoroutines(mb);
            }
            c.destroyed = true;
        }

        static void Collect(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform child in go.transform.children)
                Collect(child.gameObject, tree);
        }
    }
}

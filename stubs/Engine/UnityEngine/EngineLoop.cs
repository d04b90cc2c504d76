// Stand-in for Unity's player loop: the host part steps it one 1/60 s frame at a time. It wakes,
// enables, starts, updates and destroys objects, runs coroutines, Invoke calls and the awaited
// continuations of the main thread, and loads scenes between frames.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly List<(MonoBehaviour owner, string method, float time)> Invokes = new List<(MonoBehaviour, string, float)>();
        private static readonly List<Object> PendingDestroy = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> Methods = new Dictionary<(Type, string), MethodInfo>();
        private static readonly MainThreadContext Context = new MainThreadContext();
        private static int _buildDepth;
        private static int? _requestedScene;

        /// <summary>
        /// Runs at the start of each frame, before Update (the network runner's BeforeUpdate and
        /// tick).
        /// </summary>
        internal static event Action EarlyUpdate;

        /// <summary>
        /// Runs after Update, before LateUpdate (the network runner's Render).
        /// </summary>
        internal static event Action AfterUpdate;

        public static bool QuitRequested { get; private set; }

        internal static IEnumerable<GameObject> LiveObjects() => Objects.ToArray();

        internal static void Register(GameObject go)
        {
            Objects.Add(go);
        }

        /// <summary>
        /// Runs one frame.
        /// </summary>
        public static void Step()
        {
            SynchronizationContext.SetSynchronizationContext(Context);
            // What the host did between frames belongs to the frame before.
            DestroyPending();
            if (_requestedScene is int scene)
            {
                _requestedScene = null;
                LoadNow(scene);
            }
            Time.frameCount++;
            Time.time += Time.deltaTime;

            // No FixedUpdate is sent in this loop, unlike Unity, which calls it at fixed timesteps
            // before Update.
            Guard(() => EarlyUpdate?.Invoke());
            foreach (Behaviour behaviour in Running())
            {
                if (!behaviour.Started && !behaviour.IsDestroyed && behaviour.isActiveAndEnabled)
                {
                    behaviour.Started = true;
                    Send(behaviour, "Start");
                }
            }
            foreach (Behaviour behaviour in Running())
            {
                if (behaviour.Started && !behaviour.IsDestroyed && behaviour.isActiveAndEnabled)
                    Send(behaviour, "Update");
            }
            RunInvokes();
            RunCoroutines();
            Context.Drain();
            Guard(() => AfterUpdate?.Invoke());
            foreach (Behaviour behaviour in Running())
            {
                if (behaviour.Started && !behaviour.IsDestroyed && behaviour.isActiveAndEnabled)
                    Send(behaviour, "LateUpdate");
            }
            DestroyPending();
        }

        private static void DestroyPending()
        {
            foreach (Object obj in PendingDestroy.ToArray())
                DestroyNow(obj);
            PendingDestroy.Clear();
        }

        private static List<Behaviour> Running()
        {
            var list = new List<Behaviour>();
            foreach (GameObject go in Objects.ToArray())
            {
                if (go.IsDestroyed || go.IsPrefab || !go.activeInHierarchy)
                    continue;
                foreach (Component component in go.Components.ToArray())
                {
                    if (component is Behaviour behaviour && behaviour.Awoken)
                        list.Add(behaviour);
                }
            }
            return list;
        }

        /// <summary>
        /// Sends OnApplicationQuit to every script, saves PlayerPrefs and asks the host to stop.
        /// </summary>
        internal static void Quit()
        {
            if (QuitRequested)
                return;
            QuitRequested = true;
            foreach (Behaviour behaviour in Running())
                Send(behaviour, "OnApplicationQuit");
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Destroys every object, prefab assets included, and forgets all pending work, so that a
        /// test starts from an empty world.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in Objects.ToArray())
            {
                if (go.transform.parent == null)
                    DestroyNow(go);
            }
            Objects.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            PendingDestroy.Clear();
            _requestedScene = null;
            _buildDepth = 0;
            QuitRequested = false;
            Context.Drain();
        }

        #region Scenes

        internal static void RequestScene(int buildIndex)
        {
            _requestedScene = buildIndex;
        }

        private static void LoadNow(int buildIndex)
        {
            foreach (GameObject go in Objects.ToArray())
            {
                if (go.transform.parent == null && !go.KeepOnLoad && !go.IsPrefab)
                    DestroyNow(go);
            }
            var before = new HashSet<GameObject>(Objects);
            Build(() => SceneManagement.SceneManager.Build(buildIndex));
            foreach (GameObject go in Objects.ToArray())
            {
                if (!before.Contains(go) && go.transform.parent == null && !go.IsDestroyed)
                    Activate(go);
            }
        }

        /// <summary>
        /// Runs a builder with waking held back, as a scene or a copy is put together before any
        /// of its scripts runs.
        /// </summary>
        internal static void Build(Action build)
        {
            _buildDepth++;
            try
            {
                build();
            }
            finally
            {
                _buildDepth--;
            }
        }

        #endregion

        #region Activation

        /// <summary>
        /// Awake then OnEnable for a newly added component on an active object.
        /// </summary>
        internal static void Wake(Component component)
        {
            GameObject go = component.gameObject;
            if (_buildDepth > 0 || go.IsPrefab || !go.activeInHierarchy)
                return;
            WakeOne(component);
        }

        private static void WakeOne(Component component)
        {
            GameObject go = component.gameObject;
            if (!component.Awoken)
            {
                component.Awoken = true;
                Send(component, "Awake");
            }
            if (component is Behaviour behaviour && behaviour.enabled && !behaviour.EnableSent && !behaviour.IsDestroyed && go.activeInHierarchy)
            {
                behaviour.EnableSent = true;
                Send(behaviour, "OnEnable");
            }
        }

        internal static void Activate(GameObject go)
        {
            if (_buildDepth > 0 || go.IsPrefab || go.IsDestroyed || !go.activeInHierarchy)
                return;
            foreach (Component component in go.Components.ToArray())
            {
                if (!go.activeInHierarchy || go.IsDestroyed)
                    return;
                if (!component.IsDestroyed)
                    WakeOne(component);
            }
            foreach (Transform child in go.transform)
                Activate(child.gameObject);
        }

        private static void Deactivate(GameObject go)
        {
            foreach (Component component in go.Components.ToArray())
            {
                if (component is Behaviour behaviour && behaviour.EnableSent)
                {
                    behaviour.EnableSent = false;
                    Send(behaviour, "OnDisable");
                }
            }
            Coroutines.RemoveAll(c => c.Owner.gameObject == go);
            foreach (Transform child in go.transform)
            {
                if (child.gameObject.activeSelf)
                    Deactivate(child.gameObject);
            }
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (go.IsPrefab || go.IsDestroyed)
                return;
            if (!wasActive && go.activeInHierarchy)
                Activate(go);
            else if (wasActive && !go.activeInHierarchy)
                Deactivate(go);
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            if (!behaviour.Awoken || !behaviour.gameObject.activeInHierarchy)
                return;
            if (behaviour.enabled && !behaviour.EnableSent)
            {
                behaviour.EnableSent = true;
                Send(behaviour, "OnEnable");
            }
            else if (!behaviour.enabled && behaviour.EnableSent)
            {
                behaviour.EnableSent = false;
                Send(behaviour, "OnDisable");
            }
        }

        #endregion

        #region Destruction

        internal static void ScheduleDestroy(Object obj)
        {
            if (obj != null && !PendingDestroy.Contains(obj))
                PendingDestroy.Add(obj);
        }

        /// <summary>
        /// OnDisable and OnDestroy for each woken script, children included, then the object
        /// compares equal to null.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.IsDestroyed)
                return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform)
                    DestroyNow(child.gameObject);
                foreach (Component component in go.Components.ToArray())
                    DestroyComponent(component);
                go.transform.Detach();
                go.IsDestroyed = true;
                Objects.Remove(go);
            }
            else if (obj is Transform transform)
            {
                // Destroying a Transform here destroys its whole GameObject; Unity refuses and
                // logs an error that the transform component cannot be destroyed.
                DestroyNow(transform.gameObject);
            }
            else if (obj is Component component)
            {
                DestroyComponent(component);
                component.gameObject.Components.Remove(component);
            }
            else
            {
                obj.IsDestroyed = true;
            }
        }

        private static void DestroyComponent(Component component)
        {
            if (component.IsDestroyed)
                return;
            if (component is Behaviour behaviour && behaviour.EnableSent)
            {
                behaviour.EnableSent = false;
                Send(behaviour, "OnDisable");
            }
            if (component.Awoken)
                Send(component, "OnDestroy");
            component.IsDestroyed = true;
            Coroutines.RemoveAll(c => c.Owner == component);
            Invokes.RemoveAll(i => i.owner == component);
        }

        #endregion

        #region Messages

        /// <summary>
        /// Calls a message method by name, as Unity does, whatever its access; an exception it
        /// throws is logged and the loop goes on.
        /// </summary>
        internal static void Send(object target, string message, params object[] args)
        {
            MethodInfo method = FindMethod(target.GetType(), message, args.Length);
            if (method == null)
                return;
            try
            {
                method.Invoke(target, method.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogException(ex.InnerException ?? ex);
            }
        }

        private static MethodInfo FindMethod(Type type, string name, int argumentCount)
        {
            var key = (type, name + "/" + argumentCount);
            if (Methods.TryGetValue(key, out MethodInfo cached))
                return cached;
            MethodInfo found = null;
            for (Type current = type; current != null && found == null; current = current.BaseType)
            {
                foreach (MethodInfo method in current.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (method.Name == name && method.GetParameters().Length <= argumentCount)
                    {
                        found = method;
                        break;
                    }
                }
            }
            Methods[key] = found;
            return found;
        }

        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        #endregion

        #region Coroutines and Invoke

        /// <summary>
        /// The routine starts even when the owner's object is inactive; Unity refuses to start a
        /// coroutine then and logs an error.
        /// </summary>
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine(owner, routine);
            Coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void Invoke(MonoBehaviour owner, string method, float delay)
        {
            Invokes.Add((owner, method, Time.time + delay));
        }

        private static void RunInvokes()
        {
            foreach (var invoke in Invokes.ToArray())
            {
                if (invoke.time > Time.time + 1e-4f)
                    continue;
                Invokes.Remove(invoke);
                if (!invoke.owner.IsDestroyed)
                    Send(invoke.owner, invoke.method);
            }
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine coroutine in Coroutines.ToArray())
            {
                if (!coroutine.Done && Coroutines.Contains(coroutine) && coroutine.ResumeTime <= Time.time + 1e-4f)
                    Advance(coroutine);
            }
        }

        /// <summary>
        /// Steps the innermost routine until it waits: null waits a frame, WaitForSeconds waits its
        /// time, a nested routine runs inside this one, a started Coroutine is waited for.
        /// </summary>
        private static void Advance(Coroutine coroutine)
        {
            while (coroutine.Routines.Count > 0)
            {
                IEnumerator routine = coroutine.Routines.Peek();
                bool more;
                try
                {
                    more = routine.MoveNext();
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    coroutine.Routines.Clear();
                    break;
                }
                if (!more)
                {
                    coroutine.Routines.Pop();
                    continue;
                }
                switch (routine.Current)
                {
                    case WaitForSeconds wait:
                        coroutine.ResumeTime = Time.time + wait.Seconds;
                        return;
                    case IEnumerator nested:
                        coroutine.Routines.Push(nested);
                        continue;
                    case Coroutine other when !other.Done:
                        coroutine.Routines.Push(WaitFor(other));
                        continue;
                    default:
                        // Any other yielded value, WaitForEndOfFrame included, resumes one frame
                        // later here; Unity resumes WaitForEndOfFrame at the end of the same frame
                        // and holds a routine on an AsyncOperation until it finishes.
                        coroutine.ResumeTime = Time.time + Time.deltaTime;
                        return;
                }
            }
            coroutine.Done = true;
            Coroutines.Remove(coroutine);
        }

        private static IEnumerator WaitFor(Coroutine other)
        {
            while (!other.Done)
                yield return null;
        }

        #endregion

        /// <summary>
        /// The main thread's SynchronizationContext: continuations posted to it run on the loop's
        /// thread, once a frame.
        /// </summary>
        private sealed class MainThreadContext : SynchronizationContext
        {
            private readonly ConcurrentQueue<(SendOrPostCallback callback, object state)> _queue = new ConcurrentQueue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state)
            {
                _queue.Enqueue((d, state));
            }

            /// <summary>
            /// Runs the callback at once on whatever thread calls it; Unity's context, called from
            /// another thread, queues the callback for the main thread and waits for it.
            /// </summary>
            public override void Send(SendOrPostCallback d, object state)
            {
                d(state);
            }

            public void Drain()
            {
                int count = _queue.Count;
                while (count-- > 0 && _queue.TryDequeue(out var item))
                    Guard(() => item.callback(item.state));
            }
        }
    }
}

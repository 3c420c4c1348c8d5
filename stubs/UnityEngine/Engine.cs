// Stand-in for the Unity engine's player loop (host side, not engine API): it keeps the scene's objects,
// runs frames (Start, Update, Invoke, coroutines), pause/quit messages, prefabs and taps. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Engine
    {
        const double Epsilon = 1e-5;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour target, string method, double due)> invokes = new List<(MonoBehaviour, string, double)>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly Queue<Action> posted = new Queue<Action>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static int frame;

        internal static double Now { get; private set; }

        public static bool Paused { get; private set; }

        public static event Action Ticked;

        public static IEnumerable<GameObject> Roots
        {
            get { return objects.Where(o => o.transform.parent == null).ToList(); }
        }

        public static void Frame(float deltaTime)
        {
            Action[] actions;
            lock (posted)
            {
                actions = posted.ToArray();
                posted.Clear();
            }
            foreach (Action action in actions)
            {
                Guard(action);
            }
            if (Paused)
            {
                return;
            }

            frame++;
            Time.deltaTime = deltaTime;
            Now += deltaTime;

            StartPending();
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.started && IsRunning(b))
                {
                    CallLifecycle(b, "Update");
                }
            }

            foreach (var invoke in invokes.ToArray())
            {
                if (IsDue(invoke.due))
                {
                    invokes.Remove(invoke);
                    MethodInfo method = FindMethod(invoke.target.GetType(), invoke.method, 0);
                    if (method == null)
                    {
                        Debug.LogError("Trying to Invoke method: " + invoke.target.GetType().Name + "." + invoke.method + " couldn't be called.");
                    }
                    else
                    {
                        Guard(() => method.Invoke(invoke.target, null));
                    }
                }
            }

            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done || c.lastFrame == frame)
                {
                    continue;
                }
                if (c.waitFor != null)
                {
                    if (!c.waitFor.done)
                    {
                        continue;
                    }
                    c.waitFor = null;
                }
                else if (!IsDue(c.resumeAt))
                {
                    continue;
                }
                Step(c);
            }
            coroutines.RemoveAll(c => c.done);

            Action ticked = Ticked;
            if (ticked != null)
            {
                foreach (Action handler in ticked.GetInvocationList())
                {
                    Guard(handler);
                }
            }
        }

        public static void Post(Action action)
        {
            lock (posted)
            {
                posted.Enqueue(action);
            }
        }

        public static void RegisterPrefab(string path, Func<GameObject> build)
        {
            prefabs[path] = new GameObject(path.Substring(path.LastIndexOf('/') + 1), build);
        }

        public static void Pause(bool paused)
        {
            if (Paused == paused)
            {
                return;
            }
            Paused = paused;
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.awake)
                {
                    CallLifecycle(b, "OnApplicationPause", paused);
                }
            }
        }

        public static void Quit()
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.awake)
                {
                    CallLifecycle(b, "OnApplicationQuit");
                }
            }
        }

        public static void Reset()
        {
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            prefabs.Clear();
            lock (posted)
            {
                posted.Clear();
            }
            Ticked = null;
            Paused = false;
            Now = 0;
            frame = 0;
            Time.deltaTime = 0;
        }

        /// <summary>
        /// Unlike Unity's GameObject.Find, which returns only active objects, this search returns
        /// the first inactive match when no active object has the name. It searches each root depth
        /// first.
        /// </summary>
        public static GameObject Find(string name)
        {
            GameObject inactive = null;
            foreach (GameObject root in Roots)
            {
                GameObject found = Find(root, name, ref inactive);
                if (found != null)
                {
                    return found;
                }
            }
            return inactive;
        }

        static GameObject Find(GameObject go, string name, ref GameObject inactive)
        {
            if (go.name == name)
            {
                if (go.activeInHierarchy)
                {
                    return go;
                }
                if (inactive == null)
                {
                    inactive = go;
                }
            }
            foreach (Transform child in go.transform.children)
            {
                GameObject found = Find(child.gameObject, name, ref inactive);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        // As in the engine's frame, behaviours that became active start before input reaches them.
        static void StartPending()
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (!b.started && IsRunning(b))
                {
                    b.started = true;
                    object result = CallLifecycle(b, "Start");
                    if (result is IEnumerator routine)
                    {
                        b.StartCoroutine(routine);
                    }
                }
            }
        }

        public static void Tap(GameObject go)
        {
            Release(go);
            foreach (IPointerClickHandler handler in go.GetComponents<IPointerClickHandler>())
            {
                Guard(() => handler.OnPointerClick(new PointerEventData()));
            }
        }

        public static void Release(GameObject go)
        {
            if (!Paused)
            {
                StartPending();
            }
            foreach (IPointerUpHandler handler in go.GetComponents<IPointerUpHandler>())
            {
                Guard(() => handler.OnPointerUp(new PointerEventData()));
            }
        }

        public static void SendMessage(string objectName, string method, object argument)
        {
            GameObject go = Find(objectName);
            if (go == null)
            {
                Debug.LogError("SendMessage: no object named " + objectName);
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                // Only methods with exactly one parameter are called here. Unity's SendMessage
                // also calls a matching method that takes no parameters and ignores the argument.
                MethodInfo m = FindMethod(c.GetType(), method, 1);
                if (m != null)
                {
                    Guard(() => m.Invoke(c, new[] { argument }));
                }
            }
        }

        internal static GameObject Prefab(string path)
        {
            prefabs.TryGetValue(path, out GameObject prefab);
            return prefab;
        }

        internal static void Invoke(MonoBehaviour target, string method, float seconds)
        {
            invokes.Add((target, method, Now + seconds));
        }

        internal static bool IsDue(double time)
        {
            return Now + Epsilon >= time;
        }

        static bool IsRunning(MonoBehaviour b)
        {
            return b.awake && b.enabled && b.gameObject.activeInHierarchy;
        }

        internal static void Wake(GameObject go)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            List<MonoBehaviour> sleeping = new List<MonoBehaviour>();
            CollectSleeping(go, sleeping);
            Wake(sleeping);
        }

        static void CollectSleeping(GameObject go, List<MonoBehaviour> sleeping)
        {
            foreach (Component c in go.components)
            {
                if (c is MonoBehaviour b && !b.awake)
                {
                    sleeping.Add(b);
                }
            }
            foreach (Transform child in go.transform.children)
            {
                if (child.gameObject.activeSelf)
                {
                    CollectSleeping(child.gameObject, sleeping);
                }
            }
        }

        internal static void Wake(List<MonoBehaviour> sleeping)
        {
            List<MonoBehaviour> woken = new List<MonoBehaviour>();
            foreach (MonoBehaviour b in sleeping)
            {
                if (!b.awake && b.gameObject.activeInHierarchy)
                {
                    b.awake = true;
                    woken.Add(b);
                    CallLifecycle(b, "Awake");
                }
            }
            foreach (MonoBehaviour b in woken)
            {
                CallLifecycle(b, "OnApplicationPause", false);
            }
        }

        static object CallLifecycle(MonoBehaviour b, string name, params object[] args)
        {
            MethodInfo m = FindMethod(b.GetType(), name, args.Length);
            object result = null;
            if (m != null)
            {
                Guard(() => result = m.Invoke(b, args));
            }
            return result;
        }

        static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            var key = (type, name, parameters);
            if (!methods.TryGetValue(key, out MethodInfo found))
            {
                for (Type t = type; t != null && found == null; t = t.BaseType)
                {
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters);
                }
                methods[key] = found;
            }
            return found;
        }

        internal static void Step(Coroutine c)
        {
            c.lastFrame = frame;
            while (true)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogError(e.ToString());
                    c.done = true;
                    return;
                }
                if (c.done)
                {
                    return;
                }
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                    {
                        c.done = true;
                        return;
                    }
                    continue;
                }
                switch (top.Current)
                {
                    case IEnumerator nested:
                        c.stack.Push(nested);
                        continue;
                    case Coroutine other:
                        if (other.done)
                        {
                            continue;
                        }
                        c.waitFor = other;
                        return;
                    case WaitForSeconds wait:
                        c.resumeAt = Now + wait.seconds;
                        return;
                    // Any other yielded value, such as null or WaitForEndOfFrame, resumes the
                    // coroutine on the next frame here. In Unity, WaitForEndOfFrame resumes at the
                    // end of the same frame.
                    default:
                        c.resumeAt = 0;
                        return;
                }
            }
        }

        static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                Debug.LogError(e.InnerException.ToString());
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
        }
    }
}

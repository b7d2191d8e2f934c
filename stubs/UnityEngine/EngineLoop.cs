// Stand-in for the Unity engine's player loop: life cycle by reflection (Start in the script execution
// order), frames, time, coroutines, Invoke, Destroy at the end of the frame and scene loading. Hosts and
// tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class EngineLoop
    {
        /// <summary>
        /// Each Frame advances game time by this fixed step, which is 1/30 s by default. In Unity,
        /// frame time follows the real clock.
        /// </summary>
        public static float FrameStep = 1f / 30f;

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Component> behaviours = new List<Component>();
        private static readonly List<Component> pendingStarts = new List<Component>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        private static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        private static readonly List<AsyncOperation> sceneLoads = new List<AsyncOperation>();
        private static int pendingScene = -1;

        public static int ActiveScene = -1;
        public static bool QuitRequested;

        private class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Due;
            public float Repeat;
        }

        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
            }
            objects.Clear();
            behaviours.Clear();
            pendingStarts.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            sceneLoads.Clear();
            pendingScene = -1;
            ActiveScene = -1;
            QuitRequested = false;
            Time.Reset();
            Input.Reset();
            Views.Reset();
            PlayerPrefs.Reload();
            strange.extensions.context.impl.Context.firstContext = null;
        }

        public static void Boot()
        {
            Reset();
            LoadSceneNow(0);
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Frame();
            }
        }

        public static void RunSeconds(float seconds)
        {
            RunFrames(Mathf.CeilToInt(seconds / FrameStep - 0.001f));
        }

        public static void Frame()
        {
            Time.Advance(FrameStep);
            RunStarts();
            // FixedUpdate and the physics step run exactly once per frame here. Unity runs as many
            // fixed steps as the fixed timestep fits into the elapsed time, which can be zero, one
            // or several per frame.
            CallAll("FixedUpdate");
            Physics2D.Step();
            CallAll("Update");
            RunInvokes();
            RunCoroutines();
            Animator.Tick();
            CallAll("LateUpdate");
            RunDestroys();
            Input.EndFrame();
            RunSceneLoads();
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            return objects.Where(o => !o.destroyed && !o.isTemplate).ToArray();
        }

        internal static bool IsInWorld(GameObject root)
        {
            return !root.isTemplate;
        }

        // ---- life cycle ----

        internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            string key = type.FullName + ":" + name + ":" + parameterCount;
            if (methods.TryGetValue(key, out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameterCount);
                if (found != null)
                {
                    break;
                }
            }
            methods[key] = found;
            return found;
        }

        internal static bool Call(Component target, string name, params object[] args)
        {
            MethodInfo m = FindMethod(target.GetType(), name, args.Length);
            if (m == null)
            {
                return false;
            }
            try
            {
                m.Invoke(target, args.Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return true;
        }

        internal static bool CallMessage(Component target, string name, object value)
        {
            if (value != null && FindMethod(target.GetType(), name, 1) != null)
            {
                return Call(target, name, value);
            }
            if (FindMethod(target.GetType(), name, 0) != null)
            {
                return Call(target, name);
            }
            return value == null && FindMethod(target.GetType(), name, 1) != null && Call(target, name, new object[] { null });
        }

        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    return;
                }
                Awaken(c);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf && go.activeInHierarchy)
                {
                    Activate(child.gameObject);
                }
            }
        }

        internal static void Awaken(Component c)
        {
            if (c is Transform || c.destroyed)
            {
                return;
            }
            if (!c.awoken)
            {
                c.awoken = true;
                behaviours.Add(c);
                Call(c, "Awake");
            }
            if (c is Behaviour b && b.enabled && !b.enableCalled && b.isActiveAndEnabled)
            {
                b.enableCalled = true;
                Call(c, "OnEnable");
                if (!c.started && !pendingStarts.Contains(c))
                {
                    pendingStarts.Add(c);
                }
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                Disable(c);
            }
            coroutines.RemoveAll(co => co.Owner.gameObject == go);
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    Deactivate(child.gameObject);
                }
            }
        }

        private static void Disable(Component c)
        {
            if (c is Behaviour b && b.enableCalled)
            {
                b.enableCalled = false;
                Call(c, "OnDisable");
            }
        }

        internal static void EnableChanged(Behaviour b)
        {
            if (b.enabled)
            {
                Awaken(b);
            }
            else
            {
                Disable(b);
            }
        }

        private static void RunStarts()
        {
            for (int guard = 0; pendingStarts.Count > 0 && guard < 100; guard++)
            {
                // Scripts later in the script execution order start after the others that start in the same frame.
                foreach (Component c in pendingStarts.OrderBy(c => Views.ExecutionOrder(c.GetType())).ToArray())
                {
                    if (c.destroyed)
                    {
                        pendingStarts.Remove(c);
                    }
                    else if (((Behaviour)c).isActiveAndEnabled)
                    {
                        pendingStarts.Remove(c);
                        c.started = true;
                        Call(c, "Start");
                    }
                }
                if (pendingStarts.All(c => !c.destroyed && !((Behaviour)c).isActiveAndEnabled))
                {
                    break;
                }
            }
        }

        private static void CallAll(string name)
        {
            foreach (Component c in behaviours.ToArray())
            {
                if (c.started && c is Behaviour b && b.isActiveAndEnabled)
                {
                    Call(c, name);
                }
            }
        }

        public static void CallAllLive(string name, params object[] args)
        {
            foreach (Component c in behaviours.ToArray())
            {
                if (!c.destroyed && c.gameObject.activeInHierarchy)
                {
                    Call(c, name, args);
                }
            }
        }

        // ---- coroutines and Invoke ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine co = new Coroutine { Owner = owner, Root = routine, MethodName = methodName };
            co.Stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.Owner == (object)owner && match(co))
                {
                    co.Done = true;
                    coroutines.Remove(co);
                }
            }
        }

        private static void Step(Coroutine co)
        {
            co.Waiting = null;
            co.LastFrame = Time.frameCount;
            while (!co.Done)
            {
                if (co.Stack.Count == 0)
                {
                    co.Done = true;
                    coroutines.Remove(co);
                    return;
                }
                IEnumerator top = co.Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.Done = true;
                    coroutines.Remove(co);
                    return;
                }
                if (co.Done)
                {
                    return;
                }
                if (!moved)
                {
                    co.Stack.Pop();
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested && !(yielded is CustomYieldInstruction))
                {
                    co.Stack.Push(nested);
                    continue;
                }
                co.Waiting = yielded;
                if (yielded is WaitForSeconds wait)
                {
                    co.WaitUntil = Time.time + wait.Seconds;
                }
                return;
            }
        }

        private static bool Ready(Coroutine co)
        {
            switch (co.Waiting)
            {
                case null:
                    return true;
                case WaitForSeconds _:
                    return Time.time >= co.WaitUntil - 0.0001f;
                case Coroutine other:
                    return other.Done;
                case CustomYieldInstruction custom:
                    return !custom.keepWaiting;
                case AsyncOperation op:
                    return op.isDone;
                // WaitForEndOfFrame and WaitForFixedUpdate land here, so they resume in the next
                // frame's coroutine pass, after Update. Unity resumes the first at the end of the
                // frame that yielded it and the second after the next fixed update.
                default:
                    return true;
            }
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.Done || co.LastFrame == Time.frameCount)
                {
                    continue;
                }
                if (co.Owner.destroyed || !co.Owner.gameObject.activeInHierarchy)
                {
                    co.Done = true;
                    coroutines.Remove(co);
                }
                else if (Ready(co))
                {
                    Step(co);
                }
            }
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            invokes.Add(new InvokeEntry { Owner = owner, Method = method, Due = Time.time + time, Repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            invokes.RemoveAll(i => i.Owner == (object)owner && (method == null || i.Method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return invokes.Any(i => i.Owner == (object)owner && i.Method == method);
        }

        private static void RunInvokes()
        {
            foreach (InvokeEntry entry in invokes.ToArray())
            {
                if (entry.Owner.destroyed)
                {
                    invokes.Remove(entry);
                    continue;
                }
                if (Time.time < entry.Due - 0.0001f || !invokes.Contains(entry))
                {
                    continue;
                }
                if (entry.Repeat > 0f)
                {
                    entry.Due += entry.Repeat;
                }
                else
                {
                    invokes.Remove(entry);
                }
                Call(entry.Owner, entry.Method);
            }
        }

        // ---- destruction ----

        internal static void Destroy(Object obj, float delay)
        {
            if (!ReferenceEquals(obj, null))
            {
                destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
            }
        }

        private static void RunDestroys()
        {
            foreach (KeyValuePair<Object, float> entry in destroyQueue.ToArray())
            {
                if (Time.time >= entry.Value - 0.0001f)
                {
                    destroyQueue.Remove(entry);
                    DestroyNow(entry.Key);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy)
                {
                    Deactivate(go);
                }
                DestroyTree(go);
                go.transform.parent?.children.Remove(go.transform);
            }
            else if (obj is Component c && !(c is Transform))
            {
                Disable(c);
                if (c.awoken)
                {
                    Call(c, "OnDestroy");
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                behaviours.Remove(c);
            }
            else if (!(obj is Component))
            {
                obj.destroyed = true;
            }
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c.awoken && !(c is Transform))
                {
                    Call(c, "OnDestroy");
                }
                c.destroyed = true;
                behaviours.Remove(c);
            }
            go.destroyed = true;
            objects.Remove(go);
            foreach (Transform child in go.transform.children.ToArray())
            {
                DestroyTree(child.gameObject);
            }
        }

        // ---- scenes ----

        internal static void RequestScene(int index)
        {
            pendingScene = Views.SceneIndex(index);
        }

        internal static AsyncOperation RequestSceneAsync(int index)
        {
            AsyncOperation op = new AsyncOperation { sceneIndex = Views.SceneIndex(index) };
            sceneLoads.Add(op);
            return op;
        }

        private static void RunSceneLoads()
        {
            foreach (AsyncOperation op in sceneLoads.ToArray())
            {
                // Progress rises by a fixed 0.3 each frame and stops at 0.9, then the scene loads
                // once activation is allowed. In Unity, progress follows the real loading work.
                op.progress = Mathf.Min(0.9f, op.progress + 0.3f);
                if (op.progress >= 0.9f && op.allowSceneActivation)
                {
                    sceneLoads.Remove(op);
                    LoadSceneNow(op.sceneIndex);
                    op.progress = 1f;
                    op.isDone = true;
                }
            }
            if (pendingScene >= 0)
            {
                int index = pendingScene;
                pendingScene = -1;
                LoadSceneNow(index);
            }
        }

        public static void LoadSceneNow(int index)
        {
            foreach (GameObject go in LiveObjects())
            {
                if (go.transform.parent == null && !go.keptOnLoad)
                {
                    DestroyNow(go);
                }
            }
            ActiveScene = index;
            Debug.Log("Loaded scene " + Views.SceneName(index));
            foreach (GameObject root in Views.BuildScene(index))
            {
                root.isTemplate = false;
                if (root.activeSelf)
                {
                    Activate(root);
                }
            }
            CallAllLive("OnLevelWasLoaded", index);
        }

        // ---- host commands ----

        /// <summary>A component on an active object, enabled or not (a button calls its handler either way); the last one found.</summary>
        public static T FindActive<T>(string typeName) where T : Component
        {
            T found = null;
            foreach (Component c in behaviours.ToArray())
            {
                if (c is T t && c.GetType().Name == typeName && c.gameObject.activeInHierarchy)
                {
                    found = t;
                }
            }
            return found;
        }

        /// <summary>
        /// The active object that a host names and that holds what it looks for: its name, or a path ending
        /// "Parent/Child", with "#N" for the N-th of several in creation order (e.g. "Level1#2").
        /// </summary>
        public static GameObject FindNamed(string name, Func<GameObject, bool> holds)
        {
            int n = 0;
            int hash = name.LastIndexOf('#');
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out n))
            {
                name = name.Substring(0, hash);
            }
            GameObject[] found = LiveObjects().Where(o => o.activeInHierarchy && holds(o) && ("/" + PathOf(o.transform)).EndsWith("/" + name)).ToArray();
            if (found.Length == 0 || n > found.Length)
            {
                throw new InvalidOperationException("No active " + name + (n > 0 ? "#" + n : ""));
            }
            if (n == 0 && found.Length > 1)
            {
                throw new InvalidOperationException(found.Length + " objects are named " + name + ": give a path or #N");
            }
            return found[Math.Max(n, 1) - 1];
        }

        private static string PathOf(Transform t)
        {
            return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
        }

        /// <summary>The object's Button or Toggle, if any; a tap is refused on one that is not interactable, as the engine's button does.</summary>
        private static Selectable CheckInteractable(GameObject go)
        {
            Selectable button = go.GetComponent<Button>() ?? (Selectable)go.GetComponent<Toggle>();
            if (button != null && !button.IsInteractable())
            {
                throw new InvalidOperationException("refused: " + go.name + " is not interactable");
            }
            return button;
        }

        /// <summary>typeName may name the object: "Type@NAME" (see FindNamed).</summary>
        public static object CallHandler(string typeName, string method, params string[] args)
        {
            string[] parts = typeName.Split('@');
            Component target = parts.Length > 1
                ? FindNamed(parts[1], o => o.GetComponent(parts[0]) != null).GetComponent(parts[0])
                : FindActive<Component>(parts[0]);
            if (target == null)
            {
                throw new InvalidOperationException("No active " + typeName);
            }
            CheckInteractable(target.gameObject);
            // Of overloads, the first whose arguments convert, strings last: "4" calls LoadLevel(int), "Map" LoadLevel(string).
            MethodInfo[] found = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .Where(x => x.Name == method && x.GetParameters().Length == args.Length)
                .OrderBy(x => x.GetParameters().Count(p => p.ParameterType == typeof(string))).ToArray();
            if (found.Length == 0)
            {
                throw new InvalidOperationException("No public " + parts[0] + "." + method + " with " + args.Length + " argument(s)");
            }
            MethodInfo m = null;
            object[] values = null;
            for (int k = 0; m == null; k++)
            {
                try
                {
                    values = found[k].GetParameters().Select((p, i) => Argument(args[i], p.ParameterType)).ToArray();
                    m = found[k];
                }
                catch (FormatException) when (k + 1 < found.Length)
                {
                }
            }
            try
            {
                return m.Invoke(target, values);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        /// <summary>A GameObject argument that no prefab path names is the active object so named (see FindNamed).</summary>
        private static object Argument(string text, Type type)
        {
            return type == typeof(GameObject) && Views.Prefab(text) == null ? FindNamed(text, o => true) : Views.Convert(text, type);
        }

        /// <summary>A user's tap on the named Button or Toggle, through the engine's pointer click.</summary>
        public static void Tap(string name)
        {
            GameObject go = FindNamed(name, o => o.GetComponent<Button>() != null || o.GetComponent<Toggle>() != null);
            ((IPointerClickHandler)CheckInteractable(go)).OnPointerClick(new PointerEventData(EventSystem.current));
        }

        /// <summary>The app goes to the background (false) or comes back (true), as the engine tells the live behaviours.</summary>
        public static void Focus(bool inFocus)
        {
            if (inFocus)
            {
                CallAllLive("OnApplicationPause", false);
                CallAllLive("OnApplicationFocus", true);
            }
            else
            {
                CallAllLive("OnApplicationFocus", false);
                CallAllLive("OnApplicationPause", true);
            }
        }
    }
}

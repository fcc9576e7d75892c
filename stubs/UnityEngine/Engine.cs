// Stand-in for the Unity player's main loop: the host's side of the engine (scene builders,
// prefabs, running frames) and what the engine does behind the game's back: waking objects,
// sending the life cycle messages, Instantiate, Destroy at the end of the frame, scene loads,
// coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Coroutine
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal object waiting;
    }

    public static class Engine
    {
        internal const string DontDestroyScene = "DontDestroyOnLoad";
        static readonly List<GameObject> live = new List<GameObject>();
        static readonly List<GameObject> toWake = new List<GameObject>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static int suspend;
        static bool makingPrefab;
        static string pendingScene;
        internal static string activeScene = "";

        /// <summary>Set by Application.Quit: the host stops running frames.</summary>
        public static bool QuitRequested { get; private set; }

        /// <summary>Runs after the frame's scripts, before destroyed objects go (the network sync pass).</summary>
        public static event Action AfterFrame;

        /// <summary>Forgets every object, scene, resource, saved setting and timer: a fresh start.</summary>
        public static void Reset()
        {
            live.Clear(); toWake.Clear(); toDestroy.Clear(); coroutines.Clear(); invokes.Clear(); sceneBuilders.Clear();
            suspend = 0; makingPrefab = false; pendingScene = null; activeScene = ""; QuitRequested = false;
            Time.time = 0;
            Random.InitState(unchecked((int)DateTime.Now.Ticks));
            PlayerPrefs.UseFile(null);
            Resources.registered.Clear();
            Physics.touching.Clear();
            InputSystem.InputSystem.Reset();
            Cursor.lockState = CursorLockMode.None; Cursor.visible = true;
            SceneManagement.SceneManager.ClearLoaded();
        }

        public static void RegisterScene(string name, Action builder) => sceneBuilders[name] = builder;

        /// <summary>Builds an object tree kept out of every scene: it gets no messages until copied.</summary>
        public static GameObject Prefab(Func<GameObject> build)
        {
            makingPrefab = true;
            try { return build(); }
            finally { makingPrefab = false; }
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / Time.fixedDeltaTime);
            for (int i = 0; i < frames && !QuitRequested; i++) Frame();
        }

        /// <summary>
        /// Each call is one frame with exactly one FixedUpdate pass, and Time.time moves by
        /// fixedDeltaTime whatever the real time is. Unity runs FixedUpdate zero or more times a
        /// frame and advances Time.time by the real frame time. With a step of 0.02, Run(1) runs 50
        /// frames and moves time by about 1.
        /// </summary>
        public static void Frame()
        {
            RunStarts();
            SendToAll("FixedUpdate");
            Physics.UpdateTriggers();
            RunStarts();
            SendToAll("Update");
            foreach (var call in invokes.Where(i => i.due <= Time.time + 0.0001f).ToList())
            {
                invokes.Remove(call);
                if (call.owner != null) Send(call.owner, call.method);
            }
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.owner == null || !co.owner.gameObject.activeInHierarchy) { coroutines.Remove(co); continue; }
                // Apart from nested IEnumerators, only an unfinished AsyncOperation holds a
                // coroutine back here; any other yielded value resumes it on the next frame. Unity
                // keeps waits such as WaitForSeconds for their full time.
                if (co.waiting is AsyncOperation op && !op.isDone) continue;
                if (!Step(co)) coroutines.Remove(co);
            }
            SendToAll("LateUpdate");
            AfterFrame?.Invoke();
            FlushDestroy();
            if (pendingScene != null) LoadNow();
            InputSystem.InputSystem.EndFrame();
            Time.time += Time.fixedDeltaTime;
        }

        internal static List<GameObject> LiveObjects() => live.Where(g => !g.destroyed).ToList();

        static IEnumerable<MonoBehaviour> Behaviours() =>
            LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>().ToList());

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (!mb.awoken || mb.started || !mb.enabled || mb.destroyed) continue;
                mb.started = true;
                Send(mb, "Start");
            }
        }

        static void SendToAll(string message)
        {
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (mb.started && mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Send(mb, message);
            }
        }

        static MethodInfo FindMessage(Type type, string message, int argCount)
        {
            if (messages.TryGetValue((type, message), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == argCount);
            }
            return messages[(type, message)] = found;
        }

        /// <summary>Calls a message method found by name; an exception is logged and the frame goes on.</summary>
        internal static void Send(Component target, string message, params object[] args)
        {
            MethodInfo m = FindMessage(target.GetType(), message, args.Length);
            if (m == null) return;
            try { m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void Created(GameObject go)
        {
            if (makingPrefab) { go.isPrefab = true; return; }
            live.Add(go);
            go.sceneName = activeScene;
            if (suspend > 0) toWake.Add(go);
        }

        internal static void ComponentAdded(Component c)
        {
            if (c.gameObject.isPrefab || !(c is MonoBehaviour mb)) return;
            if (suspend > 0)
            {
                if (!toWake.Contains(c.gameObject)) toWake.Add(c.gameObject);
                return;
            }
            if (c.gameObject.activeInHierarchy) Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (mb.awoken) return;
            mb.awoken = true;
            Send(mb, "Awake");
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Send(mb, "OnEnable");
        }

        static void WakePending()
        {
            List<GameObject> pending = toWake.ToList();
            toWake.Clear();
            foreach (GameObject go in pending.Where(g => g.activeInHierarchy))
            {
                foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList()) Wake(mb);
            }
        }

        internal static void ActiveChanged(List<GameObject> tree, bool nowActive)
        {
            foreach (GameObject go in tree.Where(g => g.activeInHierarchy == nowActive))
            {
                foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
                {
                    if (!nowActive && mb.awoken && mb.enabled) Send(mb, "OnDisable");
                    else if (nowActive && suspend == 0)
                    {
                        if (!mb.awoken) Wake(mb);
                        else if (mb.enabled) Send(mb, "OnEnable");
                    }
                }
            }
        }

        internal static void MoveToScene(GameObject root, string scene)
        {
            foreach (Transform t in root.transform.Tree()) t.gameObject.sceneName = scene;
        }

        internal static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component from, Component to)>();
            suspend++;
            GameObject copy = CopyTree(source, map, pairs);
            copy.name = source.name + "(Clone)";
            foreach (var (from, to) in pairs) CopyFields(from, to, map);
            if (parent != null) copy.transform.SetParent(parent, false);
            suspend--;
            if (suspend == 0) WakePending();
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            if (!source.activeSelf) copy.SetActive(false);
            map[source] = copy;
            map[source.transform] = copy.transform;
            pairs.Add((source.transform, copy.transform));
            foreach (Component c in source.components.Skip(1))
            {
                Component c2 = copy.AddComponent(c.GetType());
                map[c] = c2;
                pairs.Add((c, c2));
            }
            foreach (Transform child in source.transform.children)
            {
                CopyTree(child.gameObject, map, pairs).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        /// <summary>Copies the fields Unity serialises, pointing references into the copied tree at the copies.</summary>
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly || !Serialisable(f.FieldType)) continue;
                    bool engineField = f.DeclaringType.Assembly == typeof(Engine).Assembly;
                    if (!engineField && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
        }

        /// <summary>
        /// A field of a plain class type, even one marked Serializable, is not copied here, so the
        /// copy keeps whatever its own construction gave it. Unity deep-copies fields of
        /// Serializable classes when it instantiates.
        /// </summary>
        static bool Serialisable(Type t) =>
            t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t)
            || (t.IsArray && Serialisable(t.GetElementType()))
            || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Serialisable(t.GetGenericArguments()[0]));

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case UnityEventBase e: return e.CloneFor(map);
                case Array a:
                    Array arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map), i);
                    return arr;
                case IList list when value.GetType().IsGenericType:
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) copy.Add(CopyValue(item, map));
                    return copy;
                default: return value;
            }
        }

        internal static void Destroy(Object obj)
        {
            if (obj != null) toDestroy.Add(obj);
        }

        static void FlushDestroy()
        {
            while (toDestroy.Count > 0)
            {
                List<Object> batch = toDestroy.ToList();
                toDestroy.Clear();
                foreach (Object obj in batch) DestroyNow(obj);
            }
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            GameObject go = obj as GameObject;
            bool wholeObject = go is not null;
            List<Component> comps = wholeObject ? go.transform.Tree().SelectMany(t => t.gameObject.components).ToList() : new List<Component> { (Component)obj };
            foreach (MonoBehaviour mb in comps.OfType<MonoBehaviour>().Where(m => m.awoken && m.enabled && m.gameObject.activeInHierarchy)) Send(mb, "OnDisable");
            foreach (MonoBehaviour mb in comps.OfType<MonoBehaviour>().Where(m => m.awoken)) Send(mb, "OnDestroy");
            foreach (Component c in comps)
            {
                c.destroyed = true;
                c.gameObject.destroyed |= wholeObject;
            }
            if (wholeObject)
            {
                foreach (Transform t in go.transform.Tree()) live.Remove(t.gameObject);
                go.transform.parent?.children.Remove(go.transform);
            }
            else ((Component)obj).gameObject.components.Remove((Component)obj);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            if (Step(co)) coroutines.Add(co);
            return co;
        }

        /// <summary>Runs a coroutine to its next wait; nested coroutines run to their end first. False when it is over.</summary>
        static bool Step(Coroutine co)
        {
            while (co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); return false; }
                if (!more) { co.stack.Pop(); continue; }
                if (top.Current is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waiting = top.Current;
                return true;
            }
            return false;
        }

        /// <summary>
        /// A name that matches no parameterless method is dropped without a message when it falls
        /// due, because Send returns quietly when it finds nothing. Unity logs an error that the
        /// method couldn't be called.
        /// </summary>
        internal static void Invoke(MonoBehaviour owner, string method, float time) => invokes.Add((owner, method, Time.time + time));

        internal static void LoadScene(string sceneName)
        {
            if (!sceneBuilders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            pendingScene = sceneName;
        }

        static void LoadNow()
        {
            string sceneName = pendingScene;
            pendingScene = null;
            foreach (GameObject go in LiveObjects().Where(g => g.transform.parent == null && g.sceneName != DontDestroyScene)) DestroyNow(go);
            activeScene = sceneName;
            suspend++;
            sceneBuilders[sceneName]();
            suspend--;
            WakePending();
            SceneManagement.SceneManager.Loaded(new SceneManagement.Scene(sceneName));
        }

        internal static void Quit()
        {
            foreach (MonoBehaviour mb in LiveObjects().SelectMany(g => g.components.OfType<MonoBehaviour>().ToList()).Where(m => m.awoken)) Send(mb, "OnApplicationQuit");
            PlayerPrefs.Save();
            QuitRequested = true;
        }
    }
}

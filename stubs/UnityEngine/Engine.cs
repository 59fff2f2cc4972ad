// Stand-in for the Unity engine: the frame loop on a simulated clock, lifecycle messages, coroutines, Instantiate/Destroy, pointer events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Engine
    {
        internal static event Action<float> TweenUpdate;
        internal static event Action RxUpdate;
        internal static event Action OnReset;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static void Step(float dt)
        {
            Time.Advance(dt);
            foreach (var mb in pendingStart.ToArray())
                if (!mb) pendingStart.Remove(mb);
                else if (mb.isActiveAndEnabled) { pendingStart.Remove(mb); mb.started = true; Send(mb, "Start"); }
            ForEachStarted("Update");
            foreach (var c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) c.done = true;
                else if (c.Ready()) Advance(c);
            }
            coroutines.RemoveAll(c => c.done);
            ForEachStarted("LateUpdate");
            TweenUpdate?.Invoke(dt);
            RxUpdate?.Invoke();
            Physics2D.UpdateTriggers();
            FlushDestroy();
            Input.EndFrame();
        }

        public static void Run(float seconds, float dt = 1f / 60f)
        {
            for (int i = 0, n = Math.Max(1, (int)Math.Round(seconds / dt)); i < n; i++) Step(dt);
        }

        public static void Reset()
        {
            foreach (var go in objects) { go.m_Destroyed = true; foreach (var c in go.components) c.m_Destroyed = true; }
            objects.Clear(); coroutines.Clear(); pendingStart.Clear(); pendingDestroy.Clear();
            Physics2D.Clear();
            Resources.Clear();
            Time.Reset();
            Input.EndFrame();
            Random.Seed(12345);
            Application.quitRequested = false;
            Application.platform = RuntimePlatform.Android;
            Cursor.visible = true;
            Application.lastOpenedURL = null;
            SceneManagement.SceneManager.activeScene = default;
            OnReset?.Invoke();
        }

        public static void SetField(object target, string fieldName, object value)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(fieldName, All);
                if (f != null) { f.SetValue(target, value); return; }
            }
            throw new MissingFieldException(target.GetType().Name, fieldName);
        }

        public static GameObject CreatePrefab(string name) => new GameObject(name, false, typeof(Transform)) { isAsset = true };

        public static void PointerEnter(GameObject go) => Pointer<IPointerEnterHandler>(go, (h, e) => h.OnPointerEnter(e));
        public static void PointerExit(GameObject go) => Pointer<IPointerExitHandler>(go, (h, e) => h.OnPointerExit(e));
        public static void PointerDown(GameObject go) => Pointer<IPointerDownHandler>(go, (h, e) => h.OnPointerDown(e));
        public static void PointerUp(GameObject go) => Pointer<IPointerUpHandler>(go, (h, e) => h.OnPointerUp(e));
        public static void PointerClick(GameObject go) => Pointer<IPointerClickHandler>(go, (h, e) => h.OnPointerClick(e));
        public static void Tap(GameObject go) { PointerEnter(go); PointerDown(go); PointerUp(go); PointerClick(go); }

        /// <summary>
        /// Events reach only handlers on this GameObject itself, while Unity's input module also
        /// delivers them up the parent chain.
        /// </summary>
        static void Pointer<T>(GameObject go, Action<T, PointerEventData> send)
        {
            if (!go.activeInHierarchy) return;
            foreach (var h in go.GetComponents<T>())
                if (!(h is Behaviour b) || b.isActiveAndEnabled) send(h, new PointerEventData());
        }

        // ---- lifecycle ----
        static void ForEachStarted(string message)
        {
            foreach (var go in objects.ToArray())
                foreach (var c in go.components.ToArray())
                    if (c is MonoBehaviour mb && mb.started && mb.enabled && !mb.m_Destroyed && go.activeInHierarchy) Send(mb, message);
        }

        internal static void Send(Component c, string message, params object[] args)
        {
            var key = (c.GetType(), message);
            if (!messages.TryGetValue(key, out var m))
            {
                for (var t = c.GetType(); m == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                    m = t.GetMethod(message, All, null, args.Select(a => a.GetType() is var at && at.IsSubclassOf(typeof(Collider2D)) ? typeof(Collider2D) : at).ToArray(), null);
                messages[key] = m;
            }
            if (m == null) return;
            try
            {
                if (m.Invoke(c, args) is IEnumerator routine && c is MonoBehaviour mb) StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e) { Debug.LogError($"{message} of {c}: {e.InnerException}"); }
        }

        internal static void Activate(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                if (c is MonoBehaviour mb) pendingStart.Add(mb);
                Send(c, "Awake");
            }
            if (c is Behaviour b && b.enabled && !b.enableSent && !c.m_Destroyed && c.gameObject.activeInHierarchy) { b.enableSent = true; Send(c, "OnEnable"); }
        }

        internal static void Deactivate(Component c)
        {
            if (c is Behaviour b && b.enableSent) { b.enableSent = false; Send(c, "OnDisable"); }
        }

        internal static void Propagate(GameObject go, bool active)
        {
            foreach (var c in go.components.ToArray()) if (active) Activate(c); else Deactivate(c);
            foreach (var ch in go.transform.m_Children.ToArray())
                if (ch.gameObject.m_ActiveSelf) Propagate(ch.gameObject, active);
        }

        // ---- destroy ----
        internal static void MarkDestroy(Object obj)
        {
            if (obj && !pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
        }

        static void FlushDestroy()
        {
            while (pendingDestroy.Count > 0)
            {
                var obj = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                if (!obj) continue;
                if (obj is GameObject go)
                {
                    var all = go.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToList();
                    var comps = all.SelectMany(g => g.components).ToList();
                    foreach (var c in comps) Deactivate(c);
                    foreach (var c in comps) if (c.awoken) Send(c, "OnDestroy");
                    go.transform.m_Parent?.m_Children.Remove(go.transform);
                    foreach (var g in all) { g.m_Destroyed = true; objects.Remove(g); foreach (var c in g.components) c.m_Destroyed = true; }
                }
                else if (obj is Component c && !(c is Transform))
                {
                    Deactivate(c);
                    if (c.awoken) Send(c, "OnDestroy");
                    c.gameObject.components.Remove(c);
                    c.m_Destroyed = true;
                }
                else obj.m_Destroyed = true;
            }
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            Advance(c);
            if (!c.done) coroutines.Add(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            while (true)
            {
                c.frame = Time.frameCount;
                c.wait = null;
                bool more;
                try { more = c.routine.MoveNext(); }
                catch (Exception e) { Debug.LogError($"Coroutine of {c.owner}: {e}"); more = false; }
                if (!more)
                {
                    c.done = true;
                    var p = c.parent;
                    if (p != null && !p.done && p.wait == c) Advance(p);
                    return;
                }
                var y = c.routine.Current;
                if (y is IEnumerator nested) y = StartCoroutine(c.owner, nested);
                if (y is WaitForSeconds w) c.resumeAt = Time.timeAsDouble + w.seconds;
                if (y is Coroutine child)
                {
                    if (child.done) continue;
                    child.parent = c;
                }
                c.wait = y;
                return;
            }
        }

        // ---- instantiate ----
        internal static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            // Only GameObjects and Components can be cloned here; Unity's Instantiate also clones
            // other objects such as ScriptableObjects.
            if (srcGo == null) throw new ArgumentException("Instantiate needs a GameObject or a Component");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            var root = CloneTree(srcGo, map, pairs);
            foreach (var (s, d) in pairs) CopyFields(s, d, map, 0);
            root.name = srcGo.name + "(Clone)";
            // Clones of a prefab asset are always active here, whereas Unity keeps the prefab
            // root's active state, so an inactive prefab gives an inactive clone.
            if (srcGo.isAsset) root.m_ActiveSelf = true;
            var rt = root.transform;
            if (parent != null) { rt.m_Parent = parent; parent.m_Children.Add(rt); }
            if (parent == null || worldPositionStays) rt.position = srcGo.transform.position;
            if (root.activeInHierarchy) Propagate(root, true);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name, src.m_ActiveSelf, src.transform.GetType()) { layer = src.layer };
            map[src] = go;
            foreach (var c in src.components)
            {
                var d = c is Transform ? go.transform : (Component)Activator.CreateInstance(c.GetType(), true);
                d.gameObject = go;
                if (!(c is Transform)) go.components.Add(d);
                map[c] = d;
                pairs.Add((c, d));
            }
            foreach (var ch in src.transform.m_Children)
            {
                var cg = CloneTree(ch.gameObject, map, pairs);
                cg.transform.m_Parent = go.transform;
                go.transform.m_Children.Add(cg.transform);
            }
            return go;
        }

        /// <summary>
        /// Private fields declared in the engine's assembly are copied too; Unity copies only
        /// public or [SerializeField] fields, leaving the rest as the clone's own initializers set
        /// them.
        /// </summary>
        static bool Serialized(FieldInfo f) =>
            !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && !typeof(Delegate).IsAssignableFrom(f.FieldType) &&
            (f.IsPublic || f.IsDefined(typeof(SerializeField)) || f.DeclaringType.Assembly == typeof(Engine).Assembly);

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            for (var t = src.GetType(); t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(All))
                    if (Serialized(f)) f.SetValue(dst, Remap(f.GetValue(src), map, depth));
        }

        static object Remap(object v, Dictionary<object, object> map, int depth)
        {
            // Null stays null; Unity's serializer fills a null array, list or serializable-class
            // field with a new empty one.
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (map.TryGetValue(v, out var m)) return m;
            if (v is Object) return v;
            var type = v.GetType();
            if (v is Array a)
            {
                var copy = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map, depth), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var x in (IList)v) list.Add(Remap(x, map, depth));
                return list;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly && depth < 8)
            {
                var copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                    ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
                // Registering the copy makes every reference to one instance within a clone share
                // a single copy, and past eight nested levels the original is shared; Unity copies
                // plain serializable classes inline, so shared references become separate copies.
                map[v] = copy;
                CopyFields(v, copy, map, depth + 1);
                return copy;
            }
            // Other reference types, such as dictionaries, are shared between original and clone,
            // whereas Unity does not serialize them and the clone keeps its own initializer value.
            return v;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal Coroutine parent;
        internal object wait;
        internal double resumeAt;
        internal int frame;
        internal bool done;

        internal bool Ready()
        {
            if (Time.frameCount <= frame) return false;
            if (wait is WaitForSeconds) return Time.timeAsDouble >= resumeAt - 1e-5;
            if (wait is Coroutine child) return child.done;
            if (wait is AsyncOperation op) return op.isDone;
            return true;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Every operation reports done and full progress at once, while in Unity a load can finish
        /// frames later.
        /// </summary>
        public bool isDone => true;
        public float progress => 1f;
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }
}

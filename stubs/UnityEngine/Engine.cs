// Stand-in for Unity's player loop, scene and object lifecycle (not the real engine); host API for the Player and tests
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static partial class Engine
    {
        public static Action StartScene;
        public static event Action OnFrame;
        public static RuntimePlatform Platform = OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.WindowsPlayer;
        public static NetworkReachability InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string Version = "1.0.0";
        public static bool QuitRequested;
        // "Script.field" -> how many blank objects fill that serialized list/array (scene stand-in).
        public static readonly Dictionary<string, int> FillCounts = new Dictionary<string, int>();
        // "Script.field" whose object the code shows / hides through its parent: the blank sits in a box of its own (scene stand-in).
        public static readonly HashSet<string> Boxed = new HashSet<string>();
        // "Script.field" -> the field whose object holds its blank(s) in the scene (a label inside its mask, items inside their container;
        // "a,b": one in each).
        public static readonly Dictionary<string, string> FillParents = new Dictionary<string, string>();
        // "Script.field" whose object the scene saves hidden (the code shows it when needed).
        public static readonly HashSet<string> FillHidden = new HashSet<string>();

        internal static readonly List<Transform> roots = new List<Transform>();
        public static IReadOnlyList<GameObject> Roots => roots.ConvertAll(t => t.go);
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
        static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double lastReal = -1;
        static bool loadScene;
        internal static int frame;
        internal static event Action<float> AudioTick;
        internal sealed class Invocation { public MonoBehaviour owner; public string name; public float at; }

        public static void Post(Action a) => posted.Enqueue(a);
        public static void SetKeyDown(KeyCode key) => Input.pending.Add(key);
        internal static float RealTime => (float)clock.Elapsed.TotalSeconds;

        public static void Frame()
        {
            double now = clock.Elapsed.TotalSeconds;
            float dt = lastReal < 0 ? 1f / 60 : (float)Math.Min(now - lastReal, 1.0 / 3);
            lastReal = now;
            frame++;
            Time.unscaledDeltaTime = dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            Input.BeginFrame();
            RunStarts(); // as in Unity, scripts enabled last frame start before HTTP answers (dispatched from an Update) arrive
            while (posted.TryDequeue(out var a)) Guard(a);
            RunStarts();
            foreach (var mb in behaviours.ToArray()) if (mb.started && !mb.destroyed && mb.isActiveAndEnabled) Send(mb, "Update");
            RunCoroutines(false);
            foreach (var inv in invokes.ToArray())
            {
                if (inv.at > Time.time) continue;
                invokes.Remove(inv);
                if (inv.owner.destroyed) continue;
                var m = FindMethod(inv.owner.GetType(), inv.name, 0);
                if (m is null) Debug.LogError($"Trying to Invoke method: {inv.owner.GetType().Name}.{inv.name} couldn't be called.");
                else Guard(() => m.Invoke(inv.owner, null));
            }
            Guard(() => AudioTick?.Invoke(dt));
            Guard(() => OnFrame?.Invoke());
            foreach (var mb in behaviours.ToArray()) if (mb.started && !mb.destroyed && mb.isActiveAndEnabled) Send(mb, "LateUpdate");
            RunCoroutines(true);
            // Objects passed to Destroy this frame are only removed here, after the end-of-frame
            // coroutines have run. Unity destroys them before rendering, so its WaitForEndOfFrame
            // code already finds them gone.
            foreach (var d in destroyQueue.ToArray())
                if (d.at <= Time.time) { destroyQueue.Remove(d); Guard(() => DestroyNow(d.obj)); }
            if (loadScene) { loadScene = false; Guard(LoadStartScene); }
            Input.EndFrame();
        }

        public static void Run(float seconds)
        {
            var sw = Stopwatch.StartNew();
            int n = 0;
            do { Frame(); Pace(sw, ++n); } while (sw.Elapsed.TotalSeconds < seconds);
        }

        public static bool RunUntil(Func<bool> done, float timeoutSeconds)
        {
            var sw = Stopwatch.StartNew();
            int n = 0;
            while (!done())
            {
                if (sw.Elapsed.TotalSeconds >= timeoutSeconds) return false;
                Frame();
                Pace(sw, ++n);
            }
            return true;
        }

        static void Pace(Stopwatch sw, int n)
        {
            var wait = n / 60.0 - sw.Elapsed.TotalSeconds;
            if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
        }

        public static void LoadStartScene()
        {
            foreach (var t in roots.ToArray()) DestroyNow(t.go);
            StartScene?.Invoke();
        }
        internal static void RequestLoadScene() => loadScene = true;

        public static void Reset()
        {
            foreach (var t in roots.ToArray()) Guard(() => DestroyNow(t.go));
            roots.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); startQueue.Clear(); destroyQueue.Clear();
            while (posted.TryDequeue(out _)) { }
            loadScene = false; QuitRequested = false;
            Time.timeScale = 1; Time.time = 0; Time.deltaTime = 0;
            Input.pending.Clear(); Input.EndFrame();
            AudioSource.playing.Clear();
            OnReset?.Invoke();
        }
        // plugins clear their own pending work (tweens, delayed calls, waits) here
        public static event Action OnReset;

        internal static void ApplicationQuit()
        {
            QuitRequested = true;
            foreach (var mb in behaviours.ToArray()) if (!mb.destroyed && mb.isActiveAndEnabled) Send(mb, "OnApplicationQuit");
        }

        // ---- messages ----
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name, int argc)
        {
            if (methods.TryGetValue((type, name, argc), out var found)) return found;
            for (var t = type; t is not null && t != typeof(MonoBehaviour) && found is null; t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == argc && !m.ContainsGenericParameters) { found = m; break; }
            return methods[(type, name, argc)] = found;
        }

        internal static object Send(MonoBehaviour mb, string name, params object[] args)
        {
            var m = FindMethod(mb.GetType(), name, args.Length);
            if (m is null) return null;
            try { return m.Invoke(mb, args.Length == 0 ? null : args); }
            catch (Exception e) { LogException(e); return null; }
        }

        internal static void Guard(Action a)
        {
            try { a(); } catch (Exception e) { LogException(e); }
        }

        public static void LogException(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException is not null) e = e.InnerException;
            Console.WriteLine(e);
        }

        static void Activate(MonoBehaviour mb)
        {
            if (!mb.awoken) { mb.awoken = true; Send(mb, "Awake"); }
            if (mb._enabled && !mb.enabledSent && !mb.destroyed && mb.go.live)
            {
                mb.enabledSent = true;
                Send(mb, "OnEnable");
                if (!mb.startQueued) { mb.startQueued = true; startQueue.Add(mb); }
            }
        }

        static void Deactivate(MonoBehaviour mb)
        {
            if (!mb.enabledSent) return;
            mb.enabledSent = false;
            Send(mb, "OnDisable");
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.go is null || !mb.go.live || mb.destroyed) return;
            if (mb._enabled) Activate(mb); else Deactivate(mb);
        }

        // Brings a GameObject's scripts (and its children's) in line with its activeInHierarchy.
        internal static void Refresh(GameObject g)
        {
            if (g.destroyed) return;
            bool now = g.activeInHierarchy;
            if (now == g.live) return;
            g.live = now;
            foreach (var c in g.comps.ToArray())
            {
                if (g.live != now) return;
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    if (now) Activate(mb);
                    else { StopCoroutines(mb, _ => true); Deactivate(mb); }
                }
            }
            foreach (var k in g.transform.kids.ToArray()) if (g.live == now) Refresh(k.go);
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (var mb in startQueue.ToArray())
                {
                    if (mb.destroyed) { startQueue.Remove(mb); continue; }
                    if (mb.started || !mb.isActiveAndEnabled) continue;
                    startQueue.Remove(mb);
                    mb.started = true;
                    any = true;
                    if (Send(mb, "Start") is IEnumerator e) StartCoroutine(mb, e, "Start");
                }
                if (!any) break;
            }
        }

        // ---- components ----
        internal static Component AddComponent(GameObject g, Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type) && type.IsInstanceOfType(g.transform)) return g.transform;
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (r.m_Type0 is not null && !g.comps.Exists(r.m_Type0.IsInstanceOfType)) AddComponent(g, r.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = g;
            g.comps.Add(c);
            if (c is MonoBehaviour mb)
            {
                behaviours.Add(mb);
                Fill(mb);
                if (g.live) Activate(mb);
            }
            return c;
        }

        // ---- scene fill-in ----
        // A null serialized GameObject/Component field gets a blank child GameObject named after the field (with that component).
        // Termination: objects made by fill-in carry fillDepth = parent's + 1, and scripts on objects at depth MaxFillDepth fill
        // nothing; also a field whose (script) type is already on the chain of fill-made parents is left null.
        // Null serialized lists/arrays become empty (FillCounts entries: that many blanks), null strings "", null [Serializable] objects new, as a scene holds.
        const int MaxFillDepth = 6;

        static void Fill(MonoBehaviour mb)
        {
            var g = mb.go;
            if (g.fillDepth >= MaxFillDepth) return;
            foreach (var f in SerializedFields(mb.GetType()))
            {
                var ft = f.FieldType;
                var v = f.GetValue(mb);
                // key "Script.field", or "object.field" (the object a parent's field of that name holds) where one script type serves two slots
                bool listed = FillCounts.TryGetValue(g.name + "." + f.Name, out int n) || FillCounts.TryGetValue(mb.GetType().Name + "." + f.Name, out n);
                if (IsRef(ft))
                {
                    if (v is Object o && o != null) continue;
                    // a field of a type the script requires on its own object is linked to it, as the scene does
                    if (mb.GetType().GetCustomAttributes(typeof(RequireComponent), true).Any(r => ((RequireComponent)r).m_Type0 == ft))
                    { f.SetValue(mb, g.comps.Find(ft.IsInstanceOfType)); continue; }
                    if (!IsEngineType(ft) && OnChain(g, ft)) continue;
                    // "Script.field" = 0 in the scene table: a link the code sets at run time, left empty in the scene
                    if (listed && n == 0) continue;
                    var at = Boxed.Contains(mb.GetType().Name + "." + f.Name) ? (GameObject)Blank(g, f.Name + "Box", typeof(GameObject)) : g;
                    var b = Blank(at, f.Name, ft);
                    f.SetValue(mb, b);
                    // "Script.field" = n > 0: a container that holds n objects (blank children, as a prefab's)
                    if (n > 0) TransformOf(b).GetChild(n - 1);
                    if (FillHidden.Contains(mb.GetType().Name + "." + f.Name)) TransformOf(b).gameObject.SetActive(false);
                }
                else if (ElementType(ft) is Type et)
                {
                    if (!IsRef(et) && !typeof(Object).IsAssignableFrom(et)) n = 0;
                    if (v is IList l && (l.Count > 0 || n == 0)) continue;
                    IList r = ft.IsArray ? Array.CreateInstance(et, n) : (IList)Activator.CreateInstance(ft);
                    for (int i = 0; i < n; i++)
                    {
                        var b = Blank(g, f.Name + "_" + i, et);
                        if (ft.IsArray) r[i] = b; else r.Add(b);
                    }
                    f.SetValue(mb, r);
                }
                else if (v is null && ft == typeof(string)) f.SetValue(mb, "");
                else if (v is null && IsSerializable(ft) && !ft.IsValueType) f.SetValue(mb, JsonUtility.NewFilled(ft, 0, true));
            }
            foreach (var kv in FillParents)
            {
                var key = kv.Key.Split('.');
                if (key[0] != mb.GetType().Name) continue;
                var fs = SerializedFields(mb.GetType());
                var to = kv.Value.Split(',').Select(p => TransformOf(fs.Find(x => x.Name == p)?.GetValue(mb))).ToList();
                var v = fs.Find(x => x.Name == key[1])?.GetValue(mb);
                int i = 0;
                foreach (var o in v is IList l ? l.Cast<object>() : new[] { v })   // "a,b": the first in a, the second in b...
                    if (TransformOf(o) is Transform t && to[i++ % to.Count] is Transform p && t._parent == g.transform) t.SetParent(p);
            }
        }

        static Transform TransformOf(object o) => o is GameObject go ? go.transform : (o as Component)?.transform;

        static bool IsRef(Type t) => t == typeof(GameObject) || (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract);
        internal static bool IsEngineType(Type t) => t.Assembly == typeof(Engine).Assembly;

        static bool OnChain(GameObject g, Type ft)
        {
            for (var t = g.transform; t is not null; t = t._parent)
            {
                foreach (var c in t.go.comps) if (c.GetType() == ft) return true;
                if (t.go.fillDepth == 0) break;
            }
            return false;
        }

        static object Blank(GameObject parent, string name, Type t)
        {
            if (!IsRef(t)) return Resources.Load(name, t); // an asset in a list (sprites...): a blank placeholder
            var child = new GameObject(name, parent.transform, parent.asset) { blank = true, fillDepth = parent.fillDepth + 1 };
            if (t == typeof(GameObject)) return child;
            return AddComponent(child, t);
        }

        // A blank stand-in object that is not in the scene (a prefab or asset from Resources, Camera.main...).
        internal static GameObject BlankAsset(string name) => new GameObject(name, null, true) { blank = true };

        internal static Type ElementType(Type t) =>
            t.IsArray && t.GetArrayRank() == 1 ? t.GetElementType()
            : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        // Unity's serializable types: primitives, enums, strings, UnityEngine.Object refs, [Serializable] structs/classes
        // (not BCL ones such as Dictionary), one-level arrays and Lists of those.
        internal static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (ElementType(t) is Type et) return ElementType(et) is null && IsSerializable(et);
            if (t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t) || t.Assembly == typeof(object).Assembly) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        // Serialized fields of a script (public or [SerializeField], not static/const/readonly/[NonSerialized]), base classes included.
        internal static List<FieldInfo> SerializedFields(Type type, bool all = false)
        {
            var r = new List<FieldInfo>();
            for (var t = type; t is not null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsDefined(typeof(NonSerializedAttribute), false) && (all || ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly)))
                        r.Add(f);
            return r;
        }

        // ---- Instantiate ----
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is not GameObject && original is not Component)
            {
                // This is only a shallow copy, so reference-type fields such as lists or
                // serializable objects stay shared with the original. Unity's Instantiate copies
                // serialized data into new instances.
                var copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var src = original as GameObject ?? ((Component)original).go;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var root = CloneTree(src, null, map);
            root.name = src.name + "(Clone)";
            root.fillDepth = 0; // made by code: a prefab instance is whole, wherever its blank prefab sat in the fill-in
            foreach (var kv in map)
                if (kv.Key is Component c && c is not Transform)
                    foreach (var f in SerializedFields(c.GetType(), IsEngineType(c.GetType())))
                        if (CopyValue(f.GetValue(c), f.FieldType, map, 0, out var v)) f.SetValue(kv.Value, v);
            foreach (var o in map.Values) if (o is GameObject g) g.asset = false;
            var world = src.transform.position;
            if (parent is not null) root.transform.Attach(parent); else roots.Add(root.transform);
            if (parent is not null && worldPositionStays) root.transform.position = world;
            Refresh(root);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            var g = new GameObject(src.name, parent, true) { selfActive = src.selfActive, tag = src.tag, layer = src.layer, blank = src.blank, fillDepth = src.fillDepth };
            map[src] = g;
            map[src.transform] = g.transform;
            Transform s = src.transform, d = g.transform;
            d.localPosition = s.localPosition; d.localScale = s.localScale; d.localEulerAngles = s.localEulerAngles;
            if (s is RectTransform rs && d is RectTransform rd)
            { rd.anchorMin = rs.anchorMin; rd.anchorMax = rs.anchorMax; rd.pivot = rs.pivot; rd.sizeDelta = rs.sizeDelta; }
            foreach (var c in src.comps)
            {
                if (c is Transform) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.go = g;
                g.comps.Add(n);
                map[c] = n;
                if (c is Behaviour b) ((Behaviour)n)._enabled = b._enabled;
                if (n is MonoBehaviour mb) behaviours.Add(mb);
            }
            foreach (var k in src.transform.kids) CloneTree(k.go, g.transform, map);
            return g;
        }

        // Copies a serialized value: references into the cloned hierarchy are remapped, lists/arrays/[Serializable] objects copied.
        static bool CopyValue(object v, Type ft, Dictionary<object, object> map, int depth, out object r)
        {
            r = v;
            if (v is null) return IsSerializable(ft) || typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(ft);
            if (v is Object o) { if (map.TryGetValue(o, out var m)) r = m; return true; }
            // Each UnityEvent becomes a new empty instance, so listeners set on the original are
            // dropped. Unity's Instantiate keeps the persistent listeners of serialized events.
            if (v is UnityEngine.Events.UnityEventBase) { r = Activator.CreateInstance(v.GetType()); return true; }
            var t = v.GetType();
            if (!IsSerializable(t) || depth > 10) return false;
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType) return true;
            if (ElementType(t) is Type et)
            {
                var src = (IList)v;
                IList l = t.IsArray ? Array.CreateInstance(et, src.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < src.Count; i++)
                {
                    CopyValue(src[i], et, map, depth + 1, out var e);
                    if (t.IsArray) l[i] = e; else l.Add(e);
                }
                r = l;
                return true;
            }
            var n = Activator.CreateInstance(t, true);
            foreach (var f in SerializedFields(t, IsEngineType(t)))
                if (CopyValue(f.GetValue(v), f.FieldType, map, depth + 1, out var fv)) f.SetValue(n, fv);
            r = n;
            return true;
        }

        // ---- Destroy ----
        internal static void Destroy(Object o, float t)
        {
            if (o is null || o.destroyed) return;
            destroyQueue.Add((o, Time.time + t));
        }

        internal static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed) return;
            if (o is GameObject g) { g.transform.Siblings?.Remove(g.transform); DestroyTree(g); }
            else if (o is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (o is Component c) DestroyComponent(c);
            else o.destroyed = true;
        }

        static void DestroyTree(GameObject g)
        {
            g.live = false;
            foreach (var c in g.comps.ToArray()) DestroyComponent(c);
            foreach (var k in g.transform.kids.ToArray()) DestroyTree(k.go);
            g.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb, _ => true);
                Deactivate(mb);
                if (mb.awoken) Send(mb, "OnDestroy");
                invokes.RemoveAll(i => i.owner == mb);
                behaviours.Remove(mb);
            }
            c.destroyed = true;
            if (c is not Transform) c.go.comps.Remove(c);
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator e, string name)
        {
            if (e is null) return null;
            if (mb.go is null || !mb.go.live)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{mb.name}' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = mb, methodName = name };
            c.stack.Push(e);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour mb, Predicate<Coroutine> which)
        {
            foreach (var c in coroutines) if (c.owner == mb && which(c)) c.done = true;
        }

        static void Step(Coroutine c)
        {
            c.wait = null;
            c.steppedFrame = frame;
            while (!c.done)
            {
                if (c.owner.destroyed || !c.owner.go.live) { c.done = true; break; }
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { LogException(ex); c.done = true; break; }
                if (c.done) break;
                if (!more) { c.stack.Pop(); if (c.stack.Count == 0) c.done = true; continue; }
                var cur = top.Current;
                if (cur is IEnumerator sub) { c.stack.Push(sub); continue; }
                if (cur is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
                c.wait = cur;
                break;
            }
            if (c.done) coroutines.Remove(c);
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            if (c.wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || c.steppedFrame == frame) return false;
            return c.wait switch
            {
                Coroutine other => other.done,
                WaitForSeconds _ => Time.time >= c.resumeAt,
                AsyncOperation op => op.isDone,
                _ => true,
            };
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (!c.done && (c.owner.destroyed || !c.owner.go.live)) c.done = true;
                if (c.done) { coroutines.Remove(c); continue; }
                if (Ready(c, endOfFrame)) Step(c);
            }
        }

        internal static void AddInvoke(MonoBehaviour mb, string name, float delay) =>
            invokes.Add(new Invocation { owner = mb, name = name, at = Time.time + delay });
    }

    public static partial class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float realtimeSinceStartup => Engine.RealTime;
        public static float timeScale { get; set; } = 1f;
    }
}

// Stand-in for Unity's engine (UnityEngine): the player loop and object bookkeeping that the Unity
// player does natively (EngineHost is this stand-in's own host API, used by player/ and tests/):
// lifecycle messages, coroutines, Invoke, SendMessage, Destroy, Instantiate, scene loads and the
// placeholders that stand in for scene and prefab data.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Simulates the player loop in managed code: Frame runs pending Start calls, trigger messages,
    /// Update, due Invoke calls, coroutines, LateUpdate, end-of-frame coroutines, delayed destroys
    /// and queued scene loads, then prunes destroyed entries and advances the clocks. Lifecycle
    /// messages are looked up by reflection, cached per type and name, and called through
    /// CallNamed, which turns a returned IEnumerator into a coroutine. Added, Clone, StartRoutine
    /// and AddInvoke fill the shared lists of objects, behaviours, coroutines and invocations, and
    /// Reset empties them. Each Frame moves time by the fixed FrameStep, scaled by Time.scale for
    /// game time, unlike Unity, where each frame's step follows real elapsed time.
    /// </summary>
    public static class EngineHost
    {
        public static float FrameStep = 1f / 30f;
        public static string ResourcesRoot = "Resources";
        public static Action<string> SceneLoader;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<AsyncOperation> sceneOps = new List<AsyncOperation>();
        static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal class Invocation { public MonoBehaviour owner; public string method; public float at, rate; }

        public static IEnumerable<GameObject> Roots
        {
            get { return objects.Where(g => !g.destroyed && g.transform.parentTr == null).ToArray(); }
        }

        public static GameObject FindByPath(string path)
        {
            var parts = path.Trim('/').Split('/');
            var found = Roots.Where(r => r.name == parts[0]);
            for (int i = 1; i < parts.Length; i++)
            {
                string part = parts[i];
                found = found.SelectMany(g => g.transform.children.Where(c => c.name == part).Select(c => c.go));
            }
            // Of several objects at the path, a shown one first (one on screen), and of those the one
            // on top: the last opened, itself or an object above it.
            return found.OrderBy(g => g.activeInHierarchy ? 0 : 1).ThenByDescending(OpenedAt).FirstOrDefault();
        }

        static int OpenedAt(GameObject g)
        {
            return Math.Max(g.openedAt, g.transform.parentTr == null ? 0 : OpenedAt(g.transform.parentTr.go));
        }

        internal static string PathOf(GameObject g)
        {
            return g.transform.parentTr == null ? g.name : PathOf(g.transform.parentTr.go) + "/" + g.name;
        }

        public static GameObject MakePlaceholder(string name)
        {
            return new GameObject(name) { placeholder = true };
        }

        internal static GameObject MakeChildPlaceholder(GameObject parent, string name, bool asset = false)
        {
            var g = new GameObject(name, asset || parent.asset) { placeholder = true, layer = parent.layer };
            if (!g.asset || parent.asset) g.transform.SetParent(parent.transform, false);
            return g;
        }

        // ---- frame loop ----

        public static void Frame()
        {
            var list = behaviours.ToArray();
            foreach (var mb in list)
                if (!mb.destroyed && mb.awoken && !mb.started && mb.isActiveAndEnabled) { mb.started = true; Message(mb, "Start"); }
            Physics.SendTriggers();
            foreach (var mb in list)
                if (!mb.destroyed && mb.started && mb.isActiveAndEnabled) Message(mb, "Update");
            RunInvokes();
            RunRoutines(false);
            foreach (var mb in list)
                if (!mb.destroyed && mb.started && mb.isActiveAndEnabled) Message(mb, "LateUpdate");
            RunRoutines(true);
            for (int pass = 0; pass < 4 && doomed.Any(d => d.Value <= Time.t + 1e-4f); pass++)
                foreach (var d in doomed.ToArray())
                    if (d.Value <= Time.t + 1e-4f) { doomed.Remove(d); DestroyNow(d.Key); }
            RunSceneLoads();
            objects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            routines.RemoveAll(c => c.done);
            Input.EndFrame();
            Time.frames++;
            Time.t += FrameStep * Time.scale;
            Time.ut += FrameStep;
        }

        public static void Run(float seconds)
        {
            float end = Time.ut + seconds - 1e-4f;
            while (Time.ut < end) Frame();
        }

        public static void Reset()
        {
            foreach (var r in Roots) DestroyNow(r);
            objects.Clear(); behaviours.Clear(); routines.Clear(); invokes.Clear(); sceneOps.Clear(); doomed.Clear();
            Resources.cache.Clear();
            Time.t = Time.ut = 0f; Time.frames = 0; Time.scale = 1f;
        }

        public static void ApplicationPause(bool paused) { SendToAll("OnApplicationPause", paused); }
        public static void ApplicationQuit() { SendToAll("OnApplicationQuit", null); }
        static void SendToAll(string method, object arg)
        {
            foreach (var mb in behaviours.ToArray())
                if (!mb.destroyed && mb.isActiveAndEnabled) CallNamed(mb, method, arg, false);
        }

        // ---- lifecycle ----

        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo[]> methodCache = new Dictionary<KeyValuePair<Type, string>, MethodInfo[]>();

        static MethodInfo[] Methods(Type type, string name)
        {
            var key = new KeyValuePair<Type, string>(type, name);
            MethodInfo[] found;
            if (!methodCache.TryGetValue(key, out found))
            {
                var l = new List<MethodInfo>();
                for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    l.AddRange(t.GetMethods(All).Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition
                        && !l.Any(o => o.GetBaseDefinition() == m.GetBaseDefinition())));
                methodCache[key] = found = l.ToArray();
            }
            return found;
        }

        static object Call(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        // Calls a method by name with 0 or 1 argument; a method returning IEnumerator runs as a
        // coroutine unless the caller wants the enumerator. Returns the result or null; found tells whether one existed.
        internal static object CallNamed(MonoBehaviour mb, string name, object arg, bool wantEnumerator)
        {
            bool found;
            return CallNamed(mb, name, arg, wantEnumerator, out found);
        }

        static object CallNamed(MonoBehaviour mb, string name, object arg, bool wantEnumerator, out bool found)
        {
            var ms = Methods(mb.GetType(), name);
            var m = ms.FirstOrDefault(x => x.GetParameters().Length == (arg == null ? 0 : 1)) ?? ms.FirstOrDefault();
            found = m != null;
            if (m == null) return null;
            var ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                var pt = ps[0].ParameterType;
                object v = arg;
                if (v == null) v = pt.IsValueType ? Activator.CreateInstance(pt) : null;
                else if (!pt.IsInstanceOfType(v) && v is IConvertible && typeof(IConvertible).IsAssignableFrom(pt))
                {
                    try { v = Convert.ChangeType(v, pt); }
                    catch (Exception ex) { Debug.LogException(ex); return null; }
                }
                args = new[] { v };
            }
            var r = Call(mb, m, args);
            if (!wantEnumerator && r is IEnumerator e) { StartRoutine(mb, e, name); return null; }
            return r;
        }

        static void Message(MonoBehaviour mb, string name) { CallNamed(mb, name, null, false); }

        internal static bool Send(GameObject g, string name, object value)
        {
            bool any = false;
            if (!g.activeInHierarchy) return false;
            foreach (var mb in g.comps.OfType<MonoBehaviour>().ToArray())
            {
                if (mb.destroyed) continue;
                bool found;
                CallNamed(mb, name, value, false, out found);
                any |= found;
            }
            return any;
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Message(mb, "Awake");
            }
            if (mb.on && !mb.destroyed && mb.go.activeInHierarchy) Message(mb, "OnEnable");
        }

        internal static void Added(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb == null || c.go.asset) return;
            behaviours.Add(mb);
            if (c.go.activeInHierarchy) Wake(mb);
        }

        static IEnumerable<GameObject> Subtree(GameObject g)
        {
            yield return g;
            foreach (var t in g.transform.children.ToArray())
                if (t.go.selfActive)
                    foreach (var x in Subtree(t.go)) yield return x;
        }

        internal static void ActivationChanged(GameObject g, bool active)
        {
            if (g.asset) return;
            foreach (var node in Subtree(g).ToList())
                foreach (var mb in node.comps.OfType<MonoBehaviour>().ToArray())
                {
                    if (mb.destroyed || node.activeInHierarchy != active) continue;
                    if (active) Wake(mb);
                    else
                    {
                        if (mb.on && mb.awoken) Message(mb, "OnDisable");
                        StopRoutines(mb, c => true);
                    }
                }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            var mb = b as MonoBehaviour;
            if (mb == null || mb.destroyed || mb.go.asset || !mb.go.activeInHierarchy) return;
            if (mb.on) Wake(mb);
            else if (mb.awoken) Message(mb, "OnDisable");
        }

        internal static void Destroy(Object o, float t)
        {
            if (o == null) return;
            doomed.Add(new KeyValuePair<Object, float>(o, Time.t + t));
        }

        internal static void DestroyNow(Object o)
        {
            if ((object)o == null || o.destroyed) return;
            var g = o as GameObject;
            if (g != null)
            {
                bool active = !g.asset && g.activeInHierarchy;
                foreach (var c in g.comps.ToArray()) Unhook(c, active);
                foreach (var child in g.transform.children.ToArray()) DestroyNow(child.go);
                if (g.transform.parentTr != null) g.transform.parentTr.children.Remove(g.transform);
                foreach (var c in g.comps) c.destroyed = true;
                g.destroyed = true;
                return;
            }
            var comp = o as Component;
            if (comp is Transform) { Debug.LogError("Can't destroy Transform component of '" + comp.name + "'."); return; }
            if (comp != null)
            {
                Unhook(comp, !comp.go.asset && comp.go.activeInHierarchy);
                comp.go.comps.Remove(comp);
            }
            o.destroyed = true;
        }

        static void Unhook(Component c, bool active)
        {
            var mb = c as MonoBehaviour;
            if (mb == null || mb.destroyed) return;
            if (mb.awoken)
            {
                if (active && mb.on) Message(mb, "OnDisable");
                Message(mb, "OnDestroy");
            }
            StopRoutines(mb, r => true);
            invokes.RemoveAll(i => i.owner == (object)mb);
        }

        internal static void KeepOnLoad(Object o)
        {
            var g = o as GameObject ?? (o as Component)?.go;
            if (g != null) g.transform.root.go.keep = true;
        }

        internal static Object[] FindAll(Type type, bool inactiveToo)
        {
            var gs = objects.Where(g => !g.destroyed && (inactiveToo || g.activeInHierarchy));
            if (type == typeof(GameObject)) return gs.ToArray();
            return gs.SelectMany(g => g.comps).Where(type.IsInstanceOfType).ToArray();
        }

        // ---- coroutines and Invoke ----

        internal static Coroutine StartRoutine(MonoBehaviour mb, IEnumerator routine, string method)
        {
            if (routine == null) return null;
            if (!mb.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = mb, method = method, root = routine };
            c.stack.Push(routine);
            routines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                var e = c.stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); c.done = true; return; }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) c.done = true;
                    continue;
                }
                var y = e.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.wait = y;
                c.waitFrame = Time.frames;
                if (y is WaitForSeconds w) c.resumeAt = Time.t + w.seconds;
                return;
            }
        }

        static bool Ready(Coroutine c)
        {
            var w = c.wait;
            if (w is WaitForEndOfFrame) return true;
            if (w is Coroutine other) return other.done;
            if (Time.frames == c.waitFrame) return false;
            if (w is AsyncOperation op) return op.isDone;
            if (w is WWW www) return www.isDone;
            return !(w is WaitForSeconds) || Time.t + 1e-4f >= c.resumeAt;
        }

        static void RunRoutines(bool endOfFrame)
        {
            foreach (var c in routines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed) { c.done = true; continue; }
                if ((c.wait is WaitForEndOfFrame) == endOfFrame && Ready(c)) Step(c);
            }
        }

        internal static void StopRoutines(MonoBehaviour mb, Func<Coroutine, bool> which)
        {
            foreach (var c in routines)
                if (c.owner == (object)mb && which(c)) c.done = true;
        }

        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float rate)
        {
            invokes.Add(new Invocation { owner = mb, method = method, at = Time.t + time, rate = rate });
        }

        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (!invokes.Contains(i) || Time.t + 1e-4f < i.at) continue;
                if (i.rate > 0f) i.at += i.rate; else invokes.Remove(i);
                bool found;
                CallNamed(i.owner, i.method, null, false, out found);
                if (!found) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
            }
        }

        // ---- scenes ----

        internal static AsyncOperation LoadScene(string name)
        {
            var op = new AsyncOperation { sceneName = name };
            sceneOps.Add(op);
            return op;
        }

        static void RunSceneLoads()
        {
            foreach (var op in sceneOps.ToArray())
            {
                // A queued load reaches progress 0.9 on the first Frame after it is queued. If
                // activation is allowed, it finishes on the next Frame: roots not marked to keep
                // are destroyed and SceneLoader builds the new scene. Unity instead advances
                // progress as the scene data actually loads.
                if (op.progress < 0.9f) { op.progress = 0.9f; continue; }
                if (!op.allowSceneActivation) continue;
                sceneOps.Remove(op);
                foreach (var r in Roots) if (!r.keep) DestroyNow(r);
                try { SceneLoader?.Invoke(op.sceneName); }
                catch (Exception e) { Debug.LogException(e); }
                op.progress = 1f;
                op.isDone = true;
            }
        }

        // ---- placeholders ----

        static int fillDepth;

        static bool Inspected(FieldInfo f)
        {
            return !f.IsInitOnly && !f.IsNotSerialized
                && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
        }

        // Fills the null inspector fields of Unity-object types of a component added to a placeholder.
        internal static void Fill(Component c)
        {
            if (fillDepth >= 6) return;
            fillDepth++;
            try
            {
                // Unity leaves a serialized reference field null when the scene data holds no
                // object for it. Here each such null field of a non-engine type gets an object
                // instead: an existing singleton, a child placeholder GameObject or one of its
                // components, or a new asset instance.
                for (var t = c.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                    foreach (var f in t.GetFields(All))
                    {
                        if (!Inspected(f)) continue;
                        var ft = f.FieldType;
                        var cur = f.GetValue(c);
                        if (ft.IsArray && Fillable(ft.GetElementType()))
                        {
                            var arr = cur as Array;
                            if (arr == null || arr.Length == 0) arr = Array.CreateInstance(ft.GetElementType(), 5);
                            for (int i = 0; i < arr.Length; i++)
                                if (arr.GetValue(i) as Object == null) arr.SetValue(Make(c.go, ft.GetElementType(), f.Name + i, f.Name), i);
                            f.SetValue(c, arr);
                        }
                        else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && Fillable(ft.GetGenericArguments()[0]))
                        {
                            if (cur != null) continue;
                            var list = (IList)Activator.CreateInstance(ft);
                            for (int i = 0; i < 5; i++) list.Add(Make(c.go, ft.GetGenericArguments()[0], f.Name + i, f.Name));
                            f.SetValue(c, list);
                        }
                        else if (Fillable(ft) && cur as Object == null)
                            f.SetValue(c, Make(c.go, ft, f.Name, f.Name));
                        else if (cur == null)
                        {
                            // Scene data never holds null strings, curves, arrays or lists; value arrays hold a few entries.
                            if (ft == typeof(string)) f.SetValue(c, "");
                            else if (ft == typeof(AnimationCurve)) f.SetValue(c, new AnimationCurve());
                            else if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), ft.GetElementType().IsValueType ? 5 : 0));
                            else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
                        }
                    }
            }
            finally { fillDepth--; }
        }

        static bool Fillable(Type t)
        {
            return typeof(Object).IsAssignableFrom(t) && t != typeof(Object) && t != typeof(Component)
                && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && !t.IsAbstract;
        }

        static Object Make(GameObject owner, Type t, string name, string fieldName)
        {
            // A field named as a prefab holds an asset, outside the scene, like Resources' placeholders.
            bool asset = fieldName.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
            if (t == typeof(GameObject)) return MakeChildPlaceholder(owner, name, asset);
            if (typeof(Component).IsAssignableFrom(t))
            {
                const BindingFlags S = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;
                var f = t.GetField("Instance", S);
                var p = t.GetProperty("Instance", S);
                if (f != null || p != null)
                {
                    // A singleton: the one already in the scene, if any.
                    var o = (f != null ? f.GetValue(null) : p.GetValue(null, null)) as Object;
                    if (o == null || !t.IsInstanceOfType(o)) o = FindAll(t, true).FirstOrDefault();
                    if (o != null) return o;
                }
                var g = MakeChildPlaceholder(owner, name, asset);
                return t == typeof(Transform) ? g.transform : g.GetComponent(t);
            }
            if (t == typeof(Texture)) t = typeof(Texture2D);
            if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
            var a = (Object)Activator.CreateInstance(t, true);
            a.name = name;
            return a;
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Vector3? pos, Quaternion? rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = original as GameObject ?? (original as Component)?.go;
            if (src == null)
            {
                var o = original.ShallowCopy();
                o.name = original.name + "(Clone)";
                return o;
            }
            var map = new Dictionary<Object, Object>();
            var root = CopyTree(src, map);
            root.name = src.name + "(Clone)";
            foreach (var pair in map.ToArray())
                if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
            if (pos.HasValue) { root.transform.position = pos.Value; root.transform.rotation = rot.Value; }
            foreach (var g in map.Keys.OfType<GameObject>().Select(k => (GameObject)map[k]).ToList())
                foreach (var mb in g.comps.OfType<MonoBehaviour>().ToArray())
                {
                    behaviours.Add(mb);
                    if (g.activeInHierarchy && !mb.destroyed) Wake(mb);
                }
            return map[original];
        }

        static GameObject CopyTree(GameObject s, Dictionary<Object, Object> map)
        {
            var g = new GameObject(s.name, false) { placeholder = s.placeholder, tag = s.tag, layer = s.layer };
            g.selfActive = s.selfActive;
            map[s] = g;
            map[s.transform] = g.transform;
            g.transform.localPosition = s.transform.localPosition;
            g.transform.localRotation = s.transform.localRotation;
            g.transform.localScale = s.transform.localScale;
            foreach (var c in s.comps)
            {
                if (c is Transform) continue;
                var c2 = (Component)Activator.CreateInstance(c.GetType(), true);
                c2.go = g;
                g.comps.Add(c2);
                map[c] = c2;
            }
            foreach (var child in s.transform.children)
            {
                var cg = CopyTree(child.go, map);
                cg.transform.parentTr = g.transform;
                g.transform.children.Add(cg.transform);
            }
            return g;
        }

        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).on = b.on;
            for (var t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(All))
                    if (engine ? !f.IsNotSerialized : Inspected(f) && Serializable(f.FieldType))
                        f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || (t.IsValueType && !t.IsGenericType) || (t.IsClass && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && !t.IsGenericType);
        }

        static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (v is Object o) { Object m; return map.TryGetValue(o, out m) ? m : o; }
            if (v is Array a)
            {
                var b = (Array)a.Clone();
                if (!a.GetType().GetElementType().IsPrimitive)
                    for (int i = 0; i < b.Length; i++) b.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                return b;
            }
            var type = v.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(type);
                foreach (var x in (IList)v) l.Add(CopyValue(x, map, depth));
                return l;
            }
            // Values of nested serializable classes are copied only down to three levels, and
            // deeper ones stay shared with the original. Unity's Instantiate copies serialized
            // nested data down to its depth limit of 10.
            if (type.IsValueType || !type.IsSerializable || typeof(Delegate).IsAssignableFrom(type) || depth >= 3) return v;
            var copy = memberwise.Invoke(v, null);
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(All)) f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
            return copy;
        }
    }
}

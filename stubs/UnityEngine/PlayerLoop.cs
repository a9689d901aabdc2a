// Stand-in for Unity's player loop: messages by reflection, Start/Update/LateUpdate, coroutines, Invoke, end-of-frame Destroy and scene loads, Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class PlayerLoop
    {
        internal class Invocation { public MonoBehaviour target; public string method; public double at; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<Object> doomed = new List<Object>();
        static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();
        internal static string pendingScene;
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static MethodInfo Find(Type type, string name, bool hasArg)
        {
            (Type, string, bool) key = (type, name, hasArg);
            MethodInfo found;
            if (methods.TryGetValue(key, out found)) return found;
            MethodInfo other = null;
            for (Type t = type; t != null && t != typeof(Component) && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(All))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length > 1) continue;
                    if (m.GetParameters().Length == (hasArg ? 1 : 0)) { found = m; break; }
                    if (other == null) other = m;
                }
            found = found ?? other;
            methods[key] = found;
            return found;
        }

        internal static object Call(Component c, string name, object arg, bool hasArg)
        {
            MethodInfo m = Find(c.GetType(), name, hasArg);
            if (m == null) return null;
            ParameterInfo[] ps = m.GetParameters();
            try
            {
                return m.Invoke(c, ps.Length == 0 ? null : new object[] { hasArg ? arg : ps[0].HasDefaultValue ? ps[0].DefaultValue : null });
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return null;
        }

        static bool Live(MonoBehaviour mb) { return !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy; }

        internal static void Awaken(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || mb.awoken) return;
            mb.awoken = true;
            Call(mb, "Awake", null, false);
            if (Live(mb)) Call(mb, "OnEnable", null, false);
        }

        internal static void Enable(Behaviour b)
        {
            MonoBehaviour mb = (MonoBehaviour)b;
            if (!mb.awoken) Awaken(mb);
            else Call(mb, "OnEnable", null, false);
        }

        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed || !go.activeInHierarchy) continue;
                if (!mb.awoken) Awaken(mb);
                else if (mb.enabled) Call(mb, "OnEnable", null, false);
            }
            foreach (Transform t in go.transform.children.ToArray()) if (t.gameObject.activeSelf) Activate(t.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed) continue;
                StopCoroutines(mb, r => true);
                if (mb.awoken && mb.enabled) Call(mb, "OnDisable", null, false);
            }
            foreach (Transform t in go.transform.children.ToArray()) if (t.gameObject.activeSelf) Deactivate(t.gameObject);
        }

        static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components) if (c is MonoBehaviour) list.Add((MonoBehaviour)c);
            return list;
        }

        internal static void Frame(float dt)
        {
            Time.Advance(dt);
            // Physics steps once per frame here, using that frame's delta, and FixedUpdate is
            // never sent. Unity instead steps physics on a fixed timestep, zero or more times per
            // frame, and calls FixedUpdate before each step.
            Rigidbody2D.Simulate(Time.deltaTime);
            foreach (MonoBehaviour mb in Behaviours())
                if (!mb.started && mb.awoken && Live(mb))
                {
                    mb.started = true;
                    IEnumerator e = Call(mb, "Start", null, false) as IEnumerator;
                    if (e != null) StartCoroutine(mb, e);
                }
            foreach (MonoBehaviour mb in Behaviours()) if (mb.started && Live(mb)) Call(mb, "Update", null, false);
            foreach (Invocation i in invokes.ToArray())
                if (i.at <= Time.timeAsDouble && invokes.Remove(i) && !i.target.destroyed) Call(i.target, i.method, null, false);
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done || c.lastFrame == Time.frameCount) continue;
                WaitForSeconds w = c.wait as WaitForSeconds;
                if (c.wait == null || (w != null && Time.timeAsDouble >= c.resumeAt) || !(c.wait is YieldInstruction)) Step(c);
            }
            foreach (MonoBehaviour mb in Behaviours()) if (mb.started && Live(mb)) Call(mb, "LateUpdate", null, false);
            foreach (Coroutine c in coroutines.ToArray()) if (!c.done && c.wait is WaitForEndOfFrame) Step(c);
            while (doomed.Count > 0)
            {
                Object o = doomed[0];
                doomed.RemoveAt(0);
                Remove(o);
            }
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                foreach (GameObject go in objects.ToArray())
                    if (!go.destroyed && go.transform.parent == null && !go.keep && !go.asset) Remove(go);
                // No scene content is created here. Only the active scene name changes and
                // sceneLoaded fires, whereas Unity would first instantiate the new scene's objects
                // and run their Awake and OnEnable.
                SceneManager.Loaded(scene);
            }
            Input.EndFrame();
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("StartCoroutine on inactive object " + owner.name);
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            c.lastFrame = Time.frameCount;
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(c); return; }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator) { c.stack.Push((IEnumerator)y); continue; }
                Coroutine inner = y as Coroutine;
                if (inner != null && inner.done) continue;
                if (y is WaitForSeconds) c.resumeAt = Time.timeAsDouble + ((WaitForSeconds)y).seconds;
                c.wait = y;
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            coroutines.Remove(c);
            foreach (Coroutine w in coroutines.ToArray()) if (w.wait == c && !w.done) Step(w);
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (c.owner == owner && match(c)) { c.done = true; coroutines.Remove(c); }
        }

        internal static void Destroy(Object o)
        {
            if (o == null) return;
            if (!doomed.Contains(o)) doomed.Add(o);
        }

        static void Remove(Object o)
        {
            if (o.destroyed) return;
            GameObject go = o as GameObject;
            if (go == null)
            {
                Component c = o as Component;
                if (c == null) { o.destroyed = true; return; }
                // Destroying a Transform removes its whole GameObject here. Unity refuses to
                // destroy a Transform component and logs an error instead.
                if (c is Transform) { Remove(c.gameObject); return; }
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null) Silence(mb);
                c.gameObject.components.Remove(c);
                c.destroyed = true;
                return;
            }
            foreach (Component c in go.components.ToArray()) if (c is MonoBehaviour) Silence((MonoBehaviour)c);
            foreach (Transform t in go.transform.children.ToArray()) Remove(t.gameObject);
            if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            objects.Remove(go);
            foreach (Component c in go.components) c.destroyed = true;
            go.destroyed = true;
        }

        static void Silence(MonoBehaviour mb)
        {
            if (mb.destroyed) return;
            StopCoroutines(mb, r => true);
            invokes.RemoveAll(i => i.target == mb);
            if (mb.awoken && Live(mb)) Call(mb, "OnDisable", null, false);
            if (mb.awoken) Call(mb, "OnDestroy", null, false);
        }

        internal static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            objects.Clear();
            coroutines.Clear();
            invokes.Clear();
            doomed.Clear();
            pendingScene = null;
        }

        internal static Object Clone(Object original)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject root = Build(source, null, map);
            root.name = source.name + "(Clone)";
            root.transform.localPosition = source.transform.position;
            root.transform.localRotation = source.transform.rotation;
            foreach (KeyValuePair<Object, Object> p in map)
            {
                if (p.Key is Behaviour) ((Behaviour)p.Value).isEnabled = ((Behaviour)p.Key).isEnabled;
                if (p.Key is Component) CopyFields(p.Key, p.Value, p.Key.GetType(), map);
            }
            root.active = source.active;
            Activate(root);
            return map[original];
        }

        static GameObject Build(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name);
            go.active = parent != null && source.active;
            go.hideFlags = source.hideFlags;
            map[source] = go;
            if (source.transform.GetType() != typeof(Transform)) go.AddComponent(source.transform.GetType());
            Transform t = go.transform, st = source.transform;
            map[st] = t;
            if (parent != null) t.SetParent(parent, false);
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.Attach(go);
                go.components.Add(n);
                map[c] = n;
            }
            foreach (Transform child in st.children) Build(child.gameObject, t, map);
            return go;
        }

        static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Transform) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(All))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    bool engine = t.Assembly == typeof(Object).Assembly;
                    if (!engine && (!(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || !Serialized(f.FieldType))) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
        }

        static bool Serialized(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serialized(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serialized(t.GetGenericArguments()[0]);
            return t.Assembly == typeof(Object).Assembly || (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t));
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            Object o = v as Object;
            if (o != null) { Object n; return map.TryGetValue(o, out n) ? n : v; }
            Array a = v as Array;
            if (a != null)
            {
                Array n = (Array)a.Clone();
                if (a.Rank == 1) for (int i = 0; i < a.Length; i++) n.SetValue(Remap(a.GetValue(i), map), i);
                return n;
            }
            Type type = v.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList l = (IList)Activator.CreateInstance(type);
                foreach (object e in (IList)v) l.Add(Remap(e, map));
                return l;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                IDictionary d = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry e in (IDictionary)v) d[Remap(e.Key, map)] = Remap(e.Value, map);
                return d;
            }
            bool own = type.Assembly == typeof(Object).Assembly || (type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly);
            if (type.IsValueType || v is Delegate || !own || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return v;
            object copy = Activator.CreateInstance(type, true);
            CopyFields(v, copy, type, map);
            return copy;
        }
    }
}

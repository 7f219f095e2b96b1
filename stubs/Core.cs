// Stand-in for the Unity engine (UnityEngine): Object, GameObject, Component, MonoBehaviour, Transform, Instantiate, coroutines and the frame loop (Engine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        internal static int s_nextId;
        internal bool m_destroyed;
        internal int m_id = ++s_nextId;
        string m_name = "";
        public virtual string name { get => m_name; set => m_name = value ?? ""; }
        public int GetInstanceID() => m_id;

        // Unity's null rule: a destroyed object equals null.
        static bool IsNull(Object o) => o is null || o.m_destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && m_destroyed;
        public override int GetHashCode() => m_id;
        public override string ToString() => name + " (" + GetType().FullName + ")";
        internal virtual Object CloneAsset() => (Object)MemberwiseClone();

        public static Object Instantiate(Object original) => Instantiate(original, null);
        public static Object Instantiate(Object original, Transform parent)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject || original is Component)
                return Cloner.Clone(original as GameObject ?? ((Component)original).gameObject, parent)[original];
            Object copy = original.CloneAsset();
            copy.m_destroyed = false; copy.m_id = ++s_nextId; copy.name = original.name + "(Clone)";
            return copy;
        }
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);

        // Immediate here; with a delay it happens in the first frame at or after that time.
        public static void Destroy(Object obj) => DestroyImmediate(obj);
        /// <summary>
        /// The one-argument Destroy above removes the object at once in this stub. Unity defers it
        /// until after the current Update loop, so code later in the same frame there still sees it
        /// alive.
        /// </summary>
        public static void Destroy(Object obj, float t) { if (t <= 0f) DestroyImmediate(obj); else if (!IsNull(obj)) Engine.pendingDestroys.Add((Time.timeAsDouble + t, obj)); }
        /// <summary>
        /// Sends no OnDisable or OnDestroy message; Unity sends them to the destroyed behaviours
        /// that were active.
        /// </summary>
        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj)) return;
            if (obj is GameObject go) go.DestroyHierarchy(true);
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (obj is Component c) { c.m_gameObject.components.Remove(c); c.m_destroyed = true; (c as MonoBehaviour)?.StopAllCoroutines(); }
            else obj.m_destroyed = true;
        }
        /// <summary>
        /// Empty in this stub; Unity keeps the target's root object alive across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }
        public static T FindObjectOfType<T>() where T : Object { foreach (var o in Engine.Find(typeof(T))) return (T)o; return null; }
        public static T[] FindObjectsOfType<T>() where T : Object => new List<Object>(Engine.Find(typeof(T))).ConvertAll(o => (T)o).ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform m_transform;
        internal bool m_active = true, m_isPrefab;
        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components) : this(name, false) { foreach (var t in components ?? new Type[0]) AddComponent(t); }
        internal GameObject(string name, bool rect)
        {
            this.name = name;
            m_transform = rect ? new RectTransform() : new Transform();
            m_transform.m_gameObject = this;
            components.Add(m_transform);
            Engine.objects.Add(this);
        }
        public Transform transform => m_transform;
        public GameObject gameObject => this;
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public bool CompareTag(string t) => tag == t;
        public bool activeSelf => m_active;
        public bool activeInHierarchy { get { for (Transform t = m_transform; t != null; t = t.m_parent) if (!t.m_gameObject.m_active) return false; return !m_destroyed; } }
        internal bool InScene { get { for (Transform t = m_transform; t != null; t = t.m_parent) if (t.m_gameObject.m_isPrefab) return false; return !m_destroyed; } }
        /// <summary>
        /// Sends no OnEnable or OnDisable, which Unity sends to the object's enabled behaviours
        /// when its active state changes.
        /// </summary>
        public void SetActive(bool value) { if (m_active == value) return; m_active = value; if (!value) Engine.StopCoroutines(co => !co.owner.m_gameObject.activeInHierarchy); }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return m_transform;
            if (type == typeof(RectTransform))
            {
                if (m_transform is RectTransform r) return r;
                var old = m_transform; var rt = new RectTransform { m_gameObject = this, m_localPosition = old.m_localPosition, m_localRotation = old.m_localRotation, m_localScale = old.m_localScale, m_parent = old.m_parent, m_children = old.m_children };
                if (old.m_parent != null) old.m_parent.m_children[old.m_parent.m_children.IndexOf(old)] = rt;
                foreach (var c in old.m_children) c.m_parent = rt;
                old.m_children = new List<Transform>(); old.m_parent = null; old.m_destroyed = true;
                return components[0] = m_transform = rt;
            }
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type)) { Debug.LogError("AddComponent asking for invalid type " + type); return null; }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.m_Type0) == null && !req.m_Type0.IsAbstract) AddComponent(req.m_Type0);
            var comp = (Component)Activator.CreateInstance(type, true);
            comp.m_gameObject = this;
            components.Add(comp);
            Engine.Register(comp);
            comp.OnAdded();
            // Awake is sent here even on an inactive object, and no OnEnable follows. Unity delays
            // Awake until the object is first active and sends OnEnable right after it.
            if (comp is MonoBehaviour) Engine.Call(comp, "Awake");
            return comp;
        }
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) { foreach (var c in components) if (!c.m_destroyed && type.IsInstanceOfType(c)) return c; return null; }
        public T[] GetComponents<T>() { var r = new List<T>(); Collect(r, false, true, false); return r.ToArray(); }
        // Children searches skip inactive objects, like Unity's defaults.
        public T GetComponentInChildren<T>() { var r = new List<T>(); Collect(r, true, false, true); return r.Count > 0 ? r[0] : default; }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) { var r = new List<T>(); Collect(r, true, includeInactive, false); return r.ToArray(); }
        bool Collect<T>(List<T> into, bool children, bool includeInactive, bool firstOnly)
        {
            if (includeInactive || activeInHierarchy)
                foreach (var c in components) if (!c.m_destroyed && c is T t) { into.Add(t); if (firstOnly) return true; }
            if (children) foreach (var ch in m_transform.m_children.ToArray()) if (ch.m_gameObject.Collect(into, true, includeInactive, firstOnly)) return true;
            return false;
        }
        public static GameObject Find(string name)
        {
            foreach (var go in Engine.objects) if (!go.m_destroyed && go.name == name && go.InScene && go.activeInHierarchy) return go;
            return null;
        }
        internal void DestroyHierarchy(bool detach)
        {
            if (m_destroyed) return;
            foreach (var ch in m_transform.m_children.ToArray()) ch.m_gameObject.DestroyHierarchy(false);
            if (detach) m_transform.m_parent?.m_children.Remove(m_transform);
            foreach (var c in components) c.m_destroyed = true;
            m_destroyed = true;
            Engine.StopCoroutines(co => co.owner.m_gameObject == this);
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;
        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject?.m_transform;
        public override string name { get => m_gameObject?.name ?? base.name; set { if (m_gameObject != null) m_gameObject.name = value; else base.name = value; } }
        public string tag { get => m_gameObject.tag; set => m_gameObject.tag = value; }
        public bool CompareTag(string t) => m_gameObject.tag == t;
        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_gameObject.GetComponent(type);
        public T[] GetComponents<T>() => m_gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => m_gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => m_gameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_gameObject.GetComponentsInChildren<T>(includeInactive);
        internal virtual void OnAdded() { }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        /// <summary>
        /// Only stores the flag; Unity also sends OnEnable or OnDisable when an active object's
        /// behaviour is switched.
        /// </summary>
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isActiveAndEnabled => m_Enabled && m_gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_started;
        // Runs at once to the first yield, like Unity.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (m_destroyed || !gameObject.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!"); return null; }
            var co = new Coroutine { owner = this };
            co.stack.Push(routine);
            Engine.coroutines.Add(co);
            co.Step();
            return co;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null && routine.owner == this) routine.Stop(); }
        public void StopAllCoroutines() => Engine.StopCoroutines(co => co.owner == this);
    }

    public class Transform : Component, IEnumerable
    {
        internal Vector3 m_localPosition, m_localScale = Vector3.one;
        internal Quaternion m_localRotation = Quaternion.identity;
        internal Transform m_parent;
        internal List<Transform> m_children = new List<Transform>();

        public Vector3 localPosition { get => m_localPosition; set => m_localPosition = value; }
        public Quaternion localRotation { get => m_localRotation; set => m_localRotation = Quaternion.Normalize(value); }
        public Vector3 localScale { get => m_localScale; set => m_localScale = value; }
        public Vector3 localEulerAngles { get => m_localRotation.eulerAngles; set => m_localRotation = Quaternion.Euler(value); }
        public Vector3 position
        {
            get => m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition);
            set => m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation;
            set => m_localRotation = Quaternion.Normalize(m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value);
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale);
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;
        public Transform parent { get => m_parent; set => SetParent(value, true); }
        public int childCount => m_children.Count;
        public Transform GetChild(int index) => index >= 0 && index < m_children.Count ? m_children[index] : throw new UnityException("Transform child out of bounds");
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p is object && p.m_destroyed) p = null;
            if (p == m_parent) return;
            for (Transform t = p; t != null; t = t.m_parent) if (t == this) { Debug.LogError("Cannot make " + name + " a child of itself."); return; }
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            m_parent?.m_children.Remove(this);
            m_parent = p;
            p?.m_children.Add(this);
            if (!worldPositionStays) return;
            position = wp; rotation = wr;
            Vector3 ps = p == null ? Vector3.one : p.lossyScale;
            m_localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
        }
        static float Div(float a, float b) => b == 0f ? 0f : a / b;
        public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.m_parent) if (t == p) return true; return false; }
        public void DetachChildren() { foreach (var c in m_children.ToArray()) c.SetParent(null, true); }
        public int GetSiblingIndex() => m_parent == null ? 0 : m_parent.m_children.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            if (m_parent == null) return;
            var l = m_parent.m_children; l.Remove(this);
            l.Insert(Math.Max(0, Math.Min(index, l.Count)), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        /// <summary>
        /// Matches a direct child's exact name only; Unity's Transform.Find also accepts a path
        /// such as a/b through descendants.
        /// </summary>
        public Transform Find(string n) { foreach (var c in m_children) if (c.name == n) return c; return null; }
        public Vector3 TransformPoint(Vector3 p)
        {
            for (Transform t = this; t != null; t = t.m_parent) p = t.m_localPosition + t.m_localRotation * Vector3.Scale(t.m_localScale, p);
            return p;
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (m_parent != null) p = m_parent.InverseTransformPoint(p);
            p = Quaternion.Inverse(m_localRotation) * (p - m_localPosition);
            return new Vector3(Div(p.x, m_localScale.x), Div(p.y, m_localScale.y), Div(p.z, m_localScale.z));
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
        public void Rotate(Vector3 eulers) => localRotation = m_localRotation * Quaternion.Euler(eulers);
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
        public void LookAt(Vector3 worldPosition) { Vector3 d = worldPosition - position; if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d); }
        public IEnumerator GetEnumerator() => m_children.ToArray().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        [SerializeField] Vector2 m_SizeDelta = new Vector2(100, 100);
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
        /// <summary>
        /// Maps straight to localPosition; in Unity, anchoredPosition is the pivot's position
        /// relative to the anchor reference point.
        /// </summary>
        public Vector2 anchoredPosition { get => m_localPosition; set => m_localPosition = new Vector3(value.x, value.y, m_localPosition.z); }
    }

    public class UnityException : Exception { public UnityException(string message) : base(message) { } }

    // Instantiate copies what Unity would serialise, remapping references inside the copied hierarchy.
    static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, bool> s_ok = new Dictionary<Type, bool>();

        internal static Dictionary<Object, Object> Clone(GameObject src, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component from, Component to)>();
            GameObject root = Copy(src, map, pairs);
            Transform rt = root.m_transform, st = src.m_transform;
            root.name = src.name + "(Clone)";
            if (parent == null) { rt.m_localPosition = st.position; rt.m_localRotation = st.rotation; }
            else { rt.m_parent = parent; parent.m_children.Add(rt); }
            foreach (var (from, to) in pairs) CopyFields(from, to, map, 0);
            foreach (var (_, to) in pairs) if (!(to is Transform)) Engine.Register(to);
            foreach (var (_, to) in pairs) if (to is MonoBehaviour && !to.m_destroyed) Engine.Call(to, "Awake");
            return map;
        }

        static GameObject Copy(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            Transform st = src.m_transform;
            var go = new GameObject(src.name, st is RectTransform) { layer = src.layer, tag = src.tag, m_active = src.m_active };
            Transform gt = go.m_transform;
            gt.m_localPosition = st.m_localPosition; gt.m_localRotation = st.m_localRotation; gt.m_localScale = st.m_localScale;
            map[src] = go; map[st] = gt; pairs.Add((st, gt));
            foreach (var c in src.components)
            {
                if (c is Transform || c.m_destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.m_gameObject = go; go.components.Add(n);
                map[c] = n; pairs.Add((c, n));
            }
            foreach (var ch in st.m_children)
            {
                if (ch.m_gameObject.m_destroyed) continue;
                Transform ct = Copy(ch.m_gameObject, map, pairs).m_transform;
                ct.m_parent = gt; gt.m_children.Add(ct);
            }
            return go;
        }

        // Public or [SerializeField], not static/readonly/[NonSerialized], of a type Unity serialises.
        static FieldInfo[] Fields(Type type)
        {
            if (s_fields.TryGetValue(type, out var r)) return r;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serialisable(f.FieldType))
                        list.Add(f);
            return s_fields[type] = list.ToArray();
        }
        static bool Serialisable(Type t)
        {
            if (s_ok.TryGetValue(t, out var ok)) return ok;
            s_ok[t] = false;
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) ok = true;
            else if (t.IsArray) ok = t.GetArrayRank() == 1 && Element(t.GetElementType());
            else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) ok = Element(t.GetGenericArguments()[0]);
            else if (typeof(Delegate).IsAssignableFrom(t) || (t.Namespace ?? "").StartsWith("System")) ok = false;
            else ok = t.IsValueType || (!t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false));
            return s_ok[t] = ok;
        }
        static bool Element(Type e) => !e.IsArray && !(e.IsGenericType && e.GetGenericTypeDefinition() == typeof(List<>)) && Serialisable(e);
        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in Fields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
        }
        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object uo) return map.TryGetValue(uo, out var m) ? m : uo;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (v is Array a)
            {
                var n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                return n;
            }
            if (v is IList list)
            {
                var n = (IList)Activator.CreateInstance(t);
                foreach (var e in list) n.Add(CopyValue(e, map, depth));
                return n;
            }
            if (depth >= 10) return t.IsValueType ? v : null;
            if (t.IsValueType) { if (t.Assembly != typeof(Object).Assembly) CopyFields(v, v, map, depth + 1); return v; } // v is a fresh box
            object copy;
            try { copy = Activator.CreateInstance(t, true); } catch (MissingMethodException) { copy = RuntimeHelpers.GetUninitializedObject(t); }
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal readonly float m_Seconds; public WaitForSeconds(float seconds) { m_Seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        enum Wait { NextFrame, Seconds, EndOfFrame, Routine }
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        Wait wait; int waitFrame; double waitUntil; bool sameFrame; Coroutine waitFor;

        internal void Stop() { done = true; stack.Clear(); }
        internal bool Due() =>
            wait == Wait.Routine ? waitFor.done :
            wait == Wait.EndOfFrame ? Time.frameCount > waitFrame || sameFrame :
            Time.frameCount > waitFrame && (wait != Wait.Seconds || Time.timeAsDouble + 1e-5 >= waitUntil);

        // Runs the routine to its next yield or its end; a yielded IEnumerator runs nested at once.
        internal void Step()
        {
            while (!done)
            {
                if (stack.Count == 0) { Finish(); return; }
                IEnumerator top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); } catch (Exception e) { Engine.Report(e); Finish(); return; }
                if (done) return;
                if (!moved) { stack.Pop(); continue; }
                object y = top.Current;
                waitFrame = Time.frameCount; wait = Wait.NextFrame;
                if (y is IEnumerator ie) { stack.Push(ie); continue; }
                if (y is Coroutine c && !c.done && c != this) { wait = Wait.Routine; waitFor = c; }
                else if (y is WaitForSeconds w) { wait = Wait.Seconds; waitUntil = Time.timeAsDouble + w.m_Seconds; }
                else if (y is WaitForEndOfFrame) { wait = Wait.EndOfFrame; sameFrame = !Engine.inCoroutinePhase; }
                return;
            }
        }
        void Finish()
        {
            Stop();
            foreach (var co in Engine.coroutines.ToArray()) if (!co.done && co.wait == Wait.Routine && co.waitFor == this) co.Step();
        }
    }

    // Stand-in only: the host's frame loop.
    public static class Engine
    {
        public static float frameTime = 1f / 30f;
        public static bool hasQuit { get; private set; }
        public static int exceptionCount { get; private set; }
        public static Exception lastException { get; private set; }
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Collider> colliders = new List<Collider>();
        internal static List<Rigidbody> bodies = new List<Rigidbody>();
        internal static List<Camera> cameras = new List<Camera>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<(double time, Object obj)> pendingDestroys = new List<(double, Object)>();
        internal static bool inCoroutinePhase;
        static readonly Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal static void Register(Component c)
        {
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            else if (c is Collider col) colliders.Add(col);
            else if (c is Rigidbody rb) bodies.Add(rb);
            else if (c is Camera cam) cameras.Add(cam);
        }
        static bool Runs(MonoBehaviour b) => !b.m_destroyed && b.enabled && b.m_gameObject.activeInHierarchy && b.m_gameObject.InScene;

        public static void Frame()
        {
            Time.Advance(frameTime);
            objects.RemoveAll(o => o.m_destroyed); behaviours.RemoveAll(o => o.m_destroyed); colliders.RemoveAll(o => o.m_destroyed);
            bodies.RemoveAll(o => o.m_destroyed); cameras.RemoveAll(o => o.m_destroyed);
            var snap = behaviours.ToArray();
            foreach (var b in snap)
                if (!b.m_started && Runs(b))
                {
                    b.m_started = true;
                    if (Call(b, "Start") is IEnumerator routine && b.gameObject.activeInHierarchy) b.StartCoroutine(routine);
                }
            // Only Start, Update and LateUpdate are sent each frame; FixedUpdate never is, unlike
            // Unity.
            foreach (var b in snap) if (b.m_started && Runs(b)) Call(b, "Update");
            foreach (var b in snap) if (b.m_started && Runs(b)) Call(b, "LateUpdate");
            // Coroutines resume after LateUpdate here; Unity resumes those waiting on yield null
            // or WaitForSeconds after Update and before LateUpdate.
            inCoroutinePhase = true;
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.m_destroyed || !co.owner.m_gameObject.activeInHierarchy) co.Stop();
                else if (co.Due()) co.Step();
            }
            inCoroutinePhase = false;
            coroutines.RemoveAll(c => c.done);
            foreach (var p in pendingDestroys.ToArray())
                if (p.time <= Time.timeAsDouble + 1e-5) { pendingDestroys.Remove(p); Object.DestroyImmediate(p.obj); }
            // Physics steps once per frame, after the scripts; Unity runs its fixed physics steps
            // before Update, zero or more times per frame.
            Physics.Step(Time.deltaTime);
            Input.EndFrame();
        }
        public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }
        public static void RunFor(float seconds) => Frames((int)Math.Ceiling(seconds / frameTime - 1e-4));

        public static void Quit()
        {
            if (hasQuit) return;
            hasQuit = true;
            foreach (var b in behaviours.ToArray())
                if (!b.m_destroyed && b.m_gameObject.activeInHierarchy && b.m_gameObject.InScene) Call(b, "OnApplicationQuit");
        }
        // Forgets every object, coroutine and input state; the clock keeps going.
        public static void Reset()
        {
            objects.Clear(); behaviours.Clear(); colliders.Clear(); bodies.Clear(); cameras.Clear();
            StopCoroutines(co => true); coroutines.Clear(); pendingDestroys.Clear();
            Input.ResetAll();
            Cursor.lockState = CursorLockMode.None; Cursor.visible = true;
            AudioSource.playedCount = 0; AudioSource.lastPlayed = null;
            hasQuit = false;
        }
        public static void MarkPrefab(GameObject go) => go.m_isPrefab = true;

        internal static IEnumerable<Object> Find(Type type)
        {
            foreach (var go in objects.ToArray())
            {
                if (!go.InScene || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.components.ToArray()) if (!c.m_destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }
        internal static void StopCoroutines(Predicate<Coroutine> which) { foreach (var co in coroutines.ToArray()) if (!co.done && which(co)) co.Stop(); }

        internal static MethodInfo FindMethod(Type type, string name, int argc)
        {
            if (s_methods.TryGetValue((type, name, argc), out var m)) return m;
            for (Type t = type; t != null && m == null && t != typeof(Object); t = t.BaseType)
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length == argc && !mi.ContainsGenericParameters) { m = mi; break; }
            return s_methods[(type, name, argc)] = m;
        }
        // Calls a message (Awake, Start, Update ...) by name; exceptions are logged and counted, like Unity.
        internal static object Call(object target, string name, params object[] args)
        {
            var m = FindMethod(target.GetType(), name, args.Length);
            try { return m?.Invoke(target, args); }
            catch (TargetInvocationException e) { Report(e.InnerException ?? e); return null; }
        }
        internal static void Report(Exception e) { exceptionCount++; lastException = e; Debug.LogException(e); }
    }
}

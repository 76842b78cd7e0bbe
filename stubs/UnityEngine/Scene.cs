// Stand-in for Unity's scene objects: Object, GameObject, Component, Transform hierarchy, MonoBehaviour and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; } = "";
        static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static implicit operator bool(Object o) => Alive(o);
        public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
        public static bool operator !=(Object a, Object b) => !(a == b);
        // Reads as null at once.
        public static void Destroy(Object o) { if (o) o.OnDestroyed(); }
        internal virtual void OnDestroyed() { destroyed = true; }
        public static T Instantiate<T>(T original) where T : Object => (T)original.Clone(null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)original.Clone(parent);
        /// <summary>
        /// A component passed to Instantiate is copied alone here and keeps the same gameObject,
        /// unlike Unity, which clones the component's whole GameObject and returns the matching
        /// component.
        /// </summary>
        internal virtual Object Clone(Transform parent) => (Object)MemberwiseClone();
        public override string ToString() => name;
    }

    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }
        public int layer;
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public GameObject(string name = "New Game Object") { this.name = name; transform = new Transform(); Attach(transform); }
        public T AddComponent<T>() where T : Component => (T)Attach(Activator.CreateInstance<T>());
        Component Attach(Component c)
        {
            c.gameObject = this; components.Add(c); c.OnAttached();
            // Awake runs on every attach here, even under an inactive object, unlike Unity, which
            // delays Awake until the object becomes active.
            if (c is MonoBehaviour mb) mb.Call("Awake");
            return c;
        }
        public T GetComponent<T>() where T : class { foreach (var c in components) if (c is T t) return t; return null; }
        public T GetComponentInChildren<T>() where T : class { var all = GetComponentsInChildren<T>(); return all.Length > 0 ? all[0] : null; }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class { var found = new List<T>(); Collect(found, includeInactive); return found.ToArray(); }
        void Collect<T>(List<T> found, bool includeInactive) where T : class
        {
            if (!activeSelf && !includeInactive) return;
            foreach (var c in components) if (c is T t) found.Add(t);
            foreach (var child in transform.children) child.gameObject.Collect(found, includeInactive);
        }
        /// <summary>
        /// Only the flag changes here; Unity also calls OnEnable or OnDisable on the scripts
        /// affected.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var o = new GameObject(type.ToString());
            o.AddComponent<MeshFilter>().sharedMesh = Mesh.Primitive(type);
            o.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            if (type == PrimitiveType.Cube) o.AddComponent<BoxCollider>(); else if (type == PrimitiveType.Sphere) o.AddComponent<SphereCollider>(); else o.AddComponent<CapsuleCollider>();
            return o;
        }
        internal override void OnDestroyed()
        {
            base.OnDestroyed(); transform.SetParent(null, false);
            foreach (var c in components.ToArray()) c.OnDestroyed();
            foreach (var child in transform.children.ToArray()) child.gameObject.OnDestroyed();
        }
        internal override Object Clone(Transform parent)
        {
            var copy = new GameObject(name + "(Clone)") { layer = layer, tag = tag, activeSelf = activeSelf };
            var t = copy.transform; t.localPosition = transform.localPosition; t.localRotation = transform.localRotation; t.localScale = transform.localScale; t.SetParent(parent, false);
            foreach (var c in components) if (!(c is Transform)) { var cc = (Component)c.Clone(null); cc.destroyed = false; copy.Attach(cc); }
            foreach (var child in transform.children) { var cg = (GameObject)child.gameObject.Clone(t); cg.name = child.gameObject.name; }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() where T : class => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class => gameObject.GetComponentsInChildren<T>(includeInactive);
        internal virtual void OnAttached() { }
        internal override void OnDestroyed() { base.OnDestroyed(); gameObject.components.Remove(this); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        public bool isActiveAndEnabled => enabled && !destroyed && gameObject.activeInHierarchy;
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        public Vector3 localPosition = Vector3.zero, localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;
        public Transform parent { get => parentTransform; set => SetParent(value); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Vector3 position
        {
            get => parentTransform ? parentTransform.localToWorldMatrix.MultiplyPoint3x4(localPosition) : localPosition;
            set => localPosition = parentTransform ? parentTransform.worldToLocalMatrix.MultiplyPoint3x4(value) : value;
        }
        public Quaternion rotation
        {
            get => parentTransform ? parentTransform.rotation * localRotation : localRotation;
            set => localRotation = parentTransform ? Quaternion.Inverse(parentTransform.rotation) * value : value;
        }
        public Vector3 lossyScale => parentTransform ? Vector3.Scale(parentTransform.lossyScale, localScale) : localScale;
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Matrix4x4 localToWorldMatrix { get { var local = Matrix4x4.TRS(localPosition, localRotation, localScale); return parentTransform ? parentTransform.localToWorldMatrix * local : local; } }
        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position, scale = lossyScale; Quaternion rot = rotation;
            parentTransform?.children.Remove(this); parentTransform = p; p?.children.Add(this);
            if (!worldPositionStays) return;
            position = pos; rotation = rot;
            if (p) { Vector3 ps = p.lossyScale; localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z); } else localScale = scale;
        }
        public void LookAt(Vector3 target) => rotation = Quaternion.LookRotation(target - position);
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/')) { t = t.children.Find(c => c.name == part); if (!t) return null; }
            return t;
        }
        public bool IsChildOf(Transform p) { for (var t = this; t; t = t.parentTransform) if (t == p) return true; return false; }
        // Enumerates over a copy, so children may be destroyed meanwhile.
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    public class Coroutine { internal IEnumerator routine; internal float resumeAt; }
    public class YieldInstruction { }
    public class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal override void OnAttached() => Engine.behaviours.Add(this);
        /// <summary>
        /// No OnDestroy method is called here, unlike Unity, which calls it when a script is
        /// destroyed.
        /// </summary>
        internal override void OnDestroyed() { base.OnDestroyed(); Engine.behaviours.Remove(this); }
        public Coroutine StartCoroutine(IEnumerator routine) { var c = new Coroutine { routine = routine }; if (Step(c)) coroutines.Add(c); return c; }
        // Runs the coroutine to its next yield; false once it ends or throws (logged, as in Unity).
        bool Step(Coroutine c)
        {
            try { if (!c.routine.MoveNext()) return false; }
            catch (Exception e) { Debug.LogException(e); return false; }
            // Only WaitForSeconds delays the next step; any other yielded value, including a
            // nested IEnumerator or Coroutine, resumes on the next run, unlike Unity, which waits
            // for a yielded coroutine to finish.
            c.resumeAt = c.routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
            return true;
        }
        internal void RunCoroutines() { foreach (var c in coroutines.ToArray()) if (Time.time >= c.resumeAt && !Step(c)) coroutines.Remove(c); }
        internal void Call(string method, params object[] args)
        {
            var m = GetType().GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            try { m?.Invoke(this, args); }
            catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad }
    [AttributeUsage(AttributeTargets.Method)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeLoadType loadType;
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType = RuntimeInitializeLoadType.AfterSceneLoad) { this.loadType = loadType; }
    }
}

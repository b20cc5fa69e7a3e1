// Stand-in for the Unity engine, the host of the VR editor's scripts: objects, components and the
// MonoBehaviour lifecycle, with only the members the parts call. Host (below) is the engine's
// own part: examples and tests call it to advance frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
        internal bool destroyed;
        internal bool keptOnLoad;

        internal Object Clone() { return (Object)MemberwiseClone(); }

        /// <summary>Copies a GameObject with its components and children (or a component's object).</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
                return (T)original.Clone();
            GameObject copy = source.Copy(null);
            copy.name = source.name + "(Clone)";
            return original is GameObject ? copy as T : copy.components[source.components.IndexOf(original as Component)] as T;
        }

        /// <summary>
        /// This takes effect at once; Unity destroys at the end of the current frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray())
                    Destroy(child.gameObject);
                foreach (Component component in go.components.ToArray())
                    Destroy(component);
                go.transform.SetParent(null);
                GameObject.scene.Remove(go);
            }
            else if (obj is MonoBehaviour behaviour && !behaviour.destroyed)
            {
                if (behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                    behaviour.Send("OnDisable");
                behaviour.Send("OnDestroy");
                Host.behaviours.Remove(behaviour);
            }
            if (obj is Component c && !(obj is Transform))
                c.gameObject.components.Remove(c);
            if (obj != null)
                obj.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object obj)
        {
            // This marks only the given object, so for a component LoadScene still removes its
            // GameObject; Unity keeps the component's whole root GameObject.
            obj.keptOnLoad = true;
        }

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        public static bool operator ==(Object a, Object b) { return ReferenceEquals(a, b) || (!a && !b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name; }
    }

    public class GameObject : Object
    {
        /// <summary>The root objects of the scene; assets loaded by Resources are not in it.</summary>
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; private set; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            if (inScene)
                scene.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!components.Any(c => required.m_Type0.IsInstanceOfType(c)))
                    AddComponent(required.m_Type0);
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            (component as MonoBehaviour)?.Added();
            return component;
        }

        public T GetComponent<T>() where T : class
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T GetComponentInParent<T>() where T : class
        {
            for (Transform node = transform; node != null; node = node.parent)
            {
                T found = node.gameObject.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return null;
        }

        public T GetComponentInChildren<T>() where T : class
        {
            return GetComponentsInChildren<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class
        {
            var found = new List<T>();
            if (includeInactive || activeInHierarchy)
            {
                found.AddRange(components.OfType<T>());
                foreach (Transform child in transform.children)
                    found.AddRange(child.gameObject.GetComponentsInChildren<T>(includeInactive));
            }
            return found.ToArray();
        }

        public void SetActive(bool value)
        {
            if (value == activeSelf)
                return;
            activeSelf = value;
            foreach (MonoBehaviour behaviour in GetComponentsInChildren<MonoBehaviour>(true).Where(b => b.enabled))
                behaviour.Send(value ? "OnEnable" : "OnDisable");
        }

        /// <summary>The first active object in the scene with this name.</summary>
        public static GameObject Find(string name)
        {
            return scene.SelectMany(root => root.GetComponentsInChildren<Transform>()).Select(t => t.gameObject).FirstOrDefault(go => go.name == name);
        }

        internal GameObject Copy(Transform parent)
        {
            var copy = new GameObject(name, parent == null) { activeSelf = activeSelf, layer = layer };
            copy.transform.SetParent(parent, false);
            copy.transform.CopyPlacement(transform);
            foreach (Component component in components.Where(c => !(c is Transform)))
            {
                var clone = (Component)component.Clone();
                clone.gameObject = copy;
                copy.components.Add(clone);
                (clone as MonoBehaviour)?.Added();
            }
            foreach (Transform child in transform.children)
                child.gameObject.Copy(copy.transform);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInChildren<T>() where T : class { return gameObject.GetComponentInChildren<T>(); }
        public T GetComponentInParent<T>() where T : class { return gameObject.GetComponentInParent<T>(); }
    }

    public class Transform : Component, IEnumerable
    {
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        internal readonly List<Transform> children = new List<Transform>();
        Transform m_Parent;
        public Transform parent { get { return m_Parent; } set { SetParent(value); } }
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + parent.rotation * Vector3.Scale(parent.lossyScale, localPosition); }
            set { localPosition = parent == null ? value : Vector3.Scale(Inverse(parent.lossyScale), Quaternion.Inverse(parent.rotation) * (value - parent.position)); }
        }

        public Quaternion rotation
        {
            get { return parent == null ? localRotation : parent.rotation * localRotation; }
            set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
        }

        public Vector3 lossyScale { get { return parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale); } }

        static Vector3 Inverse(Vector3 v) { return new Vector3(1 / v.x, 1 / v.y, 1 / v.z); }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            if (parent != null)
                parent.children.Remove(this);
            else
                GameObject.scene.Remove(gameObject);
            m_Parent = newParent;
            if (parent != null)
                parent.children.Add(this);
            else if (!gameObject.destroyed)
                GameObject.scene.Add(gameObject);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        /// <summary>
        /// This looks only at direct children by exact name; Unity's Find also takes a path such as
        /// "a/b".
        /// </summary>
        public Transform Find(string childName) { return children.FirstOrDefault(c => c.gameObject.name == childName); }

        internal void CopyPlacement(Transform other)
        {
            localPosition = other.localPosition;
            localRotation = other.localRotation;
            localScale = other.localScale;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    /// <summary>Calls the engine's messages (Awake, Start, Update, ...) that a script declares.</summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { routine = routine };
            coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }


        /// <summary>
        /// Awake and OnEnable are sent at once even on an inactive object or a disabled behaviour;
        /// Unity sends Awake only once the object is active, and OnEnable only if the behaviour is
        /// also enabled.
        /// </summary>
        internal void Added()
        {
            // A copy made by Instantiate starts afresh.
            coroutines = new List<Coroutine>();
            started = false;
            Host.behaviours.Add(this);
            Send("Awake");
            Send("OnEnable");
        }

        internal void Send(string message)
        {
            for (Type type = GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    method.Invoke(this, null);
                    return;
                }
            }
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float until;
        /// <summary>
        /// The wait runs from construction here; Unity starts it when the instruction is yielded.
        /// </summary>
        public WaitForSeconds(float seconds) { until = Time.time + seconds; }
    }

    /// <summary>A routine stepped once a frame until it ends; what it yields decides when it goes on.</summary>
    public class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal bool done;

        internal void Step()
        {
            object waiting = routine.Current;
            if (waiting is WaitForSeconds wait && Time.time < wait.until)
                return;
            if (waiting is Coroutine inner && !inner.done)
                return;
            done = !routine.MoveNext();
            // The outer routine goes on next frame without waiting; Unity resumes it only after
            // the nested routine ends.
            if (!done && routine.Current is IEnumerator nested)
                Host.Runner.StartCoroutine(nested);
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    /// <summary>The engine's own loop, driven by the host program.</summary>
    public static partial class Host
    {
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static MonoBehaviour s_Runner;

        /// <summary>Runs coroutines that were started from nested enumerators.</summary>
        internal static MonoBehaviour Runner
        {
            get { return s_Runner ?? (s_Runner = new GameObject("Host").AddComponent<MonoBehaviour>()); }
        }

        /// <summary>
        /// Runs one frame that advances Time.time by deltaTime: Start for new behaviours, then
        /// Update, the coroutines, and LateUpdate.
        /// </summary>
        public static void Frame(float deltaTime = 0.02f)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Func<MonoBehaviour, bool> running = b => b.enabled && b.gameObject.activeInHierarchy && !b.destroyed;
            foreach (var behaviour in behaviours.ToArray().Where(b => running(b) && !b.started))
            {
                behaviour.started = true;
                behaviour.Send("Start");
            }
            // FixedUpdate is sent once a frame, before Update; Unity sends it on its fixed
            // timestep, zero or more times a frame.
            foreach (string message in new[] { "FixedUpdate", "Update" })
                foreach (var behaviour in behaviours.ToArray().Where(b => running(b) && b.started))
                    behaviour.Send(message);
            foreach (var behaviour in behaviours.ToArray().Where(b => b.gameObject.activeInHierarchy && !b.destroyed))
                foreach (Coroutine coroutine in behaviour.coroutines.ToArray())
                {
                    coroutine.Step();
                    if (coroutine.done)
                        behaviour.coroutines.Remove(coroutine);
                }
            Animate(deltaTime);
            foreach (var behaviour in behaviours.ToArray().Where(b => running(b) && b.started))
                behaviour.Send("LateUpdate");
            EndInputFrame();
        }

        /// <summary>Loads an empty scene: every root object not kept by DontDestroyOnLoad goes.</summary>
        public static void LoadScene()
        {
            foreach (GameObject root in GameObject.scene.ToArray().Where(r => !r.keptOnLoad))
                Object.Destroy(root);
        }

        /// <summary>Runs frames of deltaTime until the given seconds have passed.</summary>
        public static void Run(float seconds, float deltaTime = 0.02f)
        {
            for (float end = Time.time + seconds; Time.time < end;)
                Frame(deltaTime);
        }
    }
}

// Stand-in for the Unity engine (namespace UnityEngine): not Unity, only the members that the game's
// scripts, its missing classes and the example call, behaving as Unity documents them. Engine.Frame
// is the one entry point with no Unity counterpart: it plays Unity's player loop for one frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        // Once destroyed an object is false and compares equal to null, as in Unity.
        public static implicit operator bool(Object o) => (object)o != null && !o.destroyed;
        public static bool operator ==(Object a, Object b) => (bool)a || (bool)b ? ReferenceEquals(a, b) : true;
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var go in Engine.objects)
                if (go.activeInHierarchy)
                    foreach (var c in go.components)
                        if (c is T t) return t;
            return null;
        }

        public static void Destroy(Object obj, float t = 0f) => Engine.After(t, () => Engine.DestroyNow(obj));
        public static void DestroyObject(Object obj) => Destroy(obj);
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            Engine.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeInHierarchy => !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Only flips the flag. Unity runs Awake and OnEnable at once on activation and OnDisable
        /// on deactivation. Here nothing is called, and a newly active script gets Awake and Start
        /// only at the next Engine.Frame.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;
        public bool CompareTag(string tag) => this.tag == tag;

        public T AddComponent<T>() where T : Component, new()
        {
            // Unity calls Awake on a component added to an active object before AddComponent
            // returns. Here Awake waits for the next Engine.Frame.
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default;
            var own = GetComponent<T>();
            if (own != null) return own;
            foreach (var child in transform.children)
            {
                var found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default;
        }

        public void SendMessage(string methodName)
        {
            // A method name that no script defines is silently skipped here, whereas Unity by
            // default logs a no-receiver error.
            foreach (var b in components.OfType<MonoBehaviour>().ToList()) Engine.Send(b, methodName);
        }

        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        /// <summary>
        /// Any string works as a tag in this stub, whereas Unity throws for a tag not defined in
        /// the project.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(o => o.activeInHierarchy && o.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public void StartCoroutine(IEnumerator routine) => Engine.Run(this, routine);
        public void Invoke(string methodName, float time) => Engine.After(time, () => { if (this) Engine.Send(this, methodName); });
    }

    // World position and rotation are kept as set, so they read back exactly; moving or turning a
    // transform carries its children along by their local offsets.
    public class Transform : Component
    {
        Vector3 worldPosition, localPosition;
        Quaternion worldRotation = Quaternion.identity, localRotation = Quaternion.identity;
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 position { get => worldPosition; set { worldPosition = value; Moved(); } }
        public Quaternion rotation { get => worldRotation; set { worldRotation = value; Moved(); } }
        public Vector3 eulerAngles => worldRotation.eulerAngles;

        public Vector3 localEulerAngles
        {
            get => localRotation.eulerAngles;
            set
            {
                localRotation = Quaternion.Euler(value);
                worldRotation = parentTransform == null ? localRotation : parentTransform.worldRotation * localRotation;
                Carry();
            }
        }

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                Moved();
            }
        }

        void Moved()
        {
            var inverse = parentTransform == null ? Quaternion.identity : parentTransform.worldRotation.inverse;
            localPosition = parentTransform == null ? worldPosition : inverse * (worldPosition - parentTransform.worldPosition);
            localRotation = inverse * worldRotation;
            Carry();
        }

        void Carry()
        {
            foreach (var child in children)
            {
                child.worldPosition = worldPosition + worldRotation * child.localPosition;
                child.worldRotation = worldRotation * child.localRotation;
                child.Carry();
            }
        }

        public void LookAt(Transform target)
        {
            var direction = target.position - position;
            if (direction.magnitude > 0) rotation = Quaternion.LookRotation(direction);
        }

        public void Translate(Vector3 translation) => position = position + rotation * translation;

        public void DetachChildren()
        {
            foreach (var child in children.ToList()) child.parent = null;
        }
    }

    public class HideInInspector : Attribute { }
    public class SerializeField : Attribute { }

    public static class Time
    {
        public static float deltaTime;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Engine
    {
        class Routine { public MonoBehaviour owner; public IEnumerator steps; public double due; public int frame; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<(double due, Action act)> timers = new List<(double, Action)>();
        static HashSet<(BoxCollider trigger, BoxCollider other)> touching = new HashSet<(BoxCollider, BoxCollider)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static double clock;
        static int frame;

        // One frame of Unity's player loop, in its order.
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            clock += deltaTime;
            frame++;
            foreach (var b in Behaviours())
                if (b && !b.awoken && b.gameObject.activeInHierarchy) { b.awoken = true; Send(b, "Awake"); }
            foreach (var b in Behaviours())
                if (!b.started && Runs(b)) { b.started = true; Send(b, "Start"); }
            Physics();
            foreach (var b in Behaviours())
                if (b.started && Runs(b)) Send(b, "Update");
            foreach (var r in routines.ToList())
            {
                if (!routines.Contains(r)) continue;
                if (!r.owner || !r.owner.gameObject.activeInHierarchy) routines.Remove(r);
                else if (r.frame < frame && clock >= r.due) Step(r);
            }
            var due = timers.Where(t => t.due <= clock).ToList();
            timers.RemoveAll(t => t.due <= clock);
            foreach (var t in due) t.act();
            foreach (var b in Behaviours())
                if (b.started && Runs(b)) Send(b, "LateUpdate");
            if (SceneManagement.SceneManager.pending != null) SceneManagement.SceneManager.Load(SceneManagement.SceneManager.pending);
        }

        static List<MonoBehaviour> Behaviours() => objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
        static bool Runs(MonoBehaviour b) => b && b.enabled && b.gameObject.activeInHierarchy;

        // Each active trigger box against each other active solid box, aligned with the world axes.
        static void Physics()
        {
            var boxes = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<BoxCollider>()).ToList();
            var now = new HashSet<(BoxCollider, BoxCollider)>();
            foreach (var a in boxes.Where(b => b.isTrigger))
                foreach (var b in boxes.Where(b => !b.isTrigger && b.gameObject != a.gameObject))
                    if (a.Overlaps(b)) now.Add((a, b));
            foreach (var p in touching)
                if (!now.Contains(p) && p.trigger.gameObject.activeInHierarchy && p.other.gameObject.activeInHierarchy)
                    Trigger(p.trigger, "OnTriggerExit", p.other);
            foreach (var p in now) Trigger(p.Item1, touching.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter", p.Item2);
            touching = now;
        }

        static void Trigger(BoxCollider trigger, string message, BoxCollider other)
        {
            if (!trigger.gameObject.activeInHierarchy) return;
            foreach (var b in trigger.gameObject.components.OfType<MonoBehaviour>().ToList()) Send(b, message, other);
        }

        internal static void Send(MonoBehaviour b, string name, params object[] args)
        {
            var key = (b.GetType(), name);
            if (!methods.TryGetValue(key, out var m))
                methods[key] = m = key.Item1.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            m?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : args, null);
        }

        internal static void Run(MonoBehaviour owner, IEnumerator steps)
        {
            var r = new Routine { owner = owner, steps = steps };
            routines.Add(r);
            Step(r);
        }

        static void Step(Routine r)
        {
            if (!r.steps.MoveNext()) { routines.Remove(r); return; }
            r.frame = frame;
            r.due = clock + (r.steps.Current is WaitForSeconds w ? w.seconds : 0);
        }

        internal static void After(float seconds, Action act) => timers.Add((clock + seconds, act));

        internal static void DestroyNow(Object o)
        {
            if (!o) return;
            if (o is GameObject go)
            {
                foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                go.transform.parent = null;
                foreach (var c in go.components) c.destroyed = true;
                objects.Remove(go);
            }
            else if (o is Component c) c.gameObject.components.Remove(c);
            o.destroyed = true;
        }

        internal static void Clear()
        {
            foreach (var go in objects.ToList()) DestroyNow(go);
            routines.Clear();
            timers.Clear();
            touching.Clear();
        }
    }
}

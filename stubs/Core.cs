// Stand-in for the Unity engine so the scripts in src/ run outside it: objects, components,
// transforms, time, input, logging and the frame loop that calls the scripts. Only what the
// scripts call is here, plus the host side (Engine, Input.Hold, AddComponent, tag, layer).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            // This always casts to GameObject, so passing a component throws, whereas Unity also
            // clones from a component.
            GameObject copy = Clone((GameObject)(Object)original, null);
            copy.name += "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return (T)(Object)copy;
        }

        // Copies the object with its children and its components with their current field values.
        static GameObject Clone(GameObject original, Transform parent)
        {
            var copy = new GameObject(original.name) { tag = original.tag, layer = original.layer, active = original.active };
            copy.transform.parent = parent;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            foreach (Component component in original.components.Skip(1))
            {
                // Each component is copied field by field; a field that points into the original's
                // hierarchy keeps pointing there, whereas Unity redirects it to the clone's own
                // objects.
                Component clone = component.Copy();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            foreach (Transform child in original.transform.children)
            {
                Clone(child.gameObject, copy.transform);
            }
            return copy;
        }

        /// <summary>
        /// The object and its children leave the scene at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            // Destroying a component does nothing in this stub, unlike Unity, which removes that
            // component.
            if (obj is GameObject gameObject) { Engine.doomed.Add(gameObject); }
        }

        public static T FindAnyObjectByType<T>() where T : Object
        {
            return GameObject.Active<T>().FirstOrDefault();
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;

        public string tag = "Untagged";
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            all.Add(this);
        }

        public Transform transform { get; }

        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) { active = value; }

        public bool CompareTag(string tag) => this.tag == tag;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        public T GetComponentInParent<T>() where T : Component => GetComponent<T>() ?? transform.parent?.gameObject.GetComponentInParent<T>();

        public T GetComponentInChildren<T>() where T : Component
        {
            if (!activeInHierarchy) { return null; }
            return GetComponent<T>() ?? transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
        }

        /// <summary>
        /// The name is compared as a whole, so a path with slashes finds nothing here, unlike
        /// Unity.
        /// </summary>
        public static GameObject Find(string name) => all.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        // The components of every active object, which alone take part in a frame.
        internal static IEnumerable<T> Active<T>() => all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>();

        /// <summary>
        /// An undefined tag gives an empty array in this stub, whereas Unity throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => all.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
        public T GetComponentInParent<T>() where T : Component => gameObject.GetComponentInParent<T>();
        public T GetComponentInChildren<T>() where T : Component => gameObject.GetComponentInChildren<T>();
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);

        internal virtual Component Copy() => (Component)MemberwiseClone();
    }

    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        /// <summary>
        /// A new parent keeps the world position and rotation.
        /// </summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 worldPosition = position;
                Quaternion worldRotation = rotation;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        public Vector3 position
        {
            // There is no scale, so children are never scaled with their parent, unlike Unity.
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        /// <summary>
        /// Runs the routine at once up to its first yield; Engine.Step resumes it.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            Engine.Resume(new Engine.Routine { owner = this, body = routine });
        }

        internal override Component Copy()
        {
            var copy = (MonoBehaviour)base.Copy();
            copy.started = false;
            return copy;
        }
    }

    public class Animator : Component
    {
        Dictionary<string, bool> parameters = new Dictionary<string, bool>();

        /// <summary>
        /// A trigger stays true until it is set again, since no state machine consumes it as
        /// Unity's Animator does.
        /// </summary>
        public void SetTrigger(string name) { parameters[name] = true; }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) => parameters.GetValueOrDefault(name);

        internal override Component Copy()
        {
            var copy = (Animator)base.Copy();
            copy.parameters = new Dictionary<string, bool>();
            return copy;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public static class Time
    {
        internal static double now;
        public static float time => (float)now;
        public static float deltaTime { get; internal set; } = 0.02f;
        public static float timeScale { get; set; } = 1;
    }

    public enum KeyCode { Q = 113 }

    public static class Input
    {
        static Dictionary<string, float> held = new Dictionary<string, float>();
        internal static HashSet<string> pressed = new HashSet<string>();

        /// <summary>
        /// Holds these axes, buttons and keys (by KeyCode name) from the next frame on, until the
        /// next call; each counts as pressed on that first frame.
        /// </summary>
        public static void Hold(params (string name, float value)[] inputs)
        {
            held = new Dictionary<string, float>();
            foreach (var input in inputs) { held[input.name] = input.value; }
            pressed = new HashSet<string>(held.Keys);
        }

        public static float GetAxisRaw(string axisName) => held.GetValueOrDefault(axisName);
        public static bool GetButton(string buttonName) => held.ContainsKey(buttonName);
        public static bool GetButtonDown(string buttonName) => pressed.Contains(buttonName);
        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key.ToString());
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }

        // There is no renderer, so rays are not drawn.
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    /// <summary>
    /// The host's side of the engine: one call runs a frame, one clears the scene.
    /// </summary>
    public static class Engine
    {
        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public double resumeAt;
        }

        static readonly List<Routine> routines = new List<Routine>();
        internal static readonly List<GameObject> doomed = new List<GameObject>();

        /// <summary>
        /// One frame of 0.02 s times Time.timeScale: Start for new scripts, FixedUpdate, the
        /// physics step, Update, due coroutines, then the frame's Destroy calls.
        /// </summary>
        public static void Step()
        {
            Time.deltaTime = 0.02f * Time.timeScale;
            Time.now += Time.deltaTime;
            // Only Start, FixedUpdate, Update and the contact messages are called; Unity also
            // calls Awake, OnEnable, OnDisable and LateUpdate.
            foreach (MonoBehaviour script in Scripts(false))
            {
                script.started = true;
                Call(script, "Start");
            }
            // FixedUpdate runs exactly once per frame, whereas Unity runs it zero or more times
            // per frame, depending on the fixed timestep.
            foreach (MonoBehaviour script in Scripts(true)) { Call(script, "FixedUpdate"); }
            Physics2D.Step();
            foreach (MonoBehaviour script in Scripts(true)) { Call(script, "Update"); }
            foreach (Routine routine in routines.ToList())
            {
                // A routine on an inactive object waits and resumes once the object is active
                // again, whereas Unity stops it when the object is deactivated.
                if (routine.resumeAt <= Time.now + 1e-6 && routine.owner.gameObject.activeInHierarchy) { Resume(routine); }
            }
            foreach (GameObject gameObject in doomed) { Remove(gameObject); }
            doomed.Clear();
            Input.pressed.Clear();
        }

        public static void Reset()
        {
            GameObject.all.Clear();
            routines.Clear();
            doomed.Clear();
            Physics2D.contacts.Clear();
            Time.now = 0;
            Time.timeScale = 1;
            Input.Hold();
        }

        static List<MonoBehaviour> Scripts(bool started)
        {
            return GameObject.Active<MonoBehaviour>().Where(s => s.started == started).ToList();
        }

        // Scripts' messages are private methods found by name, as Unity finds them.
        internal static void Call(MonoBehaviour script, string message, params object[] args)
        {
            if (!script.gameObject.activeInHierarchy) { return; }
            MethodInfo method = script.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(script, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        internal static void Resume(Routine routine)
        {
            routines.Remove(routine);
            if (routine.body.MoveNext())
            {
                // Any yield other than WaitForSeconds waits one frame; a yielded IEnumerator does
                // not run as a nested routine, as it would in Unity.
                routine.resumeAt = Time.now + (routine.body.Current is WaitForSeconds wait ? wait.seconds : 0);
                routines.Add(routine);
            }
        }

        static void Remove(GameObject gameObject)
        {
            gameObject.transform.parent?.children.Remove(gameObject.transform);
            foreach (Transform child in gameObject.transform.children.ToList()) { Remove(child.gameObject); }
            GameObject.all.Remove(gameObject);
            routines.RemoveAll(r => r.owner.gameObject == gameObject);
        }
    }
}

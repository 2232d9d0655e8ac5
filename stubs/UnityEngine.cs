// Stand-in for the Unity engine: objects, components, the scene and the player loop, with only the
// members that the scripts in src/ call and the few that the host (example/) needs to run them.
// It is not Unity and draws nothing.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        private string objectName = string.Empty;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        private static bool alive(Object o) { return !(o is null) && !o.destroyed; }

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            if (!alive(a) || !alive(b))
            {
                return !alive(a) && !alive(b);
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return alive(o); }

        public override bool Equals(object other) { return ReferenceEquals(this, other); }

        public override int GetHashCode() { return base.GetHashCode(); }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        /// <summary>
        /// The rotation is ignored here, while Unity applies it to the copy.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = Engine.clone(original, null);
            copy.transform.position = position;
            return copy;
        }

        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            return Instantiate(original, parent, false);
        }

        public static GameObject Instantiate(GameObject original, Transform parent, bool worldPositionStays)
        {
            GameObject copy = Engine.clone(original, parent);
            if (worldPositionStays)
            {
                copy.transform.position = original.transform.position;
            }
            return copy;
        }

        // The object goes when the frame ends.
        public static void Destroy(Object obj)
        {
            Engine.doomed.Add(obj);
        }

        public static T FindObjectOfType<T>() where T : Component
        {
            return Engine.activeObjects().Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;

        public Transform transform { get; }

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            transform = attach(new Transform());
            if (inScene)
            {
                Engine.roots.Add(this);
            }
        }

        public bool activeSelf { get { return active; } }

        internal bool activeInHierarchy
        {
            get { return active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Only sets the flag; unlike Unity, it calls no OnEnable or OnDisable on the object's
        /// scripts.
        /// </summary>
        public void SetActive(bool value) { active = value; }

        internal T attach<T>(T component) where T : Component
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        /// <summary>
        /// Only attaches the component; unlike Unity, which calls Awake and OnEnable as a script is
        /// added, nothing runs until its Start in a later frame.
        /// </summary>
        public T AddComponent<T>() where T : Component, new() { return attach(new T()); }

        public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }

        // This object first, then its children in order, depth first.
        public T GetComponentInChildren<T>() where T : Component
        {
            T found = GetComponent<T>();
            foreach (Transform child in transform)
            {
                if (found == null)
                {
                    found = child.gameObject.GetComponentInChildren<T>();
                }
            }
            return found;
        }

        // Active objects of the scene only.
        public static GameObject Find(string name)
        {
            return Engine.activeObjects().FirstOrDefault(g => g.name == name);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }

        public T GetComponentInChildren<T>() where T : Component { return gameObject.GetComponentInChildren<T>(); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;

        public bool isActiveAndEnabled { get { return enabled && !destroyed && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
    }

    // Positions only: the parent's rotation and scale are not applied to its children.
    public class Transform : Component, IEnumerable
    {
        internal Transform parent;
        private readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Vector3 position
        {
            get { return parent is null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent is null ? value : value - parent.position; }
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position;
            detach();
            parent = newParent;
            if (parent is null)
            {
                Engine.roots.Add(gameObject);
            }
            else
            {
                parent.children.Add(this);
            }
            if (worldPositionStays)
            {
                position = world;
            }
        }

        internal void detach()
        {
            if (parent is null)
            {
                Engine.roots.Remove(gameObject);
            }
            else
            {
                parent.children.Remove(this);
            }
        }

        // The children, in order.
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
    }

    /// <summary>
    /// What Unity does around the scripts: the scene, its prefabs, the scene loads and the frames.
    /// The host registers the scenes and runs the frames.
    /// </summary>
    public static class Engine
    {
        public static readonly List<GameObject> roots = new List<GameObject>();
        public static readonly Dictionary<string, System.Action> scenes = new Dictionary<string, System.Action>();
        internal static readonly List<Object> doomed = new List<Object>();
        internal static string sceneToLoad;

        // Keeps the object out of the scene (not found, not updated) until it is instantiated.
        public static GameObject Prefab(GameObject obj)
        {
            roots.Remove(obj);
            return obj;
        }

        /// <summary>
        /// Starts each live, active and enabled script that has not started, hands the host's
        /// input, as Unity's event system does, then updates each script; objects made during the
        /// frame start in the next one. Destroys and a scene load happen when the frame ends.
        /// </summary>
        public static void Frame(float seconds, System.Action input)
        {
            Time.deltaTime = seconds;
            // Only Start and Update are called; Awake, OnEnable, LateUpdate and Unity's other
            // messages never run here.
            List<MonoBehaviour> scripts = activeObjects().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour script in scripts)
            {
                if (!script.started && script.isActiveAndEnabled)
                {
                    script.started = true;
                    call(script, "Start");
                }
            }
            input?.Invoke();
            foreach (MonoBehaviour script in scripts)
            {
                if (script.started && script.isActiveAndEnabled)
                {
                    call(script, "Update");
                }
            }

            foreach (Object obj in doomed)
            {
                destroy(obj);
            }
            doomed.Clear();

            if (sceneToLoad != null)
            {
                foreach (GameObject root in roots.ToList())
                {
                    destroy(root);
                }
                string scene = sceneToLoad;
                sceneToLoad = null;
                scenes[scene]();
            }
        }

        private static void call(MonoBehaviour script, string method)
        {
            // A Start written as an IEnumerator coroutine only returns its enumerator here,
            // unused, so its body never runs, while Unity runs it as a coroutine.
            MethodInfo m = script.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m != null)
            {
                m.Invoke(script, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
        }

        internal static List<GameObject> activeObjects()
        {
            List<GameObject> found = new List<GameObject>();
            foreach (GameObject root in roots)
            {
                collect(root, found);
            }
            return found;
        }

        private static void collect(GameObject obj, List<GameObject> found)
        {
            if (obj.activeSelf)
            {
                found.Add(obj);
                foreach (Transform child in obj.transform)
                {
                    collect(child.gameObject, found);
                }
            }
        }

        private static void destroy(Object obj)
        {
            if (obj is GameObject g)
            {
                g.transform.detach();
                markDestroyed(g);
            }
            else if (obj is Component c)
            {
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
        }

        private static void markDestroyed(GameObject obj)
        {
            obj.destroyed = true;
            obj.components.ForEach(c => c.destroyed = true);
            foreach (Transform child in obj.transform)
            {
                markDestroyed(child.gameObject);
            }
        }

        // A copy of the object with copies of its components and children. References inside the
        // copied tree point to the copies; the scripts have not started.
        internal static GameObject clone(GameObject original, Transform parent)
        {
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            GameObject copy = copyTree(original, copies);
            copy.name = original.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in copies)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    copyFields(pair.Key, pair.Value, copies);
                }
            }
            copy.transform.SetParent(parent, false);
            return copy;
        }

        private static GameObject copyTree(GameObject original, Dictionary<Object, Object> copies)
        {
            GameObject copy = new GameObject(original.name, false);
            copy.SetActive(original.activeSelf);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localScale = original.transform.localScale;
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            foreach (Component c in original.components.Where(c => !(c is Transform)))
            {
                copies[c] = copy.attach((Component)System.Activator.CreateInstance(c.GetType()));
            }
            foreach (Transform child in original.transform)
            {
                copyTree(child.gameObject, copies).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        // A script's copy is enabled and has not started.
        private static void copyFields(Object from, Object to, Dictionary<Object, Object> copies)
        {
            // Every field is copied, including private and unserialized ones, and a list is shared
            // with the original rather than copied. Unity's Instantiate copies through
            // serialization instead, so the copy gets its own list and unserialized fields are not
            // carried over.
            for (System.Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(from);
                    if (value is Object obj && copies.ContainsKey(obj))
                    {
                        value = copies[obj];
                    }
                    field.SetValue(to, value);
                }
            }
        }
    }
}

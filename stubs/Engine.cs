// Stand-in for the Unity engine: objects, components, the transform tree, the frame loop and scene
// loads, written from what the scripts in src/ and the console host call. Nothing is rendered.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        public override string ToString() => name;

        /// <summary>
        /// Copies the object with its children and components; references inside the copy point
        /// into the copy.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            if (original.destroyed)
                throw new ArgumentException("The object to instantiate has been destroyed.");
            var map = new Dictionary<Object, Object>();
            GameObject copy = Copy(original, parent, map);
            copy.name = original.name + "(Clone)";
            foreach (var component in map.Values.OfType<Component>())
            {
                for (Type type = component.GetType(); type != typeof(Object); type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object value = field.GetValue(component);
                        // Only fields holding a single Object or an array of them are remapped; a
                        // List of references still points at the originals, whereas Unity also
                        // remaps serialized lists.
                        if (value is Object target && map.TryGetValue(target, out var inCopy))
                            field.SetValue(component, inCopy);
                        else if (value is Object[] array)
                        {
                            var mapped = (Object[])array.Clone();
                            for (int i = 0; i < mapped.Length; i++)
                                if (mapped[i] != null && map.TryGetValue(mapped[i], out var item))
                                    mapped[i] = item;
                            field.SetValue(component, mapped);
                        }
                    }
                }
            }
            Engine.Wake(copy);
            return copy;
        }

        static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = (GameObject)original.MemberwiseClone();
            map[original] = copy;
            copy.components = new List<Component>();
            foreach (var component in original.components)
            {
                // MemberwiseClone copies every field, private and non-serialized ones included,
                // whereas Unity's Instantiate copies only serialized fields and leaves the rest at
                // their defaults.
                var clone = (Component)component.MemberwiseClone();
                if (clone is MonoBehaviour behaviour)
                    behaviour.awake = behaviour.started = false;
                map[component] = clone;
                copy.components.Add(clone);
            }
            copy.transform.children = new List<Transform>();
            copy.transform.SetParent(parent);
            Engine.Add(copy);
            foreach (var child in original.transform.children)
                Copy(child.gameObject, copy.transform, map);
            return copy;
        }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(GameObject obj) => Engine.Destroy(obj);

        public static void DontDestroyOnLoad(GameObject target) => target.kept = true;
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool kept;
        public int layer;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Add(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            Engine.Add(this);
        }

        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public Transform transform => (Transform)components[0];

        public void SetActive(bool value)
        {
            bool wasActive = activeInHierarchy;
            activeSelf = value;
            if (!wasActive && activeInHierarchy)
                Engine.Wake(this);
            if (wasActive && !activeInHierarchy)
                Engine.Sleep(this);
        }

        /// <summary>
        /// Fills the component's UnityEvent fields, as the engine's loading does; used while a scene
        /// is built, so the component wakes with the scene.
        /// </summary>
        public T AddComponent<T>() where T : Component, new() => (T)Add(new T());

        /// <summary>
        /// Unlike Unity's AddComponent, which calls Awake and OnEnable at once on an active object,
        /// adding here calls neither; only a later scene load, a SetActive from hidden to shown, or
        /// Instantiate wakes the component.
        /// </summary>
        Component Add(Component component)
        {
            component.gameObject = this;
            foreach (var field in component.GetType().GetFields().Where(f => f.FieldType == typeof(UnityEvent)))
                field.SetValue(component, field.GetValue(component) ?? new UnityEvent());
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        /// <summary>The object itself first, then its active children, depth first.</summary>
        public T GetComponentInChildren<T>()
        {
            T found = GetComponent<T>();
            foreach (var child in transform.children.Where(c => c.gameObject.activeInHierarchy))
                if (found == null)
                    found = child.gameObject.GetComponentInChildren<T>();
            return found;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool awake, started;

        public static void print(object message) => Debug.Log(message);
    }

    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;

        public Transform parent { get; private set; }
        public Vector3 position
        {
            // Position here is parent position plus local position, ignoring rotation and scale,
            // which Unity's Transform applies.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }
        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        /// <summary>Keeps the local position.</summary>
        public void SetParent(Transform parent)
        {
            // Unity's SetParent(parent) keeps the world position by default; this one keeps the
            // local position, so the world position moves with the new parent.
            this.parent?.children.Remove(this);
            this.parent = parent;
            parent?.children.Add(this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
    }

    /// <summary>
    /// The frame loop that the host drives: Start once before the first update, then FixedUpdate
    /// and Update for active objects; destroys and scene loads at the end of the frame.
    /// </summary>
    public static class Engine
    {
        static readonly List<GameObject> all = new List<GameObject>();
        static readonly List<GameObject> doomed = new List<GameObject>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static bool building;
        internal static string nextScene;

        public static IReadOnlyList<GameObject> objects => all;
        public static string scene { get; private set; }
        public static bool running { get; internal set; } = true;

        /// <summary>Registers the builder of a scene that SceneManager.LoadScene can load.</summary>
        public static void AddScene(string name, Action build) => scenes[name] = build;

        internal static void Add(GameObject go) => all.Add(go);

        internal static void Destroy(GameObject go) => doomed.Add(go);

        public static void Frame()
        {
            // FixedUpdate runs exactly once per frame here, while Unity runs it zero or more times
            // per frame on a fixed timestep; LateUpdate is never called, unlike in Unity.
            Run("Start");
            Run("FixedUpdate");
            Run("Update");
            if (nextScene != null)
                Load();
            foreach (var go in doomed)
            {
                go.transform.SetParent(null);
                Remove(go);
            }
            doomed.Clear();
            Run("Start");
        }

        static void Run(string message)
        {
            bool start = message == "Start";
            foreach (var behaviour in all.ToArray().SelectMany(go => go.GetComponents<MonoBehaviour>()))
            {
                if (!behaviour.awake || behaviour.started == start || !behaviour.gameObject.activeInHierarchy)
                    continue;
                behaviour.started = true;
                Call(behaviour, message);
            }
        }

        /// <summary>Drops every object not kept, builds the scene with its fields set, then wakes it.</summary>
        static void Load()
        {
            scene = nextScene;
            nextScene = null;
            foreach (var go in all.Where(go => go.transform.parent == null && !go.kept).ToArray())
                Remove(go);
            int first = all.Count;
            building = true;
            scenes[scene]();
            building = false;
            foreach (var go in all.Skip(first).Where(go => go.transform.parent == null).ToArray())
                Wake(go);
        }

        /// <summary>OnDisable while it was shown, then OnDestroy, for each awake component; then its children.</summary>
        static void Remove(GameObject go)
        {
            foreach (var behaviour in go.GetComponents<MonoBehaviour>().Where(b => b.awake))
            {
                if (go.activeInHierarchy)
                    Call(behaviour, "OnDisable");
                Call(behaviour, "OnDestroy");
            }
            go.destroyed = true;
            all.Remove(go);
            foreach (var child in go.transform.children)
                Remove(child.gameObject);
        }

        /// <summary>Awake once and OnEnable for each component of an object shown in the hierarchy, then its children.</summary>
        internal static void Wake(GameObject go)
        {
            if (building || !go.activeInHierarchy)
                return;
            foreach (var behaviour in go.GetComponents<MonoBehaviour>())
            {
                if (!behaviour.awake)
                {
                    behaviour.awake = true;
                    Call(behaviour, "Awake");
                }
                // An Awake that hides its object leaves the rest asleep until it is shown.
                if (!go.activeInHierarchy)
                    return;
                Call(behaviour, "OnEnable");
            }
            foreach (var child in go.transform.children.ToArray())
                Wake(child.gameObject);
        }

        /// <summary>OnDisable for each awake component of an object no longer shown, then its shown children.</summary>
        internal static void Sleep(GameObject go)
        {
            foreach (var behaviour in go.GetComponents<MonoBehaviour>().Where(b => b.awake))
                Call(behaviour, "OnDisable");
            foreach (var child in go.transform.children.Where(c => c.gameObject.activeSelf).ToArray())
                Sleep(child.gameObject);
        }

        static void Call(MonoBehaviour behaviour, string message)
        {
            try
            {
                behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }
    }
}

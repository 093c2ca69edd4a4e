// Stand-in for Unity's engine: its objects, components and the player loop that runs them.
// Only what the game's scripts and example/ call; no physics, rendering or editor.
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

        /// <summary>
        /// Only a null reference is false in this stub; Unity's operator also gives false for an
        /// object that has been destroyed.
        /// </summary>
        public static implicit operator bool(Object o) => !(o is null);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            GameObject copy = original.Copy(parent);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            copy.Awake();
            return copy;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public class Component : Object
    {
        internal bool started;
        public GameObject gameObject { get; internal set; }
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal Component CopyTo(GameObject owner)
        {
            // MemberwiseClone shares every reference field, so a list or array is the same object
            // in the original and the copy, and a reference to an object inside the copied
            // hierarchy still points at the original. Unity's Instantiate gives the copy its own
            // serialized lists and points such references at the clone.
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            copy.started = false;
            return copy;
        }
    }

    public class MonoBehaviour : Component { }

    public class Transform : Component, IEnumerable
    {
        Vector3 worldPosition;
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        /// <summary>
        /// Setting rotation turns only this transform; in Unity its children turn with it about the
        /// parent, while in this stub they keep their own rotation and position.
        /// </summary>
        public Quaternion rotation { get; set; }

        // Children keep their place relative to a transform that moves.
        public Vector3 position
        {
            get => worldPosition;
            set
            {
                foreach (Transform child in children)
                    child.position += value - worldPosition;
                worldPosition = value;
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
            }
        }
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal readonly bool prefab = Engine.makingPrefab;
        public Transform transform => (Transform)components[0];

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Attach(new Transform());
            if (!prefab)
                Engine.Scene.Add(this);
            foreach (Type type in components)
                AddComponent(type);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        Component AddComponent(Type type)
        {
            Component component = Attach((Component)Activator.CreateInstance(type));
            if (!prefab)
                Engine.Send(component, "Awake");
            return component;
        }
        Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        internal GameObject Copy(Transform parent)
        {
            GameObject copy = new GameObject(name);
            copy.transform.position = transform.position;
            copy.transform.rotation = transform.rotation;
            foreach (Component component in components.Skip(1))
                copy.Attach(component.CopyTo(copy));
            foreach (Transform child in transform)
                child.gameObject.Copy(copy.transform);
            copy.transform.parent = parent;
            return copy;
        }
        internal void Awake()
        {
            foreach (Component component in components.ToList())
                Engine.Send(component, "Awake");
            foreach (Transform child in transform)
                child.gameObject.Awake();
        }
    }

    // Not Unity's API: the engine's part that example/ and the tests drive (scenes, prefabs and frames).
    public static class Engine
    {
        internal static bool makingPrefab;
        public static readonly List<GameObject> Scene = new List<GameObject>();
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();

        // A GameObject that is an asset rather than in the running scene: it gets no messages, its copies do.
        public static GameObject Prefab(string name, params Type[] components)
        {
            makingPrefab = true;
            try { return new GameObject(name, components); }
            finally { makingPrefab = false; }
        }

        public static void Load(string sceneName)
        {
            Scene.Clear();
            Scenes[sceneName]();
        }

        // One frame: Start for the behaviours that haven't started, then Update for each; mouse presses last one frame.
        public static void Frame()
        {
            List<Component> behaviours = Scene.SelectMany(o => o.components).OfType<MonoBehaviour>().ToList<Component>();
            foreach (Component behaviour in behaviours.Where(b => !b.started))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            foreach (Component behaviour in behaviours)
                Send(behaviour, "Update");
            Input.buttonDown = Input.buttonUp = false;
        }

        internal static void Send(Component component, string message)
        {
            MethodInfo method = component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null)
                method.Invoke(component, null);
        }
    }
}

// Stand-in of the Unity engine for running the scripts here: the scene, its objects and components,
// messages called by name, and one call that steps a frame.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Copies only public instance fields, remaps references to the original's components onto
        /// their copies, and copies no children; Unity also copies serialized private fields and
        /// clones the whole hierarchy.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent = null)
        {
            GameObject clone = new GameObject(original.name + "(Clone)");
            clone.transform.position = position;
            clone.transform.localRotation = rotation;
            clone.transform.localScale = original.transform.localScale;
            clone.transform.SetParent(parent);

            Dictionary<Component, Component> copies = new Dictionary<Component, Component>();
            foreach (Component component in original.components)
            {
                copies[component] = clone.Attach((Component)Activator.CreateInstance(component.GetType()));
            }
            foreach (KeyValuePair<Component, Component> pair in copies)
            {
                foreach (FieldInfo field in pair.Key.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    object value = field.GetValue(pair.Key);
                    field.SetValue(pair.Value, value is Component named && copies.ContainsKey(named) ? copies[named] : value);
                }
            }
            foreach (Component component in clone.components)
            {
                clone.Load(component);
            }
            return clone;
        }

        /// <summary>
        /// Removes the object at once and sends only OnDisable; Unity defers destruction to the end
        /// of the frame and also sends OnDestroy.
        /// </summary>
        public static void Destroy(GameObject obj)
        {
            if (!GameObject.Scene.Remove(obj))
            {
                return;
            }
            obj.SendMessage("OnDisable");
            foreach (Transform child in obj.transform.children.ToArray())
            {
                Destroy(child.gameObject);
            }
            obj.transform.SetParent(null);
        }
    }

    public class GameObject : Object
    {
        // Every object made; one marked prefab is an asset: no messages, no frames.
        public static readonly List<GameObject> Scene = new List<GameObject>();

        public readonly Transform transform = new Transform();
        internal readonly List<Component> components = new List<Component>();
        public bool prefab;

        public GameObject(string name)
        {
            this.name = name;
            transform.gameObject = this;
            Scene.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = (T)Attach(new T());
            Load(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return default;
        }

        public void SendMessage(string methodName)
        {
            foreach (Component component in components.ToArray())
            {
                Call(component, methodName);
            }
        }

        /// <summary>
        /// Sends FixedUpdate exactly once per step, where Unity runs it zero or more times per
        /// frame on a fixed timestep.
        /// </summary>
        public static void StepFrame()
        {
            List<Component> all = new List<Component>();
            foreach (GameObject obj in Scene)
            {
                if (!obj.prefab)
                {
                    all.AddRange(obj.components);
                }
            }
            foreach (string message in new[] { "Start", "FixedUpdate", "Update" })
            {
                foreach (Component component in all)
                {
                    if (Scene.Contains(component.gameObject) && (message != "Start" || !component.started))
                    {
                        component.started = true;
                        Call(component, message);
                    }
                }
            }
        }

        internal Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        /// <summary>
        /// Sends OnValidate on every component add outside prefabs; in Unity it is an editor call
        /// made on load or on an inspector change.
        /// </summary>
        internal void Load(Component component)
        {
            if (!prefab)
            {
                Call(component, "Awake");
                Call(component, "OnEnable");
                Call(component, "OnValidate");
            }
        }

        static void Call(Component component, string methodName)
        {
            MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            try
            {
                method?.Invoke(component, null);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Throw(e.InnerException);
            }
        }
    }

    public class Component : Object
    {
        internal bool started;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>()
        {
            T found = GetComponent<T>();
            foreach (Transform child in transform.children)
            {
                if (found == null)
                {
                    found = child.GetComponentInChildren<T>();
                }
            }
            return found;
        }
    }

    public class MonoBehaviour : Component
    {
    }

    // A child's position and rotation are its own: nothing here reads one through its parent's.
    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        public readonly List<Transform> children = new List<Transform>();
        Transform parent;

        public Vector3 right => localRotation * new Vector3(1, 0, 0);
        public Vector3 forward => localRotation * new Vector3(0, 0, 1);

        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }

        public void Rotate(Vector3 eulers)
        {
            localRotation = localRotation * Quaternion.Euler(eulers.x, eulers.y, eulers.z);
        }
    }
}

// Stand-in for the Unity engine: objects, GameObject trees and components, as Unity keeps them.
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

        /// <summary>
        /// Clones a GameObject tree: names, active states and a fresh component of each type.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject;
            if (source == null)
            {
                // Other Object types throw here, unlike Unity, which also clones components and
                // assets.
                throw new NotSupportedException("This stand-in clones GameObjects only");
            }
            GameObject copy = source.CloneInto(null);
            copy.name = source.name + "(Clone)";
            return (T)(Object)copy;
        }

        /// <summary>
        /// No scene is ever unloaded here; the mark is kept as Unity keeps it.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            go.KeptOnLoad = true;
        }

        /// <summary>
        /// The first active object of type T among the behaviours that the frame loop runs.
        /// </summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            // Only MonoBehaviours are searched, so a Transform or other plain Component is never
            // found here, unlike Unity.
            return FrameLoop.Behaviours.Where(b => b.gameObject.activeInHierarchy).OfType<T>().FirstOrDefault();
        }
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();
        private bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)AddComponent(typeof(Transform));
        }

        internal bool KeptOnLoad { get; set; }

        public Transform transform { get; private set; }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            // Only the flag changes: no OnEnable or OnDisable is called, unlike Unity.
            active = value;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour != null)
            {
                FrameLoop.Behaviours.Add(behaviour);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        internal GameObject CloneInto(Transform parent)
        {
            GameObject copy = new GameObject(name);
            copy.active = active;
            copy.transform.SetParent(parent);
            foreach (Component component in components.Where(c => !(c is Transform)))
            {
                // Each cloned component is a fresh default instance, so field values are lost,
                // unlike Unity, which copies serialized fields into the clone.
                copy.AddComponent(component.GetType());
            }
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.CloneInto(copy.transform);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component
    {
        private readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }

        public Quaternion localRotation { get; set; } = new Quaternion(0, 0, 0, 1);

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>
        /// Follows a slash-separated path of child names, inactive children included.
        /// </summary>
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string childName in path.Split('/'))
            {
                current = current.children.Find(c => c.gameObject.name == childName);
                if (current == null)
                {
                    return null;
                }
            }
            return current;
        }

        internal void SetParent(Transform newParent)
        {
            if (parent != null)
            {
                parent.children.Remove(this);
            }
            parent = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
            }
        }
    }

    public class ScriptableObject : Object
    {
    }

    public class MonoBehaviour : Component
    {
        /// <summary>
        /// Coroutines here keep running when their object is deactivated, unlike Unity, which stops
        /// a behaviour's coroutines then.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            FrameLoop.StartRoutine(routine);
        }

        /// <summary>
        /// Starts the coroutine method of that name, public or not, with its one argument.
        /// </summary>
        public void StartCoroutine(string methodName, object value)
        {
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            FrameLoop.StartRoutine((IEnumerator)method.Invoke(this, new object[] { value }), this, methodName);
        }

        /// <summary>
        /// Stops the coroutines that this behaviour started by that name.
        /// </summary>
        public void StopCoroutine(string methodName)
        {
            FrameLoop.StopRoutines(this, methodName);
        }
    }
}

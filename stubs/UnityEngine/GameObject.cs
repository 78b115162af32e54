// Stand-in for Unity's engine API (UnityEngine.GameObject): only the members Landscape Builder calls, doing the real work on real data.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// An object of the scene: a Transform and the components added to it.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> componentList = new List<Component>();

        /// <summary>
        /// Creates the object in the scene with a Transform and the given components.
        /// </summary>
        public GameObject(string name = "New Game Object", params Type[] components)
        {
            this.name = name;
            transform = (Transform)AddComponent(typeof(Transform));
            foreach (Type type in components) { AddComponent(type); }
            scene.Add(this);
        }

        public Transform transform { get; private set; }

        public string tag { get; set; } = "Untagged";

        public int layer { get; set; }

        /// <summary>
        /// Adds a new component of the type (a Transform is never added twice).
        /// </summary>
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform) && transform != null) { return transform; }
            Component component = (Component)Activator.CreateInstance(componentType, true);
            component.gameObject = this;
            componentList.Add(component);
            return component;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type type) { return componentList.Find(type.IsInstanceOfType); }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public T[] GetComponents<T>() { return componentList.OfType<T>().ToArray(); }

        public Component GetComponentInChildren(Type type, bool includeInactive = false) { return GetComponentsInChildren(type, includeInactive).FirstOrDefault(); }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }

        /// <summary>
        /// The components of the type on this object and its descendants, depth first (every object is active here).
        /// </summary>
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            List<Component> found = new List<Component>();
            CollectComponents(type, found);
            return found.ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }

        void CollectComponents(Type type, List<Component> found)
        {
            found.AddRange(componentList.FindAll(type.IsInstanceOfType));
            for (int i = 0; i < transform.childCount; i++) { transform.GetChild(i).gameObject.CollectComponents(type, found); }
        }

        /// <summary>
        /// The first object of the scene with that name, or null.
        /// </summary>
        public static GameObject Find(string name) { return scene.Find(gameObject => gameObject.name == name); }

        /// <summary>
        /// The objects of the scene with that tag.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) { return scene.FindAll(gameObject => gameObject.tag == tag).ToArray(); }

        /// <summary>
        /// A primitive shape: an object with a MeshFilter, a MeshRenderer and a BoxCollider (no mesh is drawn here).
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            return new GameObject(type.ToString(), typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider));
        }
    }
}

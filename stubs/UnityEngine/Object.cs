// Stand-in for Unity's engine API (UnityEngine.Object): only the members Landscape Builder calls, doing the real work on real data.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Base class of everything the engine holds: compares equal to null once destroyed.
    /// </summary>
    public class Object
    {
        string objectName = "";
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public override bool Equals(object other) { return (other == null || other is Object) && this == (Object)other; }

        public override int GetHashCode() { return base.GetHashCode(); }

        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        public static bool operator ==(Object x, Object y) { return IsNull(x) ? IsNull(y) : ReferenceEquals(x, y); }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        static bool IsNull(Object obj) { return ReferenceEquals(obj, null) || obj.destroyed; }

        /// <summary>
        /// Destroys at once: a GameObject leaves the scene with its children and components, a Component leaves its GameObject.
        /// </summary>
        public static void DestroyImmediate(Object obj)
        {
            if (obj == null) { return; }
            GameObject gameObject = obj as GameObject;
            if (gameObject != null)
            {
                for (int i = gameObject.transform.childCount - 1; i >= 0; i--) { DestroyImmediate(gameObject.transform.GetChild(i).gameObject); }
                gameObject.transform.SetParent(null, false);
                GameObject.scene.Remove(gameObject);
                foreach (Component component in gameObject.componentList) { component.destroyed = true; }
            }
            else if (obj is Component) { ((Component)obj).gameObject.componentList.Remove((Component)obj); }
            obj.destroyed = true;
        }

        /// <summary>
        /// Clones a GameObject (or the GameObject of a Component) with its children, components and their field values, into the scene.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject gameObject = original as GameObject ?? (original as Component).gameObject;
            GameObject clone = CloneHierarchy(gameObject);
            clone.name = gameObject.name + "(Clone)";
            return (T)(original is GameObject ? clone : (Object)clone.componentList[gameObject.componentList.IndexOf(original as Component)]);
        }

        /// <summary>
        /// Clones as Instantiate(original) does, then places the clone at the world position and rotation.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T clone = Instantiate(original);
            Transform transform = (clone as GameObject)?.transform ?? (clone as Component).transform;
            transform.position = position;
            transform.rotation = rotation;
            return clone;
        }

        static GameObject CloneHierarchy(GameObject original)
        {
            GameObject clone = new GameObject(original.name) { tag = original.tag, layer = original.layer };
            clone.transform.localPosition = original.transform.localPosition;
            clone.transform.localRotation = original.transform.localRotation;
            clone.transform.localScale = original.transform.localScale;
            foreach (Component component in original.componentList)
            {
                if (component is Transform) { continue; }
                Component copy = (Component)component.MemberwiseClone();
                copy.gameObject = clone;
                foreach (FieldInfo field in copy.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    // serialized values that are not engine objects are copied, as Unity copies them; lists and arrays get their own copy
                    object value = field.GetValue(copy);
                    if (value is Array) { field.SetValue(copy, ((Array)value).Clone()); }
                    else if (value is IList) { field.SetValue(copy, Activator.CreateInstance(value.GetType(), value)); }
                    else if (value != null && !(value is Object) && !(value is string) && value.GetType().IsClass && value.GetType().IsSerializable)
                    {
                        field.SetValue(copy, typeof(object).GetMethod("MemberwiseClone", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(value, null));
                    }
                }
                clone.componentList.Add(copy);
            }
            for (int i = 0; i < original.transform.childCount; i++)
            {
                CloneHierarchy(original.transform.GetChild(i).gameObject).transform.SetParent(clone.transform, false);
            }
            return clone;
        }

        /// <summary>
        /// The first component of the type on a GameObject of the scene, or null.
        /// </summary>
        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject gameObject in GameObject.scene)
            {
                Component component = gameObject.GetComponent(type);
                if (component != null) { return component; }
            }
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
    }
}

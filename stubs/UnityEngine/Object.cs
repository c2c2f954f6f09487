// Stands in for the engine's UnityEngine.Object: names, lifetime (a destroyed object equals null), Instantiate and Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        private string objectName = string.Empty;

        internal Object CloneRaw() { return (Object)MemberwiseClone(); }

        public virtual string name { get { return objectName; } set { objectName = value; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }

        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        public override string ToString() { return name; }

        public static void Destroy(Object obj) { Engine.DestroyLater(obj); }

        /// <summary>
        /// The delay t is ignored and the object is destroyed exactly as with Destroy(obj); Unity
        /// waits t seconds first.
        /// </summary>
        public static void Destroy(Object obj, float t) { Engine.DestroyLater(obj); }

        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

        public static Object Instantiate(Object original)
        {
            if (IsNull(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go)
                return GameObject.CloneHierarchy(go);
            if (original is Component c)
            {
                GameObject clone = GameObject.CloneHierarchy(c.gameObject);
                int index = c.gameObject.components.IndexOf(c);
                return clone.components[index];
            }
            Object copy = original.CloneRaw();
            copy.name = original.name + "(Clone)";
            return copy;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject go in Engine.gameObjects)
            {
                if (!go.activeInHierarchy) continue;
                if (go is T t) found.Add(t);
                foreach (Component c in go.components)
                    if (c is T tc) found.Add(tc);
            }
            return found.ToArray();
        }
    }
}

// Stands in for the engine's GameObject: components, the active state with its callbacks, tags and cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformComponent;
        internal bool isAsset;
        private bool active = true;

        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transformComponent = new Transform();
            Attach(transformComponent);
            Engine.gameObjects.Add(this);
            foreach (Type t in components)
                AddComponent(t);
        }

        public Transform transform { get { return transformComponent; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }

        /// <summary>Active itself and through all its parents, assets included.</summary>
        internal bool activeChain
        {
            get
            {
                Transform p = transformComponent.parent;
                return active && (p == null || p.gameObject.activeChain);
            }
        }

        internal bool inAsset
        {
            get
            {
                Transform p = transformComponent.parent;
                return isAsset || (p != null && p.gameObject.inAsset);
            }
        }

        public bool activeInHierarchy { get { return !destroyed && activeChain && !inAsset; } }

        public bool CompareTag(string t) { return tag == t; }

        void Attach(Component c)
        {
            c.gameObjectRef = this;
            components.Add(c);
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            Engine.ActivityChanged(this, was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in req.types)
                    if (t != null && GetComponent(t) == null) AddComponent(t);
            if (type == typeof(RectTransform) && !(transformComponent is RectTransform))
            {
                RectTransform rect = new RectTransform();
                rect.CopyFrom(transformComponent);
                rect.gameObjectRef = this;
                components[components.IndexOf(transformComponent)] = rect;
                transformComponent = rect;
                return rect;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (activeInHierarchy && c is Behaviour b)
                Engine.Activate(b);
            return c;
        }

        public T GetComponent<T>() { foreach (Component c in components) if (c is T t && !c.destroyed) return t; return default(T); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components) if (c is T t && !c.destroyed) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> list, bool includeInactive)
        {
            if (!includeInactive && !go.activeChain) return;
            list.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transformComponent.children)
                Collect(child.gameObject, list, includeInactive);
        }

        /// <summary>
        /// Inactive objects are searched as well, unlike Unity, whose GetComponentInParent without
        /// includeInactive returns components only on active objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transformComponent; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindWithTag(string tag)
        {
            foreach (GameObject go in Engine.gameObjects)
                if (go.tag == tag && go.activeInHierarchy) return go;
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }

        /// <summary>
        /// The whole name is compared, so a path such as "Parent/Child" matches nothing here,
        /// unlike Unity, which walks the hierarchy along such a path.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.gameObjects)
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        /// <summary>
        /// Clones a hierarchy with its components; references that pointed inside the original point at the
        /// clone's counterparts. The clone is a live scene object: Awake and OnEnable run when it is active.
        /// </summary>
        internal static GameObject CloneHierarchy(GameObject original)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject root = CloneObject(original, null, map);
            root.name = original.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Value is Component c)
                {
                    RemapFields(c, map);
                    c.AfterClone((Component)pair.Key);
                }
            if (root.activeInHierarchy)
                Engine.ActivityChanged(root, false);
            return root;
        }

        static GameObject CloneObject(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name);
            go.active = source.active;
            go.tag = source.tag;
            go.layer = source.layer;
            go.components.Clear();
            map[source] = go;
            foreach (Component c in source.components)
            {
                if (c.destroyed) continue;
                Component copy = c is Transform t ? t.CloneTransform() : (Component)c.CloneRaw();
                copy.gameObjectRef = go;
                if (copy is Behaviour b) b.ResetEngineState();
                go.components.Add(copy);
                if (copy is Transform ct) go.transformComponent = ct;
                map[c] = copy;
            }
            if (parent != null) go.transformComponent.SetParentRaw(parent);
            foreach (Transform child in source.transformComponent.children.ToArray())
                CloneObject(child.gameObject, go.transformComponent, map);
            return go;
        }

        static void RemapFields(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != null && t.Assembly != typeof(Component).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Only single references and arrays are remapped here. A List of engine
                    // objects keeps pointing into the original, unlike Unity, which remaps
                    // references inside serialized lists as well.
                    object value = f.GetValue(c);
                    if (value is Object o)
                    {
                        if (map.TryGetValue(o, out Object mapped)) f.SetValue(c, mapped);
                    }
                    else if (value is Array array && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()))
                    {
                        Array copy = (Array)array.Clone();
                        for (int i = 0; i < copy.Length; i++)
                            if (copy.GetValue(i) is Object e && map.TryGetValue(e, out Object m)) copy.SetValue(m, i);
                        f.SetValue(c, copy);
                    }
                }
            }
        }
    }
}

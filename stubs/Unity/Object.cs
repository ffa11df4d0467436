// Stand-in for Unity's Object, GameObject and component base classes (not Unity's code): only what the game's scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using StandIn;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; } = "";

        public override string ToString()
        {
            return name;
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source;
            if (original is GameObject go)
            {
                source = go;
            }
            else if (original is Component c)
            {
                source = c.gameObject;
            }
            else
            {
                // Anything other than a GameObject or a Component throws here, while Unity's
                // Instantiate also copies other Objects such as ScriptableObjects.
                throw new ArgumentException("Instantiate: only GameObjects and Components can be copied");
            }

            var map = new Dictionary<Object, Object>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject copy = CloneTree(source, null, map, pairs);
            copy.name = source.name + "(Clone)";
            foreach (var pair in pairs)
            {
                CopyFields(pair.Key, pair.Value, map);
            }

            // The root stays inactive until parented, then wakes like a new object.
            copy.transform.SetParent(parent, false);
            copy.SetActive(source.activeSelf);
            return (T)map[original];
        }

        public static T FindFirstObjectByType<T>() where T : Object
        {
            foreach (GameObject go in Engine.Objects)
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.Components)
                {
                    if (c is T found)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        static GameObject CloneTree(GameObject src, Transform parentCopy, Dictionary<Object, Object> map,
            List<KeyValuePair<Component, Component>> pairs)
        {
            var dst = new GameObject(src.name);
            dst.active = parentCopy != null && src.activeSelf;
            if (parentCopy != null)
            {
                dst.transform.Link(parentCopy);
            }
            var st = (RectTransform)src.transform;
            var dt = (RectTransform)dst.transform;
            dt.localPosition = st.localPosition;
            dt.localScale = st.localScale;
            dt.sizeDelta = st.sizeDelta;
            dt.pivot = st.pivot;
            map[src] = dst;
            map[st] = dt;
            foreach (Component c in src.Components)
            {
                if (c == st)
                {
                    continue;
                }
                Component cc = dst.AddSilently(c.GetType());
                map[c] = cc;
                pairs.Add(new KeyValuePair<Component, Component>(c, cc));
            }
            for (int i = 0; i < st.childCount; i++)
            {
                CloneTree(st.GetChild(i).gameObject, dt, map, pairs);
            }
            return dst;
        }

        // Copies every instance field declared below Component, remapping in-hierarchy references.
        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            // Every instance field, private or not, is copied. Unity's Instantiate copies only
            // serialized fields and leaves the others at their initial values.
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (System.Type t = src.GetType(); t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(flags))
                {
                    f.SetValue(dst, Remap(f.GetValue(src), map));
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value == null)
            {
                return null;
            }
            if (value is IStandInEvent)
            {
                return Activator.CreateInstance(value.GetType());
            }
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object copy) ? copy : o;
            }
            if (value is Array array)
            {
                var a = (Array)array.Clone();
                for (int i = 0; i < a.Length; i++)
                {
                    if (a.GetValue(i) is Object)
                    {
                        a.SetValue(Remap(a.GetValue(i), map), i);
                    }
                }
                return a;
            }
            System.Type type = value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    list.Add(item is Object ? Remap(item, map) : item);
                }
                return list;
            }
            // Other reference values, such as instances of plain classes, are shared by original
            // and copy. Unity gives a serializable class field its own copy in the clone.
            return value;
        }
    }

    public class GameObject : Object
    {
        readonly List<Component> components = new List<Component>();
        internal bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            // Every GameObject here gets a RectTransform, which CloneTree's casts rely on; in
            // Unity a new GameObject gets a plain Transform.
            transform = new RectTransform();
            AddSilently(transform);
            Engine.Register(this);
        }

        public Transform transform { get; }
        public IReadOnlyList<Component> Components => components;
        public bool activeSelf => active;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    if (!t.gameObject.active)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            active = value;
            Engine.OnHierarchyChange(this, was);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(System.Type type)
        {
            Component c = AddSilently(type);
            if (c is MonoBehaviour && activeInHierarchy)
            {
                Engine.WakeComponent((MonoBehaviour)c);
            }
            return c;
        }

        internal Component AddSilently(System.Type type)
        {
            return AddSilently((Component)Activator.CreateInstance(type, true));
        }

        internal Component AddSilently(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb)
            {
                Engine.Register(mb);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found)
                {
                    return found;
                }
            }
            return default;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            Collect(this, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> found)
        {
            foreach (Component c in go.components)
            {
                if (c is T t)
                {
                    found.Add(t);
                }
            }
            for (int i = 0; i < go.transform.childCount; i++)
            {
                GameObject child = go.transform.GetChild(i).gameObject;
                if (child.active)
                {
                    Collect(child, found);
                }
            }
        }
    }

    public class Component : Object
    {
        // Engine bookkeeping (never copied by Instantiate).
        internal bool awoken;
        internal bool enabledActive;
        internal bool started;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name
        {
            get { return gameObject != null ? gameObject.name : base.name; }
            set
            {
                if (gameObject != null)
                {
                    gameObject.name = value;
                }
                else
                {
                    base.name = value;
                }
            }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public bool TryGetComponent<T>(out T component)
        {
            return gameObject.TryGetComponent(out component);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return gameObject.GetComponentsInChildren<T>();
        }
    }

    /// <summary>
    /// This stub's Behaviour has no enabled property, unlike Unity's.
    /// </summary>
    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class ScriptableObject : Object
    {
        public ScriptableObject()
        {
        }

        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            return new T();
        }
    }
}

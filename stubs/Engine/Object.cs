// Stand-in for the Unity engine's Object, GameObject and ScriptableObject: names, the scene's object
// registry, components, activation with its life-cycle messages, destruction and cloning.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using StandIn;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string objectName;

        public virtual string name { get => objectName; set => objectName = value; }

        // A destroyed object equals null, as in the engine.
        static bool Dead(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// A GameObject is destroyed at once here, where Unity defers it to the end of the frame;
        /// any other object is only flagged, so a destroyed component stays attached and gets no
        /// OnDisable or OnDestroy.
        /// </summary>
        public static void Destroy(Object o)
        {
            if (o is GameObject g)
                g.DestroyNow();
            else if (o is not null)
                o.destroyed = true;
        }

        public static void DontDestroyOnLoad(GameObject g) => g.keep = true;

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>();
            GameObject clone = original.Clone(null, map);
            clone.name = original.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component c && c is not Transform)
                    GameObject.CopyFields(c, (Component)pair.Value, map);
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            // The clone starts like a new object.
            clone.SetActive(true);
            return clone;
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only the constructor runs here; Unity also sends Awake and OnEnable to a new
        /// ScriptableObject.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }

    public sealed class GameObject : Object
    {
        internal static List<GameObject> all = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        internal bool keep;
        bool active = true;
        public string tag = "Untagged";
        public int layer;
        public Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            all.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public static GameObject Find(string name) => all.FirstOrDefault(g => g.activeInHierarchy && g.name == name);
        /// <summary>
        /// Any tag is accepted here, and one with no match gives null; Unity throws for a tag that
        /// is not defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => all.FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => all.Where(g => g.activeInHierarchy && g.tag == tag).ToArray();

        // The components of type T on every object active in the hierarchy.
        internal static List<T> ActiveComponents<T>() => all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToList();

        public T AddComponent<T>() where T : Component
        {
            if (typeof(Transform).IsAssignableFrom(typeof(T)))
            {
                // A RectTransform takes the place of the plain Transform.
                var rt = (T)Activator.CreateInstance(typeof(T), true);
                (rt as Transform).Replace(transform);
                return rt;
            }
            var c = (T)Activator.CreateInstance(typeof(T), true);
            Attach(c);
            if (activeInHierarchy && c is MonoBehaviour m)
                m.Activate();
            return c;
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy)
                return default;
            T found = GetComponent<T>();
            for (int i = 0; found == null && i < transform.childCount; i++)
                found = transform.GetChild(i).gameObject.GetComponentInChildren<T>();
            return found;
        }

        public void SetActive(bool value)
        {
            if (value == active)
                return;
            bool before = activeInHierarchy;
            active = value;
            if (before != activeInHierarchy)
                HierarchyChanged(activeInHierarchy);
        }

        void HierarchyChanged(bool nowActive)
        {
            foreach (var m in components.OfType<MonoBehaviour>().ToList())
            {
                if (destroyed)
                    return;
                if (nowActive)
                    m.Activate();
                else
                    m.Deactivate();
            }
            foreach (var child in transform.children.ToList())
                if (child.gameObject.active)
                    child.gameObject.HierarchyChanged(nowActive);
        }

        // Calls the method, public or private, on each behaviour of this object.
        public void SendMessage(string methodName, object value = null)
        {
            // A method that no behaviour has is skipped silently here, while Unity's SendMessage
            // logs an error by default.
            foreach (var m in components.OfType<MonoBehaviour>().ToList())
                m.Message(methodName, value);
        }

        internal void DestroyNow()
        {
            if (destroyed)
                return;
            foreach (var child in transform.children.ToList())
                child.gameObject.DestroyNow();
            if (activeInHierarchy)
                HierarchyChanged(false);
            foreach (var m in components.OfType<MonoBehaviour>().Where(m => m.awoken).ToList())
                m.Message("OnDestroy");
            destroyed = true;
            foreach (var c in components)
                c.destroyed = true;
            transform.SetParent(null);
            all.Remove(this);
        }

        internal GameObject Clone(Transform parent, Dictionary<Object, Object> map)
        {
            var g = new GameObject(name) { tag = tag, layer = layer, active = false };
            map[this] = g;
            map[transform] = g.transform;
            CopyFields(transform, g.transform, map);
            g.transform.SetParent(parent);
            foreach (var c in components.Where(c => c is not Transform))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                g.Attach(copy);
                map[c] = copy;
            }
            foreach (var child in transform.children)
                child.gameObject.Clone(g.transform, map);
            // The root stays inactive until its fields are copied.
            g.active = parent != null && active;
            return g;
        }

        // Copies the inspector's fields; references into the cloned hierarchy point at the clone.
        internal static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Private fields without a serialization attribute are copied too, whereas
                    // Unity's Instantiate copies only the fields it serializes.
                    if (f.IsNotSerialized)
                        continue;
                    object v = f.GetValue(from);
                    if (v is Object o && map.TryGetValue(o, out var mapped))
                        v = mapped;
                    f.SetValue(to, v);
                }
        }
    }
}

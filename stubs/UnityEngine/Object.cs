// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// Behaviour, MonoBehaviour and the inspector attributes). Only the members that the game's
// scripts and the host call; the frames themselves are run by Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string _name = "";
        internal bool _destroyed;

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        // Unity's null rule: a destroyed object compares equal to null and tests false.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a._destroyed;
            bool bNull = b is null || b._destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => o != null;

        public override bool Equals(object other) => other is Object o && this == o;

        public override int GetHashCode() => base.GetHashCode();

        public override string ToString() => name;

        /// <summary>
        /// Carried out at the end of the frame: the object, its children and their components go.
        /// </summary>
        public static void Destroy(Object obj)
        {
            // Only a GameObject is queued; a Component passed here is left in place, unlike Unity,
            // which destroys a component given to Destroy and removes it from its GameObject.
            if (obj is GameObject go) Engine.QueueDestroy(go);
        }

        /// <summary>
        /// Copies the object with its children and components, repoints references inside the
        /// copied hierarchy at the copies and puts the clone at the root.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>();
            Engine.Hold();
            GameObject copy = CloneTree(original, null, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component source && !(source is Transform))
                {
                    CopyFields(source, (Component)pair.Value, map);
                }
            }
            copy.name = original.name + "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            Engine.Release(copy);
            return copy;
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform ? typeof(RectTransform) : null);
            copy._activeSelf = source._activeSelf;
            copy.tag = source.tag;
            copy.layer = source.layer;
            map[source] = copy;
            map[source.transform] = copy.transform;
            if (parent != null) copy.transform.SetParent(parent, false);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component component in source._components)
            {
                if (component is Transform) continue;
                var clone = (Component)Activator.CreateInstance(component.GetType());
                copy.Attach(clone);
                map[component] = clone;
            }
            foreach (Transform child in source.transform)
            {
                CloneTree(child.gameObject, copy.transform, map);
            }
            return copy;
        }

        private static void CopyFields(Component source, Component target, Dictionary<Object, Object> map)
        {
            for (Type type = source.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
            {
                // Every instance field is copied, public or private and with or without
                // SerializeField, unlike Unity, whose Instantiate copies only serialized fields
                // and leaves the others at their initial values.
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(source);
                    if (value is Object reference && map.TryGetValue(reference, out Object copy)) value = copy;
                    field.SetValue(target, value);
                }
            }
            if (source is Behaviour behaviour) ((Behaviour)target)._enabled = behaviour._enabled;
        }

        public static T FindFirstObjectByType<T>() where T : Object
        {
            foreach (GameObject go in Engine.Live())
            {
                if (!go.activeInHierarchy) continue;
                T found = go.GetComponent<T>();
                if (found != null) return found;
            }
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;

        public Transform transform { get; }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public GameObject(string name) : this(name, (Type)null) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0;
            transform = rect ? new RectTransform() : new Transform();
            Attach(transform);
            Engine.Register(this);
            if (components == null) return;
            foreach (Type type in components)
            {
                if (type != null && type != typeof(RectTransform)) AddComponent(type);
            }
        }

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy =>
            !_destroyed && _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            Engine.Switched(this, _activeSelf);
            _activeSelf = value;
            Engine.Refresh(this);
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            _components.Add(component);
            if (component is MonoBehaviour behaviour) Engine.Register(behaviour);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(require.m_Type0) == null) AddComponent(require.m_Type0);
            }
            var component = (Component)Activator.CreateInstance(type);
            Attach(component);
            Engine.Refresh(this);
            return component;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component component in _components)
            {
                if (type.IsInstanceOfType(component)) return component;
            }
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in _components)
            {
                if (component is T found) return found;
            }
            return default;
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (Component component in _components)
            {
                if (component is T match) found.Add(match);
            }
            return found.ToArray();
        }

        /// <summary>
        /// Searches this object and its children depth first, skipping inactive objects.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            T[] found = GetComponentsInChildren<T>();
            return found.Length > 0 ? found[0] : default;
        }

        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            foreach (GameObject go in Subtree())
            {
                if (go.activeInHierarchy) found.AddRange(go.GetComponents<T>());
            }
            return found.ToArray();
        }

        /// <summary>
        /// This object and every child below it, active or not, depth first.
        /// </summary>
        internal GameObject[] Subtree()
        {
            var all = new List<GameObject> { this };
            foreach (Transform child in transform) all.AddRange(child.gameObject.Subtree());
            return all.ToArray();
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.Live())
            {
                if (go.activeInHierarchy && go.name == name) return go;
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Engine.Live())
            {
                if (go.activeInHierarchy && go.tag == tag) return go;
            }
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour behaviour) Engine.RefreshBehaviour(behaviour);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken;
        internal bool _onEnabled;
        internal bool _started;

        /// <summary>
        /// The routine starts even when the GameObject is inactive, unlike Unity, which refuses to
        /// start a coroutine on an inactive GameObject and logs an error.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void Invoke(string methodName, float time) => Engine.Invoke(this, methodName, time);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    /// <summary>
    /// This attribute and Tooltip, TextArea and Range below drop their constructor arguments,
    /// unlike Unity's, which keep them in public fields such as header, tooltip, min and max.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextAreaAttribute : Attribute
    {
        public TextAreaAttribute(int minLines, int maxLines) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type m_Type0;

        /// <summary>
        /// Only one required type is taken, unlike Unity's RequireComponent, which also has
        /// constructors for two and three types, stored in m_Type1 and m_Type2.
        /// </summary>
        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }
}

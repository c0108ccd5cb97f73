// Stand-in for the Unity engine (plain): objects, components and the scene's object list.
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
        /// Destroy acts at once here: a GameObject leaves the scene list, is unparented and takes
        /// its children with it, while Unity defers destruction to the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go)
                go.Remove();
            else if (obj is Component component)
                component.gameObject.Components.Remove(component);
        }

        public static void DestroyImmediate(Object obj) => Destroy(obj);

        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object =>
            GameObject.Active().SelectMany(go => go.Components).OfType<T>().ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        /// <summary>
        /// Runs the whole iterator to its end inside this call and ignores what it yields; Unity
        /// steps a coroutine across frames and returns a Coroutine.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            while (routine.MoveNext())
            {
            }
        }
    }

    public class GameObject : Object
    {
        private static readonly List<GameObject> Scene = new List<GameObject>();
        internal readonly List<Component> Components = new List<Component>();
        private readonly List<Component> _asleep = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            Attach(new Transform());
            Scene.Add(this);
        }

        public bool activeSelf { get; private set; } = true;
        public string tag { get; set; } = "Untagged";
        public Transform transform => (Transform) Components[0];

        internal static IEnumerable<GameObject> Active() => Scene.Where(go => go.activeSelf).ToList();

        /// <summary>Components added while the object was inactive wake when it is first activated.</summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            if (!value) return;
            foreach (var component in _asleep.ToList())
                Call(component, "Awake", null);
            _asleep.Clear();
        }

        public T AddComponent<T>() where T : Component => (T) AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component) Activator.CreateInstance(type);
            if (component is Transform transform)
            {
                transform.Take(this.transform);
                Components[0] = transform;
                transform.gameObject = this;
            }
            else
                Attach(component);
            if (activeSelf)
                Call(component, "Awake", null);
            else
                _asleep.Add(component);
            return component;
        }

        public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// A component without the method is skipped silently; Unity's default SendMessage logs an
        /// error when no receiver is found.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (var component in Components.ToList())
                Call(component, methodName, value);
        }

        /// <summary>
        /// A tag that is not defined gives null here, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Active().FirstOrDefault(go => go.tag == tag);

        internal void Remove()
        {
            Scene.Remove(this);
            transform.parent = null;
            foreach (var child in transform.Children.ToList())
                child.gameObject.Remove();
        }

        private void Attach(Component component)
        {
            component.gameObject = this;
            Components.Add(component);
        }

        private static void Call(Component component, string methodName, object value)
        {
            var method = component.GetType().GetMethod(methodName,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null)
                method.Invoke(component, method.GetParameters().Length == 0 ? null : new[] {value});
        }
    }

    public class Transform : Component
    {
        private Transform _parent;
        internal readonly List<Transform> Children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

        public Vector3 position
        {
            // Parents add only their position; Unity also applies the parent's rotation and scale.
            get => _parent == null ? localPosition : _parent.position + localPosition;
            set => localPosition = _parent == null ? value : value - _parent.position;
        }

        public Transform parent
        {
            get => _parent;
            set
            {
                var world = position;
                _parent?.Children.Remove(this);
                _parent = value;
                _parent?.Children.Add(this);
                position = world;
            }
        }

        public void SetAsLastSibling()
        {
            if (_parent == null) return;
            _parent.Children.Remove(this);
            _parent.Children.Add(this);
        }

        internal void Take(Transform other)
        {
            parent = other.parent;
            other.parent = null;
            localPosition = other.localPosition;
            localScale = other.localScale;
            foreach (var child in other.Children.ToList())
                child.parent = this;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
    }

    public class Collider : Component
    {
    }

    public class Canvas : MonoBehaviour
    {
    }

    public class ParticleSystem : Component
    {
        public void Play(bool withChildren) => Debug.Log("[ParticleSystem] " + name + " plays");
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite {name = texture.name};
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }
}

// Stand-in for the Unity engine's object model: objects, game objects, components and transforms.
// No drawing and no physics: it keeps the hierarchy, the active state and the messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] private string objectName;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        // Unity's fake null: a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return o != null;
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && destroyed;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Gives the bare name, where Unity's ToString adds the type in parentheses after the name.
        /// </summary>
        public override string ToString()
        {
            return name;
        }

        public static Object Instantiate(Object original)
        {
            return Engine.Clone(original, null);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Engine.Clone(original, parent);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Engine.Clone(original, parent);
        }

        public static void Destroy(Object obj)
        {
            Engine.DestroyLater(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            Engine.DestroyNow(obj);
        }

        /// <summary>
        /// The cast accepts only a GameObject, so passing a component throws InvalidCastException;
        /// Unity instead keeps that component's game object.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            Engine.Kept.Add((GameObject)target);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return Engine.ActiveComponents<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.ActiveComponents<T>().ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> components = new List<Component>();
        public string tag = "Untagged";
        internal bool active = true;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Transform t = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            Attach(t);
            Engine.Roots.Add(this);
            foreach (Type type in components.Where(c => c != typeof(RectTransform) && c != typeof(Transform)))
            {
                AddComponent(type);
            }
        }

        // A clone's object, placed by Instantiate.
        internal GameObject(string name, Transform t)
        {
            this.name = name;
            Attach(t);
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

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
            get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            active = value;
            Engine.ActiveChanged(this, was);
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            Attach(c);
            Engine.Added(c);
            return c;
        }

        public void SendMessage(string methodName)
        {
            foreach (Component c in components.ToArray())
            {
                Engine.Send(c, methodName);
            }
        }

        /// <summary>
        /// Matches only the exact name, whereas Unity also reads a name containing slashes as a
        /// path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            return Engine.ActiveObjects().FirstOrDefault(g => g.name == name);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return Engine.ActiveObjects().FirstOrDefault(g => g.tag == tag);
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        [NonSerialized] internal bool awoken;

        public GameObject gameObject
        {
            get { return go; }
            internal set { go = value; }
        }

        public Transform transform
        {
            get { return go.transform; }
        }

        public override string name
        {
            get { return go.name; }
            set { go.name = value; }
        }

        public string tag
        {
            get { return go.tag; }
            set { go.tag = value; }
        }

        public T GetComponent<T>()
        {
            return go.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentsInChildren<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return Engine.Tree(go).Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.GetComponent<T>();
                if (c != null && t.gameObject.activeInHierarchy)
                {
                    return c;
                }
            }
            return default(T);
        }
    }

    public class Behaviour : Component
    {
        internal bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value)
                {
                    return;
                }
                isEnabled = value;
                if (go != null && go.activeInHierarchy && awoken)
                {
                    Engine.Send(this, value ? "OnEnable" : "OnDisable");
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool started;

        public Coroutine StartCoroutine(System.Collections.IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }

        public void StopAllCoroutines()
        {
            Engine.StopCoroutines(this);
        }
    }

    public class Transform : Component
    {
        [NonSerialized] internal Transform parentTransform;
        [NonSerialized] internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Vector3 localEulerAngles;

        /// <summary>
        /// Adds up the parents' positions only: unlike Unity, the parents' rotation and scale are
        /// ignored.
        /// </summary>
        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value); }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetParent(Transform newParent)
        {
            SetParent(newParent, true);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            bool was = go.activeInHierarchy;
            Vector3 world = position;
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            else
            {
                Engine.Roots.Remove(go);
            }
            parentTransform = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
            }
            else
            {
                Engine.Roots.Add(go);
            }
            if (worldPositionStays)
            {
                position = world;
            }
            Engine.ActiveChanged(go, was);
        }

        /// <summary>
        /// Adds to the stored angles, whereas Unity composes rotations about the object's own axes,
        /// so the resulting angles can differ once more than one axis turns.
        /// </summary>
        public void Rotate(Vector3 eulers)
        {
            localEulerAngles += eulers;
        }

        /// <summary>
        /// Moves along the world axes, while Unity's one-argument Translate moves along the
        /// object's own rotated axes.
        /// </summary>
        public void Translate(Vector3 translation)
        {
            position += translation;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
        /// <summary>
        /// A plain field here, whereas in Unity offsetMax is derived from the anchors and size, and
        /// setting it resizes the rect.
        /// </summary>
        public Vector2 offsetMax;
    }
}

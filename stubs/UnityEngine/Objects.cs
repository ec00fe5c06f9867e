// A plain stand-in for the Unity engine: objects, components, behaviours, coroutines and transforms,
// written from the calls the game's scripts and the example make. It is not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        static int lastInstanceId;
        readonly int instanceId = ++lastInstanceId;
        internal bool isDestroyed;

        public string name = string.Empty;

        public int GetInstanceID() { return instanceId; }

        public static GameObject Instantiate(GameObject original)
        {
            return SceneManager.Copy(original, null);
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            return SceneManager.Copy(original, g => { g.transform.position = position; g.transform.rotation = rotation; });
        }

        /// <summary>
        /// Destroys a GameObject with its children at the end of the frame in which t seconds of game time
        /// have passed.
        /// </summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj is GameObject g) { SceneManager.Destroy(g, t); }
        }

        /// <summary>
        /// Every live component of that type on an active object of the scene, in the order they were made.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Component
        {
            return SceneManager.Live<T>().ToArray();
        }

        // A destroyed Object equals null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.isDestroyed;
            bool bNull = ReferenceEquals(b, null) || b.isDestroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override int GetHashCode() { return instanceId; }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isPrefab;
        bool active = true;

        public int layer;
        public Transform transform { get; private set; }

        /// <summary>
        /// A new object at the scene's root; typeof(RectTransform) among the components gives it a
        /// RectTransform in place of its Transform.
        /// </summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            Attach(transform);
            foreach (Type type in components)
            {
                if (type != typeof(RectTransform)) { AddComponent(type); }
            }
        }

        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get { return active && (transform.parentTransform == null || transform.parentTransform.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            bool wasActive = activeInHierarchy;
            active = value;
            if (wasActive && !activeInHierarchy) { SceneManager.Deactivate(this); }
            if (!wasActive && activeInHierarchy) { SceneManager.Wake(this); }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component component = Attach((Component)Activator.CreateInstance(type));
            SceneManager.Wake(this);
            return component;
        }

        internal Component Attach(Component component)
        {
            component.owner = this;
            components.Add(component);
            SceneManager.Register(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found) { return found; }
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            T[] found = GetComponentsInChildren<T>();
            return found.Length > 0 ? found[0] : default(T);
        }

        /// <summary>
        /// The components of this object and of its children, depth first, leaving out inactive objects.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            Collect(found);
            return found.ToArray();
        }

        void Collect<T>(List<T> found)
        {
            if (!activeInHierarchy) { return; }
            foreach (Component c in components)
            {
                if (c is T t) { found.Add(t); }
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Collect(found);
            }
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, enableSent, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { owner = this, routine = routine };
            SceneManager.coroutines.Add(coroutine);
            SceneManager.Resume(coroutine);
            return coroutine;
        }

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            return StartCoroutine((IEnumerator)SceneManager.FindMethod(GetType(), methodName).Invoke(this, new[] { value }));
        }

        /// <summary>
        /// Stops every coroutine of this behaviour, the one running now too: it is not resumed after its yield.
        /// </summary>
        public void StopAllCoroutines()
        {
            foreach (Coroutine c in SceneManager.coroutines)
            {
                if (ReferenceEquals(c.owner, this)) { c.stopped = true; }
            }
            SceneManager.coroutines.RemoveAll(c => c.stopped);
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool stopped;
        internal int yieldFrame;
        internal double resumeAt;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
            set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        Vector3 lossyScale
        {
            get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
        }

        public Vector3 up { get { return rotation * Vector3.up; } }

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        /// <summary>
        /// Moves by the translation taken in this object's own axes.
        /// </summary>
        public void Translate(Vector3 translation)
        {
            position = position + rotation * translation;
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;

            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);

            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                localScale = Divide(worldScale, newParent == null ? Vector3.one : newParent.lossyScale);
            }
        }

        Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = localPosition + localRotation * Vector3.Scale(localScale, point);
            return parentTransform == null ? p : parentTransform.TransformPoint(p);
        }

        Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = parentTransform == null ? point : parentTransform.InverseTransformPoint(point);
            return Divide(Quaternion.Inverse(localRotation) * (p - localPosition), localScale);
        }

        static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
        }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// The rect's size; the rect is centred on the pivot.
        /// </summary>
        public Vector2 sizeDelta;
        public Vector2 offsetMin;
        public Vector2 offsetMax;

        public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }

        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public enum Axis { Horizontal, Vertical }

        /// <summary>
        /// Sets the rect's width or height; the stand-in has no anchors, so that is its size.
        /// </summary>
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal) { sizeDelta.x = size; } else { sizeDelta.y = size; }
        }
    }
}

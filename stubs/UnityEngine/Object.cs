// Stand-in for the Unity engine's objects: game objects, components, behaviours and transforms.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public string name { get; set; }

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b) => ReferenceEquals(Alive(a), Alive(b));
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o && this == o;
        public override int GetHashCode() => base.GetHashCode();
        static Object Alive(Object o) => o is null || o.destroyed ? null : o;

        /// <summary>Marks the object and its children; they leave the scene at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            // Unity also destroys a lone component; here anything but a GameObject throws
            // InvalidCastException.
            foreach (var t in ((GameObject)obj).transform.SelfAndDescendants())
                t.gameObject.destroyed = true;
        }

        /// <summary>Copies the object with its children and components; the copy is active.</summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent = null)
        {
            var copy = Copy(original, parent);
            copy.name = original.name + "(Clone)";
            // Unity gives an inactive clone of an inactive original; this stub always activates
            // the copy.
            copy.SetActive(true);
            // The rotation argument is ignored; Unity applies it to the copy.
            copy.transform.position = position;
            return copy;
        }

        static GameObject Copy(GameObject original, Transform parent)
        {
            var copy = (GameObject)original.MemberwiseClone();
            copy.components = original.components.Select(c =>
            {
                // A memberwise copy shares the original's reference fields, while Unity redirects
                // references to objects inside the copied hierarchy to their copies.
                var component = (Component)c.MemberwiseClone();
                component.gameObject = copy;
                return component;
            }).ToList();
            copy.transform.children = new List<Transform>();
            copy.transform.parent = parent;
            GameObject.all.Add(copy);
            foreach (var child in original.transform.children)
                Copy(child.gameObject, copy.transform);
            return copy;
        }

        /// <summary>The components of type T on the active objects of the scene.</summary>
        public static T[] FindObjectsOfType<T>() =>
            GameObject.all.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
    }

    public class GameObject : Object
    {
        /// <summary>The objects of the current scene, in the order they were made.</summary>
        internal static List<GameObject> all = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            all.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Only the flag changes; Unity also calls OnEnable or OnDisable on the scripts.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        /// <summary>A transform (a RectTransform) replaces the object's own.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            if (component is Transform)
                components[0] = component;
            else
                components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>Self first, then the children depth first; inactive ones included.</summary>
        public T GetComponentInChildren<T>() =>
            transform.SelfAndDescendants().SelectMany(t => t.gameObject.components.OfType<T>()).FirstOrDefault();

        /// <summary>
        /// Matches whole names only; Unity's Find also accepts a path of parent and child names.
        /// </summary>
        public static GameObject Find(string name) =>
            all.FirstOrDefault(g => !g.destroyed && g.activeInHierarchy && g.name == name);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public void StartCoroutine(IEnumerator routine) => PlayerLoop.StartCoroutine(this, routine);

        public static void print(object message) => System.Console.WriteLine(message);
    }

    /// <summary>World position = parent's world position + local position × parent's scale; rotation is stored, never applied.</summary>
    public class Transform : Component
    {
        Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Vector3 localEulerAngles;

        public Transform parent
        {
            get => parentTransform;
            // Local position is kept, so the world position moves; Unity's parent setter keeps the
            // world position instead.
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        internal Vector3 lossyScale => parent is null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        public Vector3 position
        {
            get => parent is null ? localPosition : parent.TransformPoint(localPosition);
            set
            {
                if (parent is null)
                    localPosition = value;
                else
                {
                    Vector3 offset = value - parent.position, scale = parent.lossyScale;
                    localPosition = new Vector3(offset.x / scale.x, offset.y / scale.y, offset.z / scale.z);
                }
            }
        }

        public Vector3 TransformPoint(Vector3 point) => position + Vector3.Scale(point, lossyScale);

        public void Rotate(float x, float y, float z) => localEulerAngles += new Vector3(x, y, z);

        internal IEnumerable<Transform> SelfAndDescendants() => children.SelectMany(c => c.SelfAndDescendants()).Prepend(this);
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        public Vector2 sizeDelta;

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal)
                sizeDelta.x = size;
            else
                sizeDelta.y = size;
        }
    }
}

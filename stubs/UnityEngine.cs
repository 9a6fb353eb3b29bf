// Stand-in for the Unity engine, which is not on these machines and is not rebuilt: a plain object
// model with only the members the project and its example call. Nothing is rendered.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static readonly List<Object> pendingDestroy = new List<Object>();
        bool destroyed;

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            // The rotation argument is ignored and the original's children are not copied in this
            // stub, unlike Unity's Instantiate, which applies the rotation and copies the whole
            // hierarchy.
            return original.CopyAt(position);
        }

        /// <summary>
        /// As in the engine, the object is destroyed only at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            pendingDestroy.Add(obj);
        }

        /// <summary>
        /// Called by the example at the end of each frame: destroyed objects leave their parents and
        /// compare equal to null from then on.
        /// </summary>
        public static void EndFrame()
        {
            foreach (Object obj in pendingDestroy)
            {
                obj.destroyed = true;
                if (obj is GameObject gameObject)
                    gameObject.transform.parent = null;
            }
            pendingDestroy.Clear();
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();
    }

    public class Component : Object
    {
        GameObject owner;

        public GameObject gameObject { get => owner; internal set => owner = value; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

        internal Component CopyFor(GameObject copyOwner)
        {
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = copyOwner;
            return copy;
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        public bool enabled { get => isEnabled; set => isEnabled = value; }
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class GameObject : Object
    {
        readonly List<Component> components = new List<Component>();
        readonly Transform ownTransform = new Transform();
        string objectName;

        public GameObject(string name)
        {
            objectName = name;
            ownTransform.gameObject = this;
        }

        public string name => objectName;
        public Transform transform => ownTransform;

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }
        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// A new object at the position, without parent or children, with its own copy of each
        /// component.
        /// </summary>
        internal GameObject CopyAt(Vector3 position)
        {
            // The copy keeps the original's name here, whereas Unity's Instantiate adds a
            // "(Clone)" suffix; the tests compare a mob's name with its prefab's.
            GameObject copy = new GameObject(name);
            copy.transform.position = position;
            copy.components.AddRange(components.Select(component => component.CopyFor(copy)));
            return copy;
        }
    }

    /// <summary>
    /// Positions are world positions; a parent only groups its ordered children.
    /// </summary>
    public class Transform : Component
    {
        readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        Vector3 worldPosition;

        public Vector3 position { get => worldPosition; set => worldPosition = value; }
        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }
        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];
        public void DetachChildren()
        {
            foreach (Transform child in children)
                child.parentTransform = null;
            children.Clear();
        }
    }

    public class Camera : Behaviour
    {
        Rect viewRect = new Rect(new Vector2(0, 0), new Vector2(1, 1));
        float size = 5;

        public Rect rect { get => viewRect; set => viewRect = value; }
        public float orthographicSize { get => size; set => size = value; }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(Vector2 position, Vector2 size)
        {
            x = position.x;
            y = position.y;
            width = size.x;
            height = size.y;
        }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public static class Mathf
    {
        public const float Deg2Rad = (float)(System.Math.PI / 180);

        public static float Sin(float f) => (float)System.Math.Sin(f);
        public static float Cos(float f) => (float)System.Math.Cos(f);
    }

    public static class Time
    {
        /// <summary>
        /// Unity's Time.time is read-only and advanced by the engine; here it is a plain settable
        /// value that moves only when the example or a test sets it.
        /// </summary>
        static float currentTime;

        /// <summary>
        /// Seconds since the scene started; the example advances it each frame.
        /// </summary>
        public static float time { get => currentTime; set => currentTime = value; }
    }

    public static class Debug
    {
        public static void Log(object message) => System.Console.WriteLine(message);
    }

    public static class Random
    {
        static readonly System.Random generator = new System.Random();

        /// <summary>
        /// The maximum is excluded.
        /// </summary>
        public static int Range(int minInclusive, int maxExclusive) => generator.Next(minInclusive, maxExclusive);
        /// <summary>
        /// The maximum is never returned here, as NextDouble stays below 1, whereas Unity's float
        /// Range includes it.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)generator.NextDouble() * (maxInclusive - minInclusive);
    }
}

// Stand-in for Unity's object model. Destroy takes effect at the end of the frame; a Transform
// turns its children about the y axis only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
#pragma warning disable 660, 661
    public class Object
    {
        internal const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public string name;
        internal bool destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>
        /// Destroying a component only marks it: it stays in its GameObject's list and
        /// FindObjectsOfType still returns it, where Unity removes it.
        /// </summary>
        public static void Destroy(Object o) => Engine.doomed.Add(o);

        public static T[] FindObjectsOfType<T>() where T : Component =>
            Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

        // Clones the original's GameObject with its children and components; references inside the
        // hierarchy, lists of them too, are pointed at the clones.
        public static T Instantiate<T>(T original) where T : Object
        {
            var root = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, object>();
            foreach (var t in root.transform.GetComponentsInChildren<Transform>())
            {
                map[t.gameObject] = t.gameObject.MemberwiseClone();
                foreach (var c in t.gameObject.components)
                {
                    map[c] = c.MemberwiseClone();
                }
            }
            foreach (var clone in map.Values)
            {
                for (var type = clone.GetType(); type != typeof(object); type = type.BaseType)
                {
                    foreach (var f in type.GetFields(All))
                    {
                        f.SetValue(clone, Remap(f.GetValue(clone), map));
                    }
                }
                if (clone is GameObject g)
                {
                    Engine.objects.Add(g);
                }
                if (clone is MonoBehaviour b)
                {
                    // Clones get Awake and Start at the next Engine.Frame; Unity calls Awake
                    // during Instantiate when the clone is active.
                    b.awoken = b.started = false;
                }
            }
            var copy = (GameObject)map[root];
            copy.name += "(Clone)";
            copy.transform.parent = null;
            return (T)map[original];
        }

        static object Remap(object value, Dictionary<Object, object> map)
        {
            var type = value?.GetType();
            if (value is Object o && map.TryGetValue(o, out var clone))
            {
                return clone;
            }
            if (value is IList list && type.IsGenericType && typeof(Object).IsAssignableFrom(type.GetGenericArguments()[0]))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list)
                {
                    copy.Add(Remap(item, map));
                }
                return copy;
            }
            return value;
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new();
        bool active = true;
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public Transform transform { get; private set; }

        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => active = value;

        /// <summary>
        /// Awake and Start wait for the next Engine.Frame, while Unity calls Awake inside
        /// AddComponent on an active object.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T[] GetComponentsInChildren<T>()
        {
            var found = gameObject.components.OfType<T>().ToList();
            foreach (Transform child in transform)
            {
                found.AddRange(child.GetComponentsInChildren<T>());
            }
            return found.ToArray();
        }
    }

    public class Transform : Component, IEnumerable
    {
        Transform up;
        List<Transform> children = new();
        public Vector3 localPosition;
        public Vector3 localEulerAngles;

        public Transform parent
        {
            get { return up; }
            set
            {
                up?.children.Remove(this);
                up = value;
                up?.children.Add(this);
            }
        }

        float yaw => (up == null ? 0 : up.yaw) + localEulerAngles.y;

        public Vector3 position
        {
            get { return up == null ? localPosition : up.position + Turn(localPosition, up.yaw); }
            set { localPosition = up == null ? value : Turn(value - up.position, -up.yaw); }
        }

        // A turn of deg degrees about y, clockwise seen from above as in Unity.
        static Vector3 Turn(Vector3 v, float deg)
        {
            double r = deg * Math.PI / 180, c = Math.Cos(r), s = Math.Sin(r);
            return new Vector3((float)(v.x * c + v.z * s), v.y, (float)(v.z * c - v.x * s));
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));

        public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(i => i.owner == this && i.method == methodName);

        // The first step runs now; each yield return null resumes in the next frame.
        public void StartCoroutine(string methodName)
        {
            var routine = (IEnumerator)GetType().GetMethod(methodName, All).Invoke(this, null);
            if (routine.MoveNext())
            {
                Engine.routines.Add((this, routine));
            }
        }
    }
}

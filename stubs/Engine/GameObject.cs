// Stands in for the Unity engine: GameObject and Transform (every Transform is a RectTransform).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool active = true, keep, asset;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            Attach(new RectTransform());
            EngineHost.objects.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        internal bool Live { get { return !gone && !dying && (transform.parent == null || transform.parent.gameObject.Live); } }
        internal bool IsAsset { get { return transform.root.gameObject.asset; } }

        public void SetActive(bool value)
        {
            active = value;
            EngineHost.Wake(this);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T t) return t;
            return default(T);
        }

        public T AddComponent<T>() where T : Component
        {
            var c = (T)Activator.CreateInstance(typeof(T), true);
            Attach(c);
            EngineHost.Wake(this);
            return c;
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        /// <summary>
        /// A method that no component has is skipped silently here, while Unity's default
        /// SendMessage logs an error when there is no receiver.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component c in components.ToArray()) EngineHost.Send(c, methodName, value);
        }

        public void SendMessageUpwards(string methodName, object value = null)
        {
            for (Transform t = transform; t != null; t = t.parent) t.gameObject.SendMessage(methodName, value);
        }

        // A name, or a path whose first part names an active object and whose rest is found under it.
        public static GameObject Find(string name)
        {
            string[] p = name.TrimStart('/').Split(new[] { '/' }, 2);
            foreach (GameObject g in EngineHost.Active())
            {
                if (g.name != p[0]) continue;
                Transform t = p.Length == 1 ? g.transform : g.transform.Find(p[1]);
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent { get { return _parent; } }
        public Transform root { get { return _parent == null ? this : _parent.root; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        // World = parent's world + local: no rotation or scale in between.
        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.position + localPosition; }
            set { localPosition = _parent == null ? value : value - _parent.position; }
        }

        /// <summary>
        /// The point is offset by the world position only, while Unity also applies the transform's
        /// rotation and scale.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p) { return position + p; }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 world = position;
            Link(p);
            if (worldPositionStays) position = world;
            EngineHost.Wake(gameObject);
        }

        internal void Link(Transform p)
        {
            if (_parent != null) _parent.children.Remove(this);
            _parent = p;
            if (p != null) p.children.Add(this);
        }

        // Each part of the path names a direct child, active or not.
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string n in path.Split('/'))
                if ((t = t.children.FirstOrDefault(c => c.name == n)) == null) return null;
            return t;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 anchoredPosition
        {
            // This is the same as localPosition, ignoring anchors and pivot, while Unity measures
            // it from the anchors.
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
        /// <summary>
        /// The pivot is always taken as the centre here, while Unity places the rect by the
        /// RectTransform's pivot.
        /// </summary>
        public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }
    }
}

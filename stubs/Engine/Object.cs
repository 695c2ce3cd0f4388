// Stands in for the Unity engine: Object (null-like when destroyed, Instantiate, Destroy), Component, Behaviour, MonoBehaviour, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        internal bool gone, dying;
        string _name = "";
        public virtual string name { get { return _name; } set { _name = value; } }
        public override string ToString() { return name; }

        static bool Null(Object o) { return ReferenceEquals(o, null) || o.gone; }
        public static bool operator ==(Object a, Object b) { return Null(a) || Null(b) ? Null(a) && Null(b) : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !Null(o); }

        public static void Destroy(Object obj, float t = 0f) { EngineHost.Destroy(obj, t); }
        public static void DestroyObject(Object obj, float t = 0f) { EngineHost.Destroy(obj, t); }
        public static void DestroyImmediate(Object obj) { EngineHost.Kill(obj); }
        public static void DontDestroyOnLoad(Object target) { Owner(target).transform.root.gameObject.keep = true; }
        public static T[] FindObjectsOfType<T>() where T : Object { return EngineHost.Active().SelectMany(g => g.components).OfType<T>().ToArray(); }
        static GameObject Owner(Object o) { return o as GameObject ?? ((Component)o).gameObject; }

        public static T Instantiate<T>(T original) where T : Object { return Instantiate(original, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(Owner(original), map);
            copy.name += "(Clone)";
            foreach (var kv in map)
                if (kv.Key is Component)
                    for (Type t = kv.Key.GetType(); t != typeof(Component); t = t.BaseType)
                        foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                            if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && Kept(f.FieldType))
                                f.SetValue(kv.Value, Copy(f.GetValue(kv.Key), map));
            if (parent != null) copy.transform.Link(parent);
            EngineHost.Wake(copy);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject g, Dictionary<Object, Object> map)
        {
            var n = new GameObject(g.name) { active = g.active };
            map[g] = n;
            map[g.transform] = n.transform;
            foreach (Component c in g.components.Skip(1))
            {
                var k = (Component)Activator.CreateInstance(c.GetType(), true);
                n.Attach(k);
                map[c] = k;
            }
            foreach (Transform t in g.transform) CopyTree(t.gameObject, map).transform.Link(n.transform);
            return n;
        }

        // What a Unity copy carries over: plain values, object references, arrays and UnityEvents' persistent calls.
        static bool Kept(Type t)
        {
            // List fields and fields of [Serializable] classes are not copied here, while Unity's
            // copy carries them over.
            return t.IsValueType || t == typeof(string) || t.IsArray || typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t);
        }

        static object Copy(object v, Dictionary<Object, Object> map)
        {
            Object o = v as Object;
            if (!ReferenceEquals(o, null)) return map.TryGetValue(o, out Object c) ? c : o;
            if (v is Array a)
            {
                a = (Array)a.Clone();
                for (int i = 0; i < a.Length; i++) a.SetValue(Copy(a.GetValue(i), map), i);
                return a;
            }
            if (v is UnityEventBase e) return e.Copy(x => Copy(x, map));
            return v;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public void SendMessageUpwards(string methodName, object value = null) { gameObject.SendMessageUpwards(methodName, value); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public static void print(object message) { Console.WriteLine(message); }
        public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartRoutine(this, routine); }
        public void Invoke(string methodName, float time) { StartCoroutine(Later(methodName, time)); }

        IEnumerator Later(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            // When the named method is missing this does nothing, while Unity logs an error for an
            // Invoke that cannot be called.
            EngineHost.Send(this, methodName, null);
        }
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForEndOfFrame : YieldInstruction { }

    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal Coroutine wait;
        internal double wake;
        internal int frame;
        internal bool endOfFrame, done;
    }
}

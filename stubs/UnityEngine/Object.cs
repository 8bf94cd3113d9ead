// Stand-in for UnityEngine.Object: names, "destroyed == null" semantics, Destroy, Instantiate, FindObjectsOfType.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        string objName;
        internal bool destroyed;

        public virtual string name { get => objName; set => objName = value; }

        static bool Alive(Object o) => (object)o != null && !o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = (object)a == null, bn = (object)b == null;
            if (an && bn) return true;
            if (an) return !b.IsAlive;
            if (bn) return !a.IsAlive;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => (object)o != null && o.IsAlive;
        internal virtual bool IsAlive => !destroyed;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !IsAlive;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => $"{name} ({GetType().FullName})";
        internal Object CloneRaw() => (Object)MemberwiseClone();

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) { if (Alive(obj)) Engine.ScheduleDestroy(obj, t); }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // As in Unity, only a root object is kept; for an object under another the call does nothing.
            if (go != null && go.transform.parent == null) go.dontDestroy = true;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiator.Clone(original, null, false, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
            => (T)Instantiator.Clone(original, parent, worldPositionStays, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
            => (T)Instantiator.Clone(original, parent, true, (position, rotation));
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => (T)Instantiator.Clone(original, null, true, (position, rotation));
        public static Object Instantiate(Object original) => Instantiator.Clone(original, null, false, null);

        public static Object[] FindObjectsOfType(Type type) => Engine.LiveObjects(type).ToArray();
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.LiveObjects(typeof(T)).Cast<T>().ToArray();
        public static T FindObjectOfType<T>() where T : Object => (T)Engine.LiveObjects(typeof(T)).FirstOrDefault();
    }

    public class MissingReferenceException : Exception { public MissingReferenceException(string message) : base(message) { } }

    // Blank asset objects (no data beyond what the code reads).
    public class TextAsset : Object
    {
        public TextAsset() { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; internal set; } = "";
        /// <summary>
        /// These bytes are the UTF-8 encoding of text, not the stored bytes Unity returns, so
        /// binary content does not come back unchanged.
        /// </summary>
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(text);
    }
    /// <summary>
    /// A Material carries no data here, unlike Unity's, which holds a shader and its properties.
    /// </summary>
    public class Material : Object { }
}

// Stand-in for Unity's Component, Behaviour, MonoBehaviour, Transform and RectTransform (hierarchy and plain layout state).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get => destroyed ? throw Missing() : go; internal set => go = value; }
        public Transform transform => gameObject.transform;
        MissingReferenceException Missing() => new MissingReferenceException($"The object of type '{GetType().Name}' has been destroyed but you are still trying to access it.");
        public override string name { get => go?.name; set => gameObject.name = value; }
        internal override bool IsAlive => !destroyed && go != null && !go.destroyed;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            void Walk(Transform t)
            {
                if (!includeInactive && !t.gameObject.ActiveChain) return;
                list.AddRange(t.gameObject.GetComponents<T>());
                foreach (Transform c in t.children.ToList()) Walk(c);
            }
            Walk(transform);
            return list.ToArray();
        }
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
                if (t.gameObject.ActiveChain || t == transform) { T c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
            return default;
        }
    }

    public class Behaviour : Component
    {
        bool enabledValue = true;
        internal bool awoken, enabledState, started;
        public bool enabled
        {
            get => enabledValue;
            set { if (enabledValue == value) return; enabledValue = value; if (gameObject != null) Engine.Refresh(this); }
        }
        public bool isActiveAndEnabled => enabledValue && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Coroutine.Start(this, routine);
        public void StopCoroutine(IEnumerator routine) => Coroutine.Stop(this, routine);
        public void StopCoroutine(Coroutine routine) => routine?.Finish();
        public void StopAllCoroutines() => Coroutine.StopAll(this);
        public static void print(object message) => Debug.Log(message);
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();
        Vector3 localPos, localSc = Vector3.one;
        Quaternion localRot = Quaternion.identity;

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public Transform root { get { Transform t = this; while (t.parentT != null) t = t.parentT; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public Vector3 localPosition { get => localPos; set => localPos = value; }
        /// <summary>
        /// Position adds only the parent's world position to localPosition. It ignores the parent's
        /// rotation and scale, so a rotated or scaled parent gives other values than Unity, which
        /// applies the parent's full transform.
        /// </summary>
        public Vector3 position
        {
            get => parentT == null ? localPos : parentT.position + localPos;
            set => localPos = parentT == null ? value : value - parentT.position;
        }
        public Vector3 localScale { get => localSc; set => localSc = value; }
        public Quaternion localRotation { get => localRot; set => localRot = value; }
        public Quaternion rotation
        {
            get => parentT == null ? localRot : parentT.rotation * localRot;
            set { var p = parentT == null ? Quaternion.identity : parentT.rotation; localRot = new Quaternion(-p.x, -p.y, -p.z, p.w) * value; }
        }
        public Vector3 localEulerAngles { get => localRot.eulerAngles; set => localRot = Quaternion.Euler(value); }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        /// <summary>
        /// Translate adds the vector straight to localPosition, ignoring this transform's own
        /// rotation. Unity's default Space.Self moves along the object's local axes, so the two
        /// agree only when this object and its parents have identity rotation and scale.
        /// </summary>
        public void Translate(Vector3 translation) => localPos += translation;
        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));
        public void Rotate(Vector3 eulers) => localRot = localRot * Quaternion.Euler(eulers);
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.gameObject.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 wp = position; Quaternion wr = rotation;
            Attach(p);
            if (worldPositionStays) { position = wp; rotation = wr; }
            Engine.Refresh(gameObject);
        }
        internal void Attach(Transform p, int index = -1)
        {
            if (parentT != null) parentT.children.Remove(this); else Engine.roots.Remove(gameObject);
            parentT = p;
            if (p != null)
            {
                p.children.Insert(index < 0 ? p.children.Count : index, this);
                if (p.gameObject.inWorld != gameObject.inWorld) Engine.SetInWorld(gameObject, p.gameObject.inWorld);
            }
            else if (gameObject.inWorld) Engine.roots.Add(gameObject);
        }
        List<Transform> Siblings => parentT != null ? parentT.children : null;
        /// <summary>
        /// A transform with no parent returns here unchanged, so root objects cannot be reordered
        /// in this stub. In Unity, SetSiblingIndex on a root object changes its order among the
        /// scene's roots.
        /// </summary>
        public void SetSiblingIndex(int index)
        {
            var s = Siblings; if (s == null) return;
            s.Remove(this); s.Insert(Math.Clamp(index, 0, s.Count), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
    }

    // Every GameObject's transform is a RectTransform. Positions ignore anchors: anchoredPosition is localPosition's x/y.
    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), pivot = new Vector2(0.5f, 0.5f), sizeDelta = new Vector2(100, 100);
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
        Vector2 ParentSize => parentT is RectTransform p ? p.rect.size : new Vector2(Screen.width, Screen.height);
        public Rect rect
        {
            get
            {
                Vector2 ps = ParentSize;
                float w = ps.x * (anchorMax.x - anchorMin.x) + sizeDelta.x, h = ps.y * (anchorMax.y - anchorMin.y) + sizeDelta.y;
                return new Rect(-pivot.x * w, -pivot.y * h, w, h);
            }
        }
        public Vector2 offsetMin
        {
            get => anchoredPosition - new Vector2(sizeDelta.x * pivot.x, sizeDelta.y * pivot.y);
            set
            {
                Vector2 d = value - offsetMin;
                sizeDelta -= d;
                anchoredPosition += new Vector2(d.x * (1 - pivot.x), d.y * (1 - pivot.y));
            }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + new Vector2(sizeDelta.x * (1 - pivot.x), sizeDelta.y * (1 - pivot.y));
            set
            {
                Vector2 d = value - offsetMax;
                sizeDelta += d;
                anchoredPosition += new Vector2(d.x * pivot.x, d.y * pivot.y);
            }
        }
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 ps = ParentSize;
            if (axis == Axis.Horizontal) sizeDelta.x = size - ps.x * (anchorMax.x - anchorMin.x);
            else sizeDelta.y = size - ps.y * (anchorMax.y - anchorMin.y);
        }
    }
}

// Engine stand-in: Transform and RectTransform (real hierarchy and transform math).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        Vector3 localPos = Vector3.zero;
        Quaternion localRot = Quaternion.identity;
        Vector3 localScl = Vector3.one;

        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Vector3 localScale { get => localScl; set => localScl = value; }

        public Vector3 position
        {
            get => parent == null ? localPos : parent.TransformPoint(localPos);
            set => localPos = parent == null ? value : parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRot : parent.rotation * localRot;
            set => localRot = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parent == null ? localScl : Vector3.Scale(parent.lossyScale, localScl);
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 q = localPos + localRot * Vector3.Scale(localScl, p);
            return parent == null ? q : parent.TransformPoint(q);
        }

        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 q = parent == null ? p : parent.InverseTransformPoint(p);
            return Divide(Quaternion.Inverse(localRot) * (q - localPos), localScl);
        }


        static Vector3 Divide(Vector3 v, Vector3 s) => new Vector3(s.x == 0f ? 0f : v.x / s.x, s.y == 0f ? 0f : v.y / s.y, s.z == 0f ? 0f : v.z / s.z);

        // in the object's own axes, as the engine does by default
        public void Translate(Vector3 translation) => position += rotation * translation;
        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));

        public void Rotate(Vector3 eulers) => localRot = localRot * Quaternion.Euler(eulers);
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
        public void Rotate(Vector3 axis, float angle) => localRot = localRot * Quaternion.AngleAxis(angle, axis);

        // ---- hierarchy ----

        public Transform parent { get => parentTransform; set => SetParent(value, true); }

        public Transform root
        {
            get { Transform t = this; while (t.parentTransform != null) t = t.parentTransform; return t; }
        }

        public int childCount => children.Count;

        // on a placeholder a missing child is made, named by its index
        public Transform GetChild(int index)
        {
            while (gameObject.placeholder && index >= children.Count && index >= 0)
                GameObject.Placeholder(children.Count.ToString(), false).transform.SetParent(this, false);
            // Outside a placeholder, an index out of range surfaces here as the List indexer's
            // ArgumentOutOfRangeException; Unity throws a UnityException reporting that the
            // transform child is out of bounds.
            return children[index];
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            bool was = gameObject.activeInHierarchy;
            SetParentNoActivate(p, worldPositionStays);
            bool now = gameObject.activeInHierarchy;
            if (was != now) EngineLoop.Propagate(gameObject, now);
        }

        internal void SetParentNoActivate(Transform p, bool worldPositionStays)
        {
            if (p == parentTransform) return;
            Vector3 wp = position; Quaternion wr = rotation; Vector3 ws = lossyScale;
            bool wasInScene = gameObject.InScene;
            if (parentTransform != null) parentTransform.children.Remove(this);
            else EngineLoop.roots.Remove(gameObject);
            parentTransform = p;
            if (p != null) p.children.Add(this);
            else
            {
                gameObject.rootInScene = wasInScene;
                gameObject.scene = EngineLoop.activeScene;
                if (wasInScene) EngineLoop.roots.Add(gameObject);
            }
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                localScl = p == null ? ws : Divide(ws, p.lossyScale);
            }
        }

        internal void CopyLocal(Transform src)
        {
            localPos = src.localPos; localRot = src.localRot; localScl = src.localScl;
            if (this is RectTransform r && src is RectTransform s) r.CopyRect(s);
        }

        // "a/b": a child named a, then its child named b. On a placeholder a miss makes the missing children.
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = t.children.FirstOrDefault(c => c.name == part);
                if (next == null)
                {
                    if (!t.gameObject.placeholder) return null;
                    next = GameObject.Placeholder(part, false).transform;
                    next.SetParent(t, false);
                }
                t = next;
            }
            return t;
        }


        /// <summary>
        /// This walks a snapshot of the children, so reparenting or destroying children inside a
        /// foreach still visits each original child once; Unity's enumerator reads childCount and
        /// GetChild on every step, so there such changes shift or skip elements.
        /// </summary>
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        internal Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100f, 100f);

        public Vector3 anchoredPosition3D { get => localPosition; set => localPosition = value; }
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }

        /// <summary>
        /// Only sizeDelta and pivot count here; Unity derives rect from the anchors and the
        /// parent's rect as well, so the two agree only when anchorMin equals anchorMax.
        /// </summary>
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);

        internal void CopyRect(RectTransform s)
        {
            anchorMin = s.anchorMin; anchorMax = s.anchorMax; pivot = s.pivot; sizeDelta = s.sizeDelta;
        }
    }
}

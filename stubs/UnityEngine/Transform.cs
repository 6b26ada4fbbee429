// Stand-in for the Unity engine (UnityEngine): Transform (hierarchy and local/world position,
// rotation and scale with real math).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentT;
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public Transform root { get { var t = this; while ((object)t.parentT != null) t = t.parentT; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// Enumerates a copy of the child list taken when the loop starts, so children reparented
        /// during a foreach are all still visited; Unity's transform enumerator walks the live
        /// children by index and can skip them.
        /// </summary>
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public void SetParent(Transform parent) => SetParent(parent, true);
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if ((object)parent == parentT) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool wasActive = gameObject.activeInHierarchy;
            parentT?.children.RemoveRef(this);
            parentT = parent;
            parent?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = (object)parent == null ? Vector3.one : parent.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            if (wasActive != gameObject.activeInHierarchy) Engine.RefreshTree(gameObject);
        }
        internal void Attach(Transform parent) { parentT?.children.RemoveRef(this); parentT = parent; parent?.children.Add(this); }

        public Transform Find(string name)
        {
            Transform t = this;
            foreach (var part in name.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if ((object)t == null) return null;
            }
            return t;
        }
        public Transform FindChild(string name) => Find(name);

        public Vector3 position
        {
            get => (object)parentT == null ? localPosition : parentT.TransformPoint(localPosition);
            set => localPosition = (object)parentT == null ? value : parentT.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => (object)parentT == null ? localRotation : parentT.rotation * localRotation;
            set => localRotation = (object)parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }
        /// <summary>
        /// Multiplies the local scales down the chain component by component, ignoring rotation;
        /// Unity derives lossyScale from the whole world matrix, so the two differ where a rotated
        /// parent is scaled unevenly.
        /// </summary>
        public Vector3 lossyScale => (object)parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = localRotation * Vector3.Scale(localScale, p) + localPosition;
            return (object)parentT == null ? v : parentT.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(localRotation) * (((object)parentT == null ? p : parentT.InverseTransformPoint(p)) - localPosition);
            return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
        }

        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 dir = worldPosition - position;
            if (dir.x != 0 || dir.y != 0 || dir.z != 0) rotation = Quaternion.LookRotation(dir, worldUp);
        }

        static float Div(float a, float b) => b == 0 ? 0 : a / b;
    }
}

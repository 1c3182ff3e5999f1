// Stand-in for Unity (UnityEngine): Transform hierarchy and its local/world math.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform _theParent;
        internal readonly List<Transform> _theChildren = new List<Transform>();
        [SerializeField] private Vector3 m_LocalPosition = Vector3.zero;
        [SerializeField] private Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] private Vector3 m_LocalScale = Vector3.one;
        private bool _bHasChanged = true;

        protected Transform() { }

        public bool hasChanged { get => _bHasChanged; set => _bHasChanged = value; }

        private void Changed()
        {
            _bHasChanged = true;
            foreach (Transform theChild in _theChildren) theChild.Changed();
        }

        public Vector3 localPosition { get => m_LocalPosition; set { m_LocalPosition = value; Changed(); } }
        public Quaternion localRotation { get => m_LocalRotation; set { m_LocalRotation = value; Changed(); } }
        public Vector3 localScale { get => m_LocalScale; set { m_LocalScale = value; Changed(); } }

        public Vector3 position
        {
            get => _theParent == null ? m_LocalPosition : _theParent.localToWorldMatrix.MultiplyPoint3x4(m_LocalPosition);
            set => localPosition = _theParent == null ? value : _theParent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _theParent == null ? m_LocalRotation : _theParent.rotation * m_LocalRotation;
            set => localRotation = _theParent == null ? value : Quaternion.Inverse(_theParent.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => _theParent == null ? m_LocalScale : Vector3.Scale(_theParent.lossyScale, m_LocalScale);

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 theLocal = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
                return _theParent == null ? theLocal : _theParent.localToWorldMatrix * theLocal;
            }
        }

        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public Vector3 TransformPoint(Vector3 p) => localToWorldMatrix.MultiplyPoint3x4(p);
        public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
        public Vector3 InverseTransformPoint(Vector3 p) => worldToLocalMatrix.MultiplyPoint3x4(p);
        public Vector3 TransformDirection(Vector3 d) => rotation * d;

        public Transform parent { get => _theParent; set => SetParent(value, true); }
        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            // There is no check against making a transform the child of its own descendant, which
            // Unity refuses with an error; here it would link the hierarchy into a loop.
            if (p == _theParent) return;
            Vector3 thePosition = position;
            Quaternion theRotation = rotation;
            Vector3 theScale = lossyScale;
            bool bWasActive = gameObject.activeInHierarchy;

            _theParent?._theChildren.Remove(this);
            _theParent = p;
            p?._theChildren.Add(this);

            if (worldPositionStays)
            {
                position = thePosition;
                rotation = theRotation;
                Vector3 theParentScale = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Div(theScale.x, theParentScale.x), Div(theScale.y, theParentScale.y), Div(theScale.z, theParentScale.z));
            }
            Changed();
            World.HierarchyActivationChanged(gameObject, bWasActive);
        }

        private static float Div(float a, float b) => b == 0f ? a : a / b;

        public Transform root { get { Transform t = this; while (t._theParent != null) t = t._theParent; return t; } }
        public int childCount => _theChildren.Count;
        public Transform GetChild(int index) => _theChildren[index];

        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; t != null; t = t._theParent) if (t == p) return true;
            return false;
        }

        // A direct child by name, or a path of names ("a/b").
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string sPart in n.Split('/'))
            {
                t = t._theChildren.FirstOrDefault(c => c.name == sPart);
                if (t == null) return null;
            }
            return t;
        }

        public IEnumerator GetEnumerator() => _theChildren.ToList().GetEnumerator();
    }

    public class RectTransform : Transform { }
}

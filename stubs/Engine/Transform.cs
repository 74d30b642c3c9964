// Stand-in for the Unity engine's Transform and RectTransform: the hierarchy, local and world
// position, rotation and scale.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        [NonSerialized] Transform parentT;
        [NonSerialized] internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Vector3 lossyScale => parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);

        public Vector3 position
        {
            get => parentT == null ? localPosition : parentT.TransformPoint(localPosition);
            set => localPosition = parentT == null ? value : parentT.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentT == null ? localRotation : parentT.rotation * localRotation;
            set => localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 forward => rotation * Vector3.forward;
        public int childCount => children.Count;

        // Setting the parent keeps the world position and rotation.
        public Transform parent { get => parentT; set => SetParent(value); }

        /// <summary>
        /// Only the world position and rotation are kept and the local scale is left as it was,
        /// whereas Unity's SetParent also keeps the world scale where it can.
        /// </summary>
        public void SetParent(Transform p)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            position = pos;
            rotation = rot;
        }

        public Transform GetChild(int index) => children[index];

        public void Rotate(float x, float y, float z) => localRotation = localRotation * Quaternion.Euler(x, y, z);

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale;
            Vector3 local = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(local.x / s.x, local.y / s.y, local.z / s.z);
        }

        internal void Replace(Transform old)
        {
            GameObject g = old.gameObject;
            gameObject = g;
            g.components[g.components.IndexOf(old)] = this;
            g.transform = this;
            parentT = old.parentT;
            if (parentT != null)
                parentT.children[parentT.children.IndexOf(old)] = this;
            children = old.children;
            foreach (var c in children)
                c.parentT = this;
            localPosition = old.localPosition;
        }
    }

    public class RectTransform : Transform { }
}

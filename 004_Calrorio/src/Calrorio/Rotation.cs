/*
 * Keeps a UI element's local rotation equal to a stored set of Euler angles. The angles can be
 * replaced whole, set per axis, or added to through the Rotate overloads, and each of these writes
 * the rotation at once. OnEnable and Update also reapply it every frame, so direct edits of
 * mRotation show up too. The RectTransform is looked up in Awake. Until then, or on an object
 * without one, the setters and per-frame updates only store the angles.
 */
using UnityEngine;

namespace Calrorio
{
    public class Rotation : MonoBehaviour
    {
        public enum Axis { x, y, z }
        public Vector3 mRotation = Vector3.zero;
        RectTransform mTransform = null;
        /// <summary>
        /// Assigning rebuilds the rotation from all three angles with Quaternion.Euler rather than
        /// adding to it.
        /// </summary>
        public Vector3 Angles { get { return mRotation; } set { mRotation = value; if (mTransform != null) mTransform.localRotation = Quaternion.Euler(mRotation); } }

        public float x { get { return mRotation.x; } set { mRotation.x = value; if (mTransform != null) mTransform.localRotation = Quaternion.Euler(mRotation); } }
        public float y { get { return mRotation.y; } set { mRotation.y = value; if (mTransform != null) mTransform.localRotation = Quaternion.Euler(mRotation); } }
        public float z { get { return mRotation.z; } set { mRotation.z = value; if (mTransform != null) mTransform.localRotation = Quaternion.Euler(mRotation); } }

        private void Awake()
        {
            mTransform = GetComponent<RectTransform>();
        }

        private void OnEnable()
        {
            if (mTransform == null) return;
            mTransform.localRotation = Quaternion.Euler(mRotation);
        }
        private void Update()
        {
            if (mTransform == null) return;
            mTransform.localRotation = Quaternion.Euler(mRotation);
        }

        public void Rotate(Vector3 aValue)
        {
            // Angles accumulate without wrapping, so repeated calls can grow past 360.
            mRotation += aValue;
            mTransform.localRotation = Quaternion.Euler(mRotation);
        }

        /// <summary>
        /// Casts 0, 1 and 2 to x, y and z. Any other number matches no case in the switch, so a
        /// zero vector is added.
        /// </summary>
        public void Rotate(int aAxis, float aValue)
        {
            Rotate((Axis)aAxis, aValue);
        }

        public void Rotate(Axis aAxis, float aValue)
        {
            UnityEngine.Vector3 l_axis = UnityEngine.Vector3.zero;
            switch (aAxis)
            {
                case Axis.x:
                    l_axis.x = aValue;
                    break;
                case Axis.y:
                    l_axis.y = aValue;
                    break;
                case Axis.z:
                    l_axis.z = aValue;
                    break;
            }
            Rotate(l_axis);
        }
    }
}

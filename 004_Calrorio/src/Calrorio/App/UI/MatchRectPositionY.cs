/*
 * Keeps this RectTransform's world y equal to mTarget's. It copies the value on enable, and in
 * Update whenever the two differ by more than one unit. x and z are left unchanged.
 */
using UnityEngine;

namespace Calrorio.App.UI {
    public class MatchRectPositionY : MonoBehaviour {
        RectTransform mTransform;
        public RectTransform mTarget;

        void OnEnable() {
            // The own RectTransform is looked up once, on the first OnEnable, and reused
            // afterwards.
            if (mTransform == null) {
                mTransform = GetComponent<RectTransform>();
            }
            UpdatePosition();
        }

        private void Update() {
            if ((mTransform == null) || (mTarget == null))
            {
                return;
            }
            if (Mathf.Abs(mTransform.position.y - mTarget.position.y) > 1f)
            {
                UpdatePosition();
            }
        }

        public void UpdatePosition()
        {
            if ((mTransform == null) || (mTarget == null))
            {
                return;
            }

            var newPos = mTransform.position;
            newPos.y = mTarget.position.y;

            mTransform.position = newPos;
        }
    }
}

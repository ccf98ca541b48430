/*
 * Deactivates the object of mTransform, by default this object, when a single touch or the left
 * mouse button is released. With mIgnoreWhenInside set, the press position is recorded in
 * mWasInsideAtStart. The object is then hidden only if the press started outside the rectangle and
 * the release also lands outside it.
 */
using UnityEngine;

namespace Calrorio.App.UI
{
    public class HideOnTouch : MonoBehaviour
    {
        public RectTransform mTransform;

        public bool mIgnoreWhenInside;
        protected bool mWasInsideAtStart;

        void Start()
        {
            if (mTransform == null)
                mTransform = GetComponent<RectTransform>();
        }

        void Update()
        {
            if (mTransform == null)
                return;

            if(mIgnoreWhenInside)
            {
                if ((Input.touchSupported && Input.touchCount == 1 && Input.touches[0].phase == TouchPhase.Began) || Input.GetMouseButtonDown(0))
                {
                    Vector2 position = Input.touchCount == 1 ? Input.touches[0].position : (Vector2)Input.mousePosition;
                    // Recorded on every press, so each release is judged against the press that
                    // began it.
                    mWasInsideAtStart = RectTransformUtility.RectangleContainsScreenPoint(mTransform, position);
                }
            }

            if ((Input.touchSupported && Input.touchCount == 1 && Input.touches[0].phase == TouchPhase.Ended) || Input.GetMouseButtonUp(0))
            {
                Vector2 position = Input.touchCount == 1 ? Input.touches[0].position : (Vector2)Input.mousePosition;

                if (mIgnoreWhenInside)
                {
                    //..if user actually clicks somewhere outside of that area..
                    if (!mWasInsideAtStart && !RectTransformUtility.RectangleContainsScreenPoint(mTransform, position))
                        mTransform.gameObject.SetActive(false);
                }
                else
                    mTransform.gameObject.SetActive(false);
            }
        }
    }
}

/*
 * Extends the UI dropdown so that opening it goes through its own Show. That Show turns off alpha
 * fading, grows a short list back by its viewport insets, and sizes an optional background to
 * cover both the closed control and the open list. CreateDropdownList captures the new list, its
 * ScrollRect and its optional ArrowUp/ArrowDown children, which the scroll listener then shows or
 * hides by scroll position. Update hides the background once the list has been destroyed, because
 * a destroyed Unity object compares equal to null.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Calrorio.App
{
    public class CalrorioDropdown : Dropdown
    {
        public RectTransform mBackground;

        protected GameObject mDropdown;
        protected GameObject mBlocker;
        protected ScrollRect mScrollView;
        protected RectTransform mScrollViewRect;
        protected GameObject mArrowUp;
        protected GameObject mArrowDown;

        /// <summary>
        /// Overridden so that clicks call this class's Show, not the base one, which would skip the
        /// resizing and background steps.
        /// </summary>
        public override void OnPointerClick(PointerEventData eventData)
        {
            Show();
        }

        /// <summary>
        /// Keyboard or gamepad submit is rerouted to the same Show.
        /// </summary>
        public override void OnSubmit(BaseEventData eventData)
        {
            Show();
        }

        void Update()
        {
            // After the base class destroys the list on hide, mDropdown compares equal to null, so
            // the background stays hidden whenever no list exists.
            if (mBackground != null && mDropdown == null)
            {
                if (mBackground.gameObject.activeSelf)
                    mBackground.gameObject.SetActive(false);
            }
        }

        public void Show()
        {
            // Comparing with the list held before base.Show separates a newly built list from a
            // call made while one is already open, so the sizing runs only once per opened list.
            GameObject lPrevious = mDropdown;
            base.Show();
            // A fade speed of zero makes the list's later alpha fades immediate, including the
            // fade when it hides.
            alphaFadeSpeed = 0f;
            if (mDropdown == null || mDropdown == lPrevious)
                return;
            RectTransform lRectTemplate = template.GetComponent<RectTransform>();

            // True when the list came out shorter than the template, so every item fits. Example:
            // a list 150 high with viewport offsets 10 and -10 and a template 300 high gives 150 +
            // 10 + 10 = 170, which is within the clamp, so the list becomes 170 high and both
            // arrows stay off.
            if (mScrollViewRect.sizeDelta.y < lRectTemplate.sizeDelta.y)
            {
                // Fix size depending on scrollview viewport offset
                float lSizeY = mScrollViewRect.sizeDelta.y + Mathf.Abs(mScrollView.viewport.offsetMin.y) +
                               Mathf.Abs(mScrollView.viewport.offsetMax.y);
                lSizeY = Mathf.Clamp(lSizeY, 0f, lRectTemplate.sizeDelta.y);
                mScrollViewRect.sizeDelta = new Vector2(mScrollViewRect.sizeDelta.x, lSizeY);

                if (mArrowUp != null)
                {
                    mArrowUp.SetActive(false);
                }

                if (mArrowDown != null)
                {
                    mArrowDown.SetActive(false);
                }
            }
            if (mBackground != null)
            {
                mBackground.gameObject.SetActive(true);

                // The background height is the list height plus the dropdown's own height, e.g.
                // 170 + 40 = 210, so it spans the closed control and the open list.
                mBackground.sizeDelta = new Vector2(mBackground.sizeDelta.x, mScrollViewRect.sizeDelta.y + this.gameObject.GetComponent<RectTransform>().sizeDelta.y);
            }

        }

        protected override GameObject CreateDropdownList(GameObject template)
        {
            // Runs inside base.Show, so these fields are set before the rest of Show reads them.
            mDropdown = base.CreateDropdownList(template);
            mScrollView = mDropdown.GetComponent<ScrollRect>();
            mScrollViewRect = mDropdown.GetComponent<RectTransform>();
            mScrollView.onValueChanged.AddListener(OnScrollRectChanged);

            // Arrow children are optional; a missing one stays null, and every later use checks
            // for that. Only the up arrow is switched off here.
            Transform lT = mDropdown.transform.Find("ArrowUp");

            mArrowUp = lT != null ? lT.gameObject : null;
            if (mArrowUp != null) mArrowUp.SetActive(false);

            lT = mDropdown.transform.Find("ArrowDown");
            mArrowDown = lT != null ? lT.gameObject : null;

            return mDropdown;
        }

        void OnScrollRectChanged(Vector2 aValue)
        {
            RectTransform lRectTemplate = template.GetComponent<RectTransform>();

            // A list shorter than the template has nothing to scroll, so its arrows keep the state
            // Show gave them.
            if (mScrollViewRect.sizeDelta.y < lRectTemplate.sizeDelta.y)
                return;

            if (mArrowUp != null)
            {
                // Normalized y runs from 1 at the top to 0 at the bottom. The up arrow shows
                // unless the list is within 0.01 of the top, and the down arrow unless it is
                // within 0.01 of the bottom, so at 0.5 both show.
                mArrowUp.SetActive((aValue.y < 0.99f));
            }

            if (mArrowDown != null)
            {
                mArrowDown.SetActive((aValue.y > 0.01f));
            }
        }

        protected override GameObject CreateBlocker(Canvas rootCanvas)
        {
            mBlocker = base.CreateBlocker(rootCanvas);
            return mBlocker;
        }

        /// <summary>
        /// Closes the list through the base Hide; once the list is destroyed, Update switches the
        /// background off.
        /// </summary>
        public void OnHideClick()
        {
            base.Hide();
        }
    }
}

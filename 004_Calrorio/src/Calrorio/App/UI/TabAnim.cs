/*
 * Animates a tab bar that follows a TabHandler. The handler's mOnShowTab event stores the chosen
 * index. Every frame, Update opens the selected item, closes the others, and slides a pointer to
 * the selected item's x position. Opening plays "TabOpen" and spawns clickCirclePrefab under the
 * item; closing plays "TabClose". Each item's opened flag decides whether a change is needed, and
 * the pointer is only moved while it is idle and off target.
 */
using Calrorio.DataConnection.Presenter;
using UnityEngine;
using UnityEngine.Events;

namespace Calrorio.App.UI
{
    public class TabAnim : MonoBehaviour
    {
        public TabHandler tabHandler;
        public TabAnimItem[] animItems;
        public TabPointerAnim pointer;

        public GameObject clickCirclePrefab;

        /// <summary>
        /// Defaults to 0 until the handler reports a tab. It can hold a value outside animItems;
        /// CheckAnimItems then closes every item and CheckPointer does nothing.
        /// </summary>
        int selectedIndex;
        int previousSelectedIndex;

        // Start is called before the first frame update
        void Start()
        {
            // Without a handler, selectedIndex stays 0, so the first item is treated as selected.
            if (tabHandler == null)
            {
                return;
            }
            // TabHandler raises this with the unclamped index passed to ShowTab, so out-of-range
            // values can arrive here.
            tabHandler.mOnShowTab.AddListener(SelectTab);
        }

        void OnEnable()
        {
            
        }

        public void SelectPreviousTab()
        {
        }

        public void SelectTab(int index)
        {
            selectedIndex = index;
        }

        void CheckPointer()
        {
            if (!pointer.isActiveAndEnabled)
            {
                return;
            }

            // No new target is issued while the pointer is still moving toward the previous one.
            if (pointer.lerpActive)
            {
                return;
            }

            if (selectedIndex >= animItems.Length || selectedIndex < 0 || animItems.Length == 0)
            {
                return;
            }

            if (!animItems[selectedIndex].isActiveAndEnabled)
            {
                return;
            }

            RectTransform pointerRect = pointer.GetComponent<RectTransform>();
            if (pointerRect == null)
            {
                return;
            }

            float targetX = animItems[selectedIndex].GetComponent<RectTransform>().anchoredPosition.x;
            // The exact float comparison means MoveToPos is requested again on later frames until
            // the pointer reaches the item's anchored x exactly.
            if (pointerRect.anchoredPosition.x != targetX)
            {
                pointer.MoveToPos(targetX);
            }
        }

        void CheckAnimItems()
        {
            for (int i = 0; i < animItems.Length; i++)
            {
                if (animItems[i].gameObject.activeInHierarchy == false)
                {
                    continue;
                }

                if (animItems[i].animator == null)
                {
                    continue;
                }

                if (selectedIndex == i)
                {
                    if (animItems[i].opened == false)
                    {
                        animItems[i].animator.Play("TabOpen");
                        // Each open also spawns a click circle as a child of the item.
                        // TabClickCircle destroys itself when OnEndAnim runs.
                        GameObject.Instantiate(clickCirclePrefab, animItems[i].transform);
                    }
                }
                else
                {
                    if (animItems[i].opened)
                    {
                        animItems[i].animator.Play("TabClose");
                    }
                }
            }
        }

        // Update is called once per frame
        void Update()
        {
            CheckAnimItems();
            CheckPointer();
        }
    }
}

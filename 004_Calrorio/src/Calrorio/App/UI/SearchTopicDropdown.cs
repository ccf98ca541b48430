/*
 * Runs a custom search-topic dropdown that resizes and reorders its parent RectTransform so the
 * open panel is not clipped and the closed one does not block clicks. Topic items invoke the
 * static selectedTopic event. Each enable replaces that event and subscribes CloseDropdown and
 * OnSelectSubmit, which submit the search only when Search.searchTopic differs from the last topic
 * sent. Open means the parent gets its recorded original size and sibling index 10. Closed means
 * the parent shrinks to this object's size and moves to sibling index 0. Update closes the panel
 * when a click on UI hits nothing named "TopicSelectorCustomDropdown".
 */
using Calrorio.DataConnection.Presenter;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Calrorio.App.UI
{
    public class SearchTopicDropdown : MonoBehaviour
    {
        public GameObject dropdownPanel; // Reference to the dropdown panel
        public GameObject downArrow;
        public GameObject upArrow;
        /// <summary>
        /// Holds the topic last sent through submit. Picking the same topic again therefore does
        /// not repeat the search.
        /// </summary>
        private string lastSubmitted = "";
        public SubmitController submit;
        /// <summary>
        /// Stores the parent size before the first shrink. InitialSetup records it once, and
        /// ToggleDropdown restores it when the panel opens.
        /// </summary>
        private Vector2 parentOriginalSizeDelta;
        private bool parentSizeRecorded;

        /// <summary>
        /// Shared by every instance. TopicDropdownItem sets Search.searchTopic and then invokes
        /// this event.
        /// </summary>
        public static UnityEvent selectedTopic = new UnityEvent();

        void OnEnable()
        {
            // A new event drops any listeners added by another instance, so only the most recently
            // enabled dropdown reacts to selections.
            selectedTopic = new UnityEvent();
            StartCoroutine(InitialSetup());
            // Starting from the current topic means the first selection submits only if it picks a
            // different topic.
            lastSubmitted = Search.searchTopic;
            selectedTopic.AddListener(CloseDropdown);
            selectedTopic.AddListener(OnSelectSubmit);
        }

        void OnDisable()
        {
            selectedTopic.RemoveListener(CloseDropdown);
            selectedTopic.RemoveListener(OnSelectSubmit);
        }

        IEnumerator InitialSetup()
        {
            yield return new WaitForSeconds(0.1f);
            // The size is captured only on the first run. Later enables would otherwise record the
            // already shrunken size as the original.
            if (!parentSizeRecorded)
            {
                parentOriginalSizeDelta = ((RectTransform)transform.parent).sizeDelta;
                parentSizeRecorded = true;
            }
            ((RectTransform)transform.parent).sizeDelta = ((RectTransform)transform).sizeDelta;
            // A higher sibling index draws later, on top of earlier siblings, while the dropdown
            // starts up.
            transform.parent.SetSiblingIndex(10);
        }

        public void OnSelectSubmit()
        {
            if(lastSubmitted == Search.searchTopic)
            {
                return;
            }
            lastSubmitted = Search.searchTopic;
            submit.Submit();
        }

        /// <summary>
        /// Flips the panel and both arrows separately, so they stay consistent only if they start
        /// consistent.
        /// </summary>
        public void ToggleDropdown()
        {
            dropdownPanel.SetActive(!dropdownPanel.activeSelf);
            downArrow.SetActive(!downArrow.activeSelf);
            upArrow.SetActive(!upArrow.activeSelf);


            if (!dropdownPanel.activeSelf)
            {
                // This prevents the content beneath from being blocked raycasts when the area is larger than the container
                ((RectTransform)transform.parent).sizeDelta = ((RectTransform)transform).sizeDelta;
                // Index 0 puts the parent first, so later siblings draw over it and receive
                // clicks.
                transform.parent.SetSiblingIndex(0);
            }
            else
            {
                ((RectTransform)transform.parent).sizeDelta = parentOriginalSizeDelta;
                // If the panel is opened before InitialSetup has recorded a size,
                // parentOriginalSizeDelta is still Vector2.zero.
                transform.parent.SetSiblingIndex(10);
            }
        }

        /// <summary>
        /// Forces the closed state whatever the current state is, unlike ToggleDropdown, which
        /// flips it.
        /// </summary>
        public void CloseDropdown()
        {
            dropdownPanel.SetActive(false);
            downArrow.SetActive(true);
            upArrow.SetActive(false);
            ((RectTransform)transform.parent).sizeDelta = ((RectTransform)transform).sizeDelta;
            transform.parent.SetSiblingIndex(0);
        }

        /// <summary>
        /// Builds a pointer event at the mouse position and raycasts every UI raycaster to see what
        /// was clicked.
        /// </summary>
        public void DetectPointerSelection()
        {
            PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
            pointerEventData.position = Input.mousePosition;
            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(pointerEventData, results);

            bool foundDropdownImage = false;

            // With no hits nothing changes. Update only calls this while the pointer is over a UI
            // object.
            if (results.Count > 0)
            {
                foreach (RaycastResult result in results)
                {
                    if (result.gameObject.name == "TopicSelectorCustomDropdown")
                    {
                        foundDropdownImage = true;
                    }
                }

                if (!foundDropdownImage)
                {
                    // Does the same as CloseDropdown, in a different order.
                    dropdownPanel.SetActive(false);
                    ((RectTransform)transform.parent).sizeDelta = ((RectTransform)transform).sizeDelta;
                    transform.parent.SetSiblingIndex(0);
                    downArrow.SetActive(true);
                    upArrow.SetActive(false);
                }
            }
        }

        private void Update()
        {
            // Clicks outside any UI element never reach DetectPointerSelection, so they leave the
            // dropdown open.
            if (Input.GetMouseButtonDown(0) && EventSystem.current.IsPointerOverGameObject())
            {
                DetectPointerSelection();
            }
        }
    }
}

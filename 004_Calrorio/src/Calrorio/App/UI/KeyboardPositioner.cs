/*
 * While the touch keyboard is visible, moves this panel so the selected UI element sits a padding
 * distance below the panel's top. The panel returns to y = 0 when the keyboard hides or the user
 * touches the screen. Update polls TouchScreenKeyboard.visible every frame, and mIsActive records
 * whether the panel is currently shifted. While the panel is not shifted, Update calls
 * OnShowTouchKeyboard, which acts only when the selection differs from the stored one. A padding
 * component on the selected object, if present, replaces defaultPaddingTop.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Calrorio.App.UI
{
    public class KeyboardPositioner : MonoBehaviour
    {
        public float defaultPaddingTop = 45f;

        /// <summary>
        /// Static, so the last selection seen by any KeyboardPositioner instance is shared by all
        /// of them.
        /// </summary>
        static GameObject currentSelected;

        public bool mIsActive;

        GameObject GetCurrentSelected()
        {
            return EventSystem.current.currentSelectedGameObject;
        }

        void Start()
        {
            mIsActive = false;
        }

        private void OnShowTouchKeyboard()
        {
            if (currentSelected == null || currentSelected != GetCurrentSelected())
            {
                currentSelected = GetCurrentSelected();
                RectTransform panel = transform.GetComponent<RectTransform>();

                if (currentSelected != null && panel != null)
                {
                    RectTransform selectedInputField = currentSelected.GetComponent<RectTransform>();
                    if (selectedInputField != null)
                    {
                        Vector3 targetV = new Vector3(selectedInputField.rect.x, selectedInputField.rect.yMax, 0);
                        Vector3 targetW = selectedInputField.transform.TransformPoint(targetV);
                        Vector3 targetWInverse = panel.transform.InverseTransformPoint(targetW);

                        Vector3 selfV = new Vector3(panel.rect.x, panel.rect.yMax, 0);
                        // Gives the distance from the panel's top edge down to the selected
                        // element's top edge, both in panel-local space. Example: panel yMax 500
                        // and element top at 100 give newY 400; with padding 45 the panel is
                        // placed at y 355.
                        float newY = selfV.y - targetWInverse.y;

                        Debug.Log("Keyboard Positioner: 5b---------");
                        Debug.Log("Keyboard Positioner: target V: " + targetV);
                        Debug.Log("Keyboard Positioner: targetWInverse: " + targetWInverse);
                        Debug.Log("Keyboard Positioner: self V: " + selfV);
                        Debug.Log("Keyboard Positioner: newY: " + newY);

                        float newPaddingTop = defaultPaddingTop;

                        IKeyboardPositionerPadding padding = currentSelected.GetComponent<IKeyboardPositionerPadding>();
                        if (padding != null)
                        {
                            newPaddingTop = padding.PaddingTopGenerated;
                        }

                        panel.localPosition = new Vector3(panel.localPosition.x, newY - newPaddingTop, panel.localPosition.z);
                        panel.anchoredPosition = new Vector2(panel.anchoredPosition.x, newY - newPaddingTop);

                        mIsActive = true;
                    }
                }
            }
        }

        private void OnHideTouchKeyboard()
        {
            if (currentSelected != null)
            {
                if (currentSelected == GetCurrentSelected() && TouchScreenKeyboard.visible) {
                    // same selected, so dont reset
                    return;
                }
                else
                {
                    currentSelected = null;
                    RectTransform panel = transform.GetComponent<RectTransform>();
                    if (panel != null)
                    {
                        panel.localPosition = new Vector3(panel.localPosition.x, 0, panel.localPosition.z);
                        panel.anchoredPosition = new Vector2(panel.anchoredPosition.x, 0);
                    }

                    mIsActive = false;
                }
            }
        }

        void Update()
        {
            if (TouchScreenKeyboard.visible)
            {
                if (!mIsActive)
                {
                    OnShowTouchKeyboard();
                }
                else
                {
                    // While the panel is shifted, any touch calls OnHideTouchKeyboard. That resets
                    // the panel unless the same element is still selected and the keyboard is
                    // still visible.
                    if (Input.touchCount > 0)
                    {
                        OnHideTouchKeyboard();
                        return;
                    }

                }
            }
            else
            {
                OnHideTouchKeyboard();
            }
        }
        
    }
}

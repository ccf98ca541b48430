/*
 * Turns a Dropdown's caption into a floating label once a value is picked. A copy of the caption
 * is placed above it showing the translated upperLabelText, while the original caption is shifted
 * and shows the chosen option. MakeSelection builds that state and ResetLabel undoes it, and the
 * caption's own offsets are saved in between so they can be put back. Selections arrive through
 * onValueChanged, a mobile refresh rebuilds the state from the current value, and disabling
 * returns to the placeholder.
 */
using Calrorio.DataConnection;
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio.App.UI
{
    public class DropdownPlaceholderController : MonoBehaviour, IMobileRefreshEvent
    {
        public GameObject label;
        private GameObject upperLabel;

        public string upperLabelText = "child_age_placeholder";

        public Vector2 minOffsetLabelNew = new Vector2(26, 0);
        public Vector2 maxOffsetLabelNew = new Vector2(26, 0);

        public Vector2 minOffsetInputText = new Vector2(26, 0);
        public Vector2 maxOffsetInputText = new Vector2(26, -22);

        /// <summary>
        /// Zero in both fields means no offsets have been saved yet, and ResetLabel then leaves the
        /// caption's offsets alone.
        /// </summary>
        private Vector2 minOffsetOriginal;
        private Vector2 maxOffsetOriginal;

        private RectTransform labelRectTransform;

        public TextAnchor labelTextAlignment;

        private Dropdown dropdown;

        public void Awake()
        {
            dropdown = GetComponent<Dropdown>();

            if (dropdown != null)
                dropdown.onValueChanged.AddListener(MakeSelection);
        }

        public void OnMobileRefresh()
        {
            // labelRectTransform is assigned only here, and MakeSelection reads it, so this
            // refresh must have run before a selection is made.
            labelRectTransform = label.GetComponent<RectTransform>();

            if (dropdown != null)
            {
                if (dropdown.value <= 0)
                    ResetLabel();
                else
                    MakeSelection();
            }
            else
                ResetLabel();
        }

        private void OnDisable()
        {
            label.GetComponent<Text>().color = Color.black;
            label.GetComponent<Text>().text = TranslationManager._GetTranslation(upperLabelText);
            ResetLabel();
        }

        void ResetLabel()
        {
            if (upperLabel != null)
                Destroy(upperLabel);

            if (minOffsetOriginal != new Vector2(0, 0))
            {
                if (maxOffsetOriginal != new Vector2(0, 0))
                {
                    labelRectTransform.offsetMin = minOffsetOriginal;
                    labelRectTransform.offsetMax = maxOffsetOriginal;
                    label.SetActive(true);
                }
            }

            if (dropdown != null)
            {
                if (dropdown.value <= 0)
                    label.GetComponent<Text>().text = TranslationManager._GetTranslation(upperLabelText);
                else
                    label.GetComponent<Text>().text = dropdown.options[dropdown.value].text;
            }
        }

        public void ClearSelection()
        {
            ResetLabel();
        }

        /// <summary>
        /// Matches the int signature of onValueChanged; the index is ignored and the dropdown's
        /// current value is read instead.
        /// </summary>
        public void MakeSelection(int index)
        {
            MakeSelection();
        }

        public void MakeSelection()
        {
            // Resetting first destroys any earlier copy and restores the saved offsets, so the
            // offsets saved below are the caption's unshifted ones and only one copy exists at a
            // time.
            ResetLabel();

            upperLabel = Instantiate(label);
            upperLabel.transform.SetParent(gameObject.transform);

            // SetParent keeps the world transform by default, which can change the copy's local
            // scale, so the caption's local scale is applied again.
            upperLabel.transform.localScale = label.transform.localScale;
            RectTransform upperLabelRectTransform = upperLabel.GetComponent<RectTransform>();
            upperLabelRectTransform.offsetMin = minOffsetLabelNew;
            upperLabelRectTransform.offsetMax = maxOffsetLabelNew;

            upperLabel.SetActive(true);

            upperLabel.GetComponent<Text>().alignment = labelTextAlignment;

            // Saves the main label's offsets before they are shifted. ResetLabel later applies them
            // back to the main label.
            minOffsetOriginal = labelRectTransform.offsetMin;
            maxOffsetOriginal = labelRectTransform.offsetMax;

            labelRectTransform.offsetMin = minOffsetInputText;
            labelRectTransform.offsetMax = maxOffsetInputText;

            upperLabel.GetComponent<Text>().text = TranslationManager._GetTranslation(upperLabelText);

            if (dropdown != null)
                label.GetComponent<Text>().text = dropdown.options[dropdown.value].text;
        }
    }
}

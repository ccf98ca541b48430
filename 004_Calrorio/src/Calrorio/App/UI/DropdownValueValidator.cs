/*
 * Validates a Dropdown whose index 0 is a not-selected entry, marking the field invalid while that
 * entry is chosen. ForceValidate and the onValueChanged handler both run the base ValidateField.
 * At index 0 they then show the invalid icon, turn red every child whose name starts with "Label"
 * and show errorObject; at any other index they undo all three. ValidateString, the check this
 * class supplies to its base, decides only by the dropdown index and ignores its string argument.
 */
using Calrorio.DataConnection;
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio.App.UI
{
    public class DropdownValueValidator : InputValidator
    {
        public Text label;
        public Button createButton;
        public FormControllerAw formController;

        private Dropdown m_Dropdown;
        public GameObject errorObject;

        public bool useDefaultValue = true;

        /// <summary>
        /// Does nothing until Start has cached the dropdown, unless ValidateString has already
        /// looked it up.
        /// </summary>
        public void ForceValidate()
        {
            if (m_Dropdown == null)
                return;

            // Passes the index as text, while the change handler passes the option text;
            // ValidateString below reads neither.
            ValidateField(m_Dropdown.value.ToString(), false);

            // The red or black styling depends only on the index, not on useDefaultValue.
            if (m_Dropdown.value == 0)
            {
                mIconInvalid.SetActive(true);

                foreach (Transform child in transform)
                {
                    if (child.gameObject.name.StartsWith("Label"))
                        child.gameObject.GetComponent<Text>().color = Color.red;
                }

                errorObject.SetActive(true);
            }
            else
            {
                mIconInvalid.SetActive(false);

                foreach (Transform child in transform)
                {
                    if (child.gameObject.name.StartsWith("Label"))
                        child.gameObject.GetComponent<Text>().color = Color.black;
                }

                errorObject.SetActive(false);
            }

        }

        void DropdownValueChanged(Dropdown dropdown)
        {
            ValidateField(dropdown.options[dropdown.value].text, false);

            if (dropdown.value == 0)
            {
                mIconInvalid.SetActive(true);

                foreach (Transform child in transform)
                {
                    if (child.gameObject.name.StartsWith("Label"))
                        child.gameObject.GetComponent<Text>().color = Color.red;
                }

                errorObject.SetActive(true);
            }
            else
            {
                mIconInvalid.SetActive(false);

                foreach (Transform child in transform)
                {
                    if (child.gameObject.name.StartsWith("Label"))
                        child.gameObject.GetComponent<Text>().color = Color.black;
                }

                errorObject.SetActive(false);
            }
        }

        /// <summary>
        /// The change listener is registered here, so value changes before the first Start get no
        /// styling.
        /// </summary>
        protected override void Start()
        {
            m_Dropdown = GetComponent<Dropdown>();
            m_Dropdown.onValueChanged.AddListener(delegate {
                DropdownValueChanged(m_Dropdown);
            });
        }

        protected override void OnEnable()
        {
            // OnEnable runs before Start on first activation, which is why ValidateString fetches
            // the dropdown itself when the cached one is still null.
            ValidateField(label.text.ToLower(), false);
        }

        private void OnDisable()
        {
            errorObject.SetActive(false);
        }

        protected override bool ValidateString(string aValue)
        {
            if (m_Dropdown == null)
                m_Dropdown = GetComponent<Dropdown>();

            // With useDefaultValue set, every index above 0 passes and index 0 fails; without it,
            // every value passes.
            if (useDefaultValue)
            {
                // make sure 'Not selected' option is not choosen
                if (m_Dropdown.value > 0)
                    return true;
                else
                    return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Maps the base class's error types to translation keys, with a generic message for any
        /// other type.
        /// </summary>
        protected override string GetErrorText(ErrorType aType)
        {
            switch (aType)
            {
                case ErrorType.WrongFormat:
                    return TranslationManager._GetTranslation("input_error_mismatch");
                case ErrorType.Mismatch:
                    return TranslationManager._GetTranslation("input_error_mismatch_mismatch");

                default:
                    return TranslationManager._GetTranslation("unknown_error_exclamation_mark");
            }
        }

        public override void HideError()
        {
            if (mIconValid != null) mIconValid.SetActive(false);
            if (mIconInvalid != null) mIconInvalid.SetActive(false);
        }
    }
}

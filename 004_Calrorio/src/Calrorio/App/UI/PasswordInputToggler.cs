/*
 * Drives a password InputField. It switches between masked and plain content types and updates the
 * show/hide label to match. It also sets the field's InputValidatorAw to Password or Normal
 * validation, so both validation methods need that component on the field.
 */
using Calrorio.DataConnection;
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio.App.UI
{
    public class PasswordInputToggler : MonoBehaviour
    {
        public InputField passwordInputField;
        public GameObject hideShowPasswordText;

        public void DisableValidation()
        {
            passwordInputField.GetComponent<InputValidatorAw>().mType = InputValidator.FieldType.Normal;
        }

        public void EnableValidation()
        {
            passwordInputField.GetComponent<InputValidatorAw>().mType = InputValidator.FieldType.Password;
        }

        public void TogglePasswordVisibility()
        {
            // The field is selected both before and after the change of content type. When the
            // text becomes visible the label gets the "hide" translation, and when it is masked
            // again the label gets "show".
            passwordInputField.Select();
            if (passwordInputField.contentType == InputField.ContentType.Password)
            {
                if (hideShowPasswordText != null)
                {
                    hideShowPasswordText.GetComponent<Text>().text = TranslationManager._GetTranslation("hide");
                }

                passwordInputField.contentType = InputField.ContentType.Standard;
            }
            else
            {
                if (hideShowPasswordText != null)
                {
                    hideShowPasswordText.GetComponent<Text>().text = TranslationManager._GetTranslation("show");
                }

                passwordInputField.contentType = InputField.ContentType.Password;
            }
            passwordInputField.Select();
        }
    }
}

/*
 * Validates the InputField on the same object when editing ends and when the object is enabled. It
 * stores the value and the result, can show valid or invalid icons, a field colour and an error
 * text, and raises EventValidated with the outcome. The base check only rejects empty input;
 * subclasses override ValidateString and GetErrorText. A connected validator links two fields:
 * once the other field has a value, this field is valid only if its text matches that value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio.App.UI
{
    [RequireComponent(typeof(InputField))]
    public class InputValidator : MonoBehaviour
    {
        public delegate void Callback(bool aResult);

        public enum FieldType
        {
            Normal,
            Name,
            Username,
            Password,
            Email,
            School,
            Age,
            UsernameEmail,
            Year,
            PhoneNumber,
            Country,
            City,
            Address,
            ZipCode
        }

        public enum ErrorType
        {
            WrongFormat,
            Mismatch
        }


        public Color mColorNormal = Color.white;
        public Color mColorValid = Color.white;
        public Color mColorInvalid = Color.red;

        public string mErrorWrongFormat = "Wrong format!";
        public string mErrorMismatch = "Wrong format!";

        private InputField mInputField = null;
        public FieldType mType = FieldType.Normal;
        public InputValidator mConnectedField = null;

        public GameObject mIconValid = null;
        public GameObject mIconInvalid = null;

        public GameObject mErrorRoot = null;
        public Text mTextError = null;

        /// <summary>
        /// Raised after each validation, except when empty input fails and returns early.
        /// </summary>
        public event Callback EventValidated;

        public string Value { get; private set; }

        public bool IsValid { get; private set; }

        public string ErrorText { get; private set; }



        protected virtual void Start()
        {
            if (mInputField == null)
            {
                mInputField = GetComponent<InputField>();
            }

            mInputField.onEndEdit.AddListener(ValidateField);
        }

        protected virtual void OnEnable()
        {
            if (mInputField == null)
            {
                mInputField = GetComponent<InputField>();
            }

            // On enable, the field is validated without showing errors, so IsValid reflects any
            // text already in the field.
            ValidateField(mInputField.text, false);
        }

        protected virtual void OnDisable()
        {
            // A disabled field counts as invalid until it is validated again.
            IsValid = false;
        }

        protected virtual void ValidateField()
        {
            ValidateField(mInputField.text, true);
        }

        protected virtual void ValidateField(string aValue)
        {
            ValidateField(aValue, true);
        }

        protected virtual void ValidateField(string aValue, bool aShowError = true)
        {
            Value = aValue;

            IsValid = ValidateString(aValue);

            // Empty input hides the error visuals. If it is also invalid, which it always is with
            // the base ValidateString, the method returns before the event.
            if (string.IsNullOrEmpty(aValue))
            {
                HideError();

                if (IsValid == false)
                {
                    return;
                }
            }

            if (IsValid == false)
            {
                ErrorText = GetErrorText(ErrorType.WrongFormat);
            }

            // The match check runs only after the format passes and the connected field has a
            // value. For example, a connected value of "abc" and this text of "abd" give invalid
            // with the mismatch text.
            if (IsValid && mConnectedField != null && !string.IsNullOrEmpty(mConnectedField.Value))
            {
                IsValid = mConnectedField.Value == mInputField.text;

                if(IsValid == false)
                {
                    ErrorText = GetErrorText(ErrorType.Mismatch);
                }
            }
            
            // With aShowError false, the result is still stored and raised, but every error visual
            // is hidden.
            if (aShowError)
            {
                mIconValid?.SetActive(IsValid);
                mIconInvalid?.SetActive(!IsValid);

                if (mInputField.image != null)
                {
                    mInputField.image.color = IsValid ? mColorValid : mColorInvalid;
                }

                mErrorRoot?.SetActive(!IsValid);

                if (mTextError != null)
                {
                    mTextError.text = ErrorText;
                }
            }
            else
            {
                HideError();
            }

            EventValidated?.Invoke(IsValid);
        }

        protected virtual string GetErrorText(ErrorType aType)
        {
            switch(aType)
            {
                case ErrorType.WrongFormat:
                    return mErrorWrongFormat;
                case ErrorType.Mismatch:
                    return mErrorMismatch;
            }

            // Returned only for values not handled by the switch.
            return "Unknown Error!";
        }

        /// <summary>
        /// The base rule is that any non-empty string is valid.
        /// </summary>
        protected virtual bool ValidateString(string aValue)
        {
            if (string.IsNullOrEmpty(aValue))
            {
                return false;
            }

            return true;
        }

        public virtual void HideError()
        {
            if (mInputField.image != null)
            {
                mInputField.image.color = mColorNormal;
            }

            mErrorRoot?.SetActive(false);
            mIconValid?.SetActive(false);
            mIconInvalid?.SetActive(false);
        }
    }
}

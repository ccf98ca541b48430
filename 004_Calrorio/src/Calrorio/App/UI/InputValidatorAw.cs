/*
 * Specializes InputValidator in two ways. ValidateString sends the value to the Validator check
 * that matches the field's mType. GetErrorText turns an error kind into a message looked up
 * through TranslationManager. When mAllowEmptyField is set, null or empty input passes before any
 * type-specific check runs.
 */
using Calrorio.DataConnection;
using Calrorio.DataConnection.Presenter.CustomScripts;

namespace Calrorio.App.UI {
    public class InputValidatorAw : InputValidator {
        /// <summary>
        /// When true, null or empty input is accepted for every field type. When false, empty input
        /// goes to the per-type Validator method like any other value.
        /// </summary>
        public bool mAllowEmptyField;
        protected override bool ValidateString(string aValue) {
            if (mAllowEmptyField) {
                if (string.IsNullOrEmpty(aValue)) {
                    return true;
                }
            }
            switch (mType) {
                // Normal fields, and any FieldType not listed below, accept every string,
                // including empty ones.
                case FieldType.Normal:
                    return true;
                case FieldType.Name:
                    return Validator.ValidateName(aValue);
                case FieldType.Username:
                    return Validator.ValidateUsername(aValue);
                case FieldType.Password:
                    return Validator.ValidatePassword(aValue);
                case FieldType.School:
                    return Validator.ValidateSchool(aValue);
                case FieldType.Age:
                    return Validator.ValidateAge(aValue);
                case FieldType.Email:
                    return Validator.ValidateEmail(aValue);
                case FieldType.UsernameEmail:
                    return Validator.ValidateEmailOrUsername(aValue);
                default:
                    return true;
            }
        }

        protected override string GetErrorText(ErrorType aType) {
            switch (aType) {
                case ErrorType.WrongFormat: {
                    return TranslationManager.Instance.GetTranslation(mErrorWrongFormat);
                }
                case ErrorType.Mismatch: {
                    return TranslationManager.Instance.GetTranslation(mErrorMismatch);
                }
                // Any ErrorType other than WrongFormat or Mismatch returns a fixed English string
                // that is not translated.
                default: {
                    return "Unknown Error!";
                }
            }
        }
    }
}

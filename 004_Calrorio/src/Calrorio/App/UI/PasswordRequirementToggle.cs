/*
 * Hides passwordFormatRequirementField while this component is enabled and shows it again when
 * this component is disabled.
 */
using UnityEngine;


namespace Calrorio.App.UI{
    public class PasswordRequirementToggle : MonoBehaviour
    {
        public GameObject passwordFormatRequirementField;

        private void OnEnable()
        {
            passwordFormatRequirementField.SetActive(false);
        }

        private void OnDisable()
        {
            passwordFormatRequirementField.SetActive(true);
        }
    }
}

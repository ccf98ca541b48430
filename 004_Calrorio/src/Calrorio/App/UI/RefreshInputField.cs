/*
 * Selects the InputField on this object each time the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Calrorio.App.UI {
    public class RefreshInputField : MonoBehaviour {
        private void OnEnable()
        {
            GetComponent<InputField>().Select();
        }
    }
}

/*
 * A MonoBehaviour whose only member is a public parameterless TriggerReset method.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio.App.UI {
    public class SearchResultVariantSelect : MonoBehaviour
    {
        public void TriggerReset() {
            
        }
    }
}

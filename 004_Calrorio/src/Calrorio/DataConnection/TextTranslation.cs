/*
 * Sets a Text component's string to the translations of before, the id and after joined together,
 * and rewrites it each time TranslationManager raises a language change. The component must be
 * present at Start. Otherwise nothing is set up and the text stays unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

using Calrorio.DataConnection.Model;

namespace Calrorio.DataConnection
{
    [AddComponentMenu("Presenter/Translation")]
    public class TextTranslation : MonoBehaviour
    {
        public string translationId = "";
        public string before = "";
        public string after = "";
        private bool initialized = false;
        private Text textComponent = null;

        void Start()
        {
            textComponent = transform.GetComponent<Text>();
            if (textComponent != null) {
                // An empty id means the text the component starts with is used as the translation
                // key.
                if (translationId == "") {
                    translationId = textComponent.text;
                }

                initialized = true;
                if (TranslationManager.Instance != null) {
                    // Subscription happens only if the manager already exists at Start. A manager
                    // created later will not update this text.
                    TranslationManager.Instance.EventLangChanged += UpdateTranslation;
                }
                UpdateTranslation();
            }
        }

        void OnDestroy()
        {
            if (TranslationManager.Instance != null) {
                TranslationManager.Instance.EventLangChanged -= UpdateTranslation;
            }
        }

        void UpdateTranslation()
        {
            if (!initialized) { return; }
            if (TranslationManager.Instance == null)
            {
                return;
            }
            // Each of the three parts is looked up on its own. A part with no translation comes
            // back unchanged, so plain text in before or after passes straight through.
            textComponent.text = TranslationManager.Instance.GetTranslation(before) + TranslationManager.Instance.GetTranslation(translationId) + TranslationManager.Instance.GetTranslation(after);
        }
    }
}

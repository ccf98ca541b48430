/*
 * Makes the InputField's placeholder act as a floating label. Once the field is being edited or
 * holds text, the placeholder is hidden and a copy is created under this object with its own
 * offsets, font size and alignment, and the text area moves to new offsets. MakeSelection does
 * this on enable, select, end of edit and mobile refresh. It first calls ResetPlaceholder, which
 * destroys the previous copy and restores the original font size and text offsets, so repeated
 * calls do not stack copies. OnSelect sets the editing flag and the end-edit listener added in
 * Init clears it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Calrorio.App.UI {
    public class PlaceholderController : MonoBehaviour, ISelectHandler, IMobileRefreshEvent
    {
        public Text placeHolderText;
        public Graphic placeholder;
        public GameObject upperPlaceholder;

        public InputField inputField;
        /// <summary>
        /// Font size of the input text, read in Init and restored by ResetPlaceholder.
        /// </summary>
        int originalFontSize;

        Vector2 minOffsetOriginal;
        Vector2 maxOffsetOriginal;

        [Tooltip("通過調整下面幾個offset屬性來調節input field placeholder到category的距離，placeholder text上移即視為增加placeholder text和category的距離")]
        public Vector2 minOffsetPlaceholderNew = new Vector2(26, 0);
        public Vector2 maxOffsetPlaceholderNew = new Vector2(26, -6);

        public Vector2 minOffsetInputText = new Vector2(26, 0);
        public Vector2 maxOffsetInputText = new Vector2(26, -22);

        RectTransform inputFieldRectTransform;

        [Tooltip("通過調整fontsize來調整案傾斜視圖中placeholder text和category的距離")]
        public int placeholderFontSize = 24;

        public TextAnchor placeholderTextAlignment;

        /// <summary>
        /// inited lets OnMobileRefresh call Init when Init has not run yet.
        /// </summary>
        bool inited = false;
        bool editing = false;

        void Awake() {
            Init();
        }

        void Init() {
            inputField = GetComponent<InputField>();
            placeholder = inputField?.placeholder;
            placeHolderText = placeholder?.GetComponent<Text>();
            originalFontSize = inputField.textComponent.fontSize;

            inputField.onEndEdit.AddListener( a => {
                MyOnEndEdit(inputField);
            });

            inited = true;
        }

        public void OnMobileRefresh()
        {
            if (!inited)
            {
                Init();
            }
            EventSystem.current.SetSelectedGameObject(null);
            MakeSelection();
        }

        void OnEnable() {
            MakeSelection();
        }

        void ResetPlaceholder() {
            if (upperPlaceholder != null) {
                Destroy(upperPlaceholder);
            }

            if (inputFieldRectTransform == null) {
                inputFieldRectTransform = inputField.textComponent.GetComponent<RectTransform>();
                minOffsetOriginal = inputFieldRectTransform.offsetMin;
                maxOffsetOriginal = inputFieldRectTransform.offsetMax;
            }
            
            inputField.textComponent.fontSize = originalFontSize;
            // The original offsets are taken from the text area when it is first looked up.
            inputFieldRectTransform.offsetMin = minOffsetOriginal;
            inputFieldRectTransform.offsetMax = maxOffsetOriginal;

            placeHolderText.gameObject.SetActive(true);
        }

        void MyOnEndEdit(InputField _inputField) {
            editing = false;
            MakeSelection();
        }

        void MakeSelection() {
            ResetPlaceholder();

            // With empty text and no edit in progress the field stays in its plain state: the
            // placeholder is visible and no copy exists.
            if (string.IsNullOrEmpty(inputField.text) && !editing) { return; }

            placeHolderText.text = placeHolderText.text;
            placeHolderText.gameObject.SetActive(false);

            // The copy is parented under this object and keeps the placeholder's scale. Its edges
            // are then set from minOffsetPlaceholderNew and maxOffsetPlaceholderNew, which default
            // to (26, 0) and (26, -6).
            upperPlaceholder = Instantiate(placeholder.gameObject);
            upperPlaceholder.transform.SetParent(gameObject.transform);
            upperPlaceholder.transform.localScale = placeholder.transform.localScale;

            RectTransform rt = upperPlaceholder.GetComponent<RectTransform>();
            rt.offsetMin = minOffsetPlaceholderNew;
            rt.offsetMax = maxOffsetPlaceholderNew;

            upperPlaceholder.SetActive(true);
            Text textI = upperPlaceholder.GetComponent<Text>();
            textI.fontSize = placeholderFontSize;
            textI.enabled = true;
            textI.alignment = placeholderTextAlignment;

            minOffsetOriginal = inputFieldRectTransform.offsetMin;
            maxOffsetOriginal = inputFieldRectTransform.offsetMax;

            // The text area then takes the new offsets; by default offsetMax.y of -22 puts its top
            // 22 units lower, below the raised label.
            inputFieldRectTransform.offsetMin = minOffsetInputText;
            inputFieldRectTransform.offsetMax = maxOffsetInputText;
        }

        public void OnSelect(BaseEventData data) {
            editing = true;
            MakeSelection();
        }
    }
}

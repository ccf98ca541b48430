// Stand-in for UnityEngine.UI's graphics and text components: they hold their state and draw
// nothing. Text lays its characters out in a fixed-pitch grid for cachedTextGenerator.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;
        /// <summary>
        /// A new color is only stored, whereas Unity marks the vertices dirty when the color
        /// changes.
        /// </summary>
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public bool raycastTarget = true;
        public virtual Material material { get; set; }
        public RectTransform rectTransform => transform as RectTransform;
        UnityAction dirtyVertices, dirtyMaterial;
        public static Material defaultGraphicMaterial { get; } = new Material(Shader.Find("UI/Default"));
        public void RegisterDirtyVerticesCallback(UnityAction action) => dirtyVertices += action;
        public void UnregisterDirtyVerticesCallback(UnityAction action) => dirtyVertices -= action;
        public void RegisterDirtyMaterialCallback(UnityAction action) => dirtyMaterial += action;
        public void UnregisterDirtyMaterialCallback(UnityAction action) => dirtyMaterial -= action;
        /// <summary>
        /// Only the registered callbacks run here, whereas Unity also queues the graphic for a
        /// rebuild with CanvasUpdateRegistry.
        /// </summary>
        public virtual void SetVerticesDirty() => dirtyVertices?.Invoke();
        public virtual void SetMaterialDirty() => dirtyMaterial?.Invoke();
        /// <summary>
        /// The point comes back unchanged, whereas Unity snaps it to pixels on a pixel-perfect
        /// canvas.
        /// </summary>
        public Vector2 PixelAdjustPoint(Vector2 point) => point;
        protected virtual void OnPopulateMesh(VertexHelper vh) => vh.Clear();
    }

    public class MaskableGraphic : Graphic
    {
        public virtual Material GetModifiedMaterial(Material baseMaterial) => baseMaterial;
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";
        /// <summary>A new text marks the vertices dirty, as in Unity.</summary>
        public virtual string text { get => m_Text; set { value ??= ""; if (m_Text == value) return; m_Text = value; SetVerticesDirty(); } }
        public bool alignByGeometry { get; set; }
        public static Vector2 GetTextAnchorPivot(TextAnchor anchor) => new Vector2((int)anchor % 3 * 0.5f, 1 - (int)anchor / 3 * 0.5f);
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public float lineSpacing { get; set; } = 1f;
        public bool supportRichText { get; set; } = true;
        public bool resizeTextForBestFit { get; set; }
        public int resizeTextMinSize { get; set; } = 10;
        public int resizeTextMaxSize { get; set; } = 40;
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }
        public float pixelsPerUnit => 1f;
        float CharWidth => fontSize * 0.5f;
        float LineHeight => fontSize * lineSpacing;
        public float preferredWidth { get { float w = 0; foreach (var l in text.Split('\n')) w = Mathf.Max(w, l.Length * CharWidth); return w; } }
        public float preferredHeight => cachedTextGenerator.lineCount * LineHeight;

        /// <summary>Characters laid out at fontSize/2 wide, wrapped at the rect's width (top-left at 0,0).</summary>
        public TextGenerator cachedTextGenerator
        {
            get
            {
                // Unlike Unity's cached generator, a new one is built on every read and no font
                // metrics are used.
                var g = new TextGenerator();
                float maxW = horizontalOverflow == HorizontalWrapMode.Wrap && rectTransform.rect.width > 0 ? rectTransform.rect.width : float.MaxValue;
                float x = 0; int h = Mathf.RoundToInt(LineHeight);
                g.lines.Add(new UILineInfo { startCharIdx = 0, height = h, topY = 0 });
                for (int i = 0; i < text.Length; i++)
                {
                    char c = text[i];
                    if (c != '\n' && x + CharWidth > maxW && x > 0)
                    {
                        x = 0;
                        g.lines.Add(new UILineInfo { startCharIdx = i, height = h, topY = -g.lines.Count * LineHeight });
                    }
                    g.characters.Add(new UICharInfo { cursorPos = new Vector2(x, -(g.lines.Count - 1) * LineHeight), charWidth = c == '\n' ? 0 : CharWidth });
                    x += c == '\n' ? 0 : CharWidth;
                    if (c == '\n') { x = 0; g.lines.Add(new UILineInfo { startCharIdx = i + 1, height = h, topY = -g.lines.Count * LineHeight }); }
                }
                return g;
            }
        }
    }

    public class TextGenerator
    {
        public readonly List<UICharInfo> characters = new List<UICharInfo>();
        public readonly List<UILineInfo> lines = new List<UILineInfo>();
        public int characterCount => characters.Count;
        public int characterCountVisible => characters.Count;
        public int lineCount => lines.Count;
    }

    public class InputField : Selectable, ISubmitHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }
        [SerializeField] protected string m_Text = "";
        public Text textComponent;
        public Graphic placeholder;
        public ContentType contentType = ContentType.Standard;
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();
        /// <summary>Setting the text raises onValueChanged when it changes, as in Unity.</summary>
        public string text
        {
            get => m_Text;
            set
            {
                value ??= "";
                if (m_Text == value) return;
                m_Text = value;
                if (textComponent != null) textComponent.text = value;
                onValueChanged.Invoke(value);
            }
        }
        /// <summary>
        /// The textComponent keeps its old text here, whereas Unity's SetTextWithoutNotify also
        /// updates the label.
        /// </summary>
        public void SetTextWithoutNotify(string value) => m_Text = value ?? "";
        /// <summary>
        /// Unlike Unity, which focuses the field for editing, this does nothing.
        /// </summary>
        public void ActivateInputField() { }
        /// <summary>Submitting ends the edit: onEndEdit, as in Unity.</summary>
        public virtual void OnSubmit(BaseEventData eventData) => onEndEdit.Invoke(m_Text);
    }
}

using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Xml;

namespace Calrorio
{
	/// <summary>
	/// Layer type that is basically the Unity UI text widget with some custom features enabled
	/// i.e. word hightlighting and custom sizing with variable text.
	/// </summary>
	public class TextLayer : Layer, ICanvasElement
	{
		/// <summary>
		/// Delegate that is called when text has changed.
		/// </summary>
		public event Callback EventTextChanged;
		
		/// <summary>
		/// Delegate that is called when a word has been highlighted.
		/// </summary>
		public event LayerCallback EventHighlightChanged;

		/// <summary>
		/// Scrollview if the text can expand beyond the parent likes (typically for stories)
		/// </summary>
		public ScrollingExpandable mScrollRect;
		
		/// <summary>
		/// Main text widget
		/// </summary>
		[SerializeField]
		public Text mTextComponent;

		/// <summary>
		/// Used to recalculate highlights
		/// </summary>
		RectTransform mHighlightRectTrans;
		CanvasRenderer mHighlightRenderer;
		[NonSerialized] Color mHighlightColor = Color.white;
		
		/// <summary>
		/// When set the box highlights and scolls over the text as it's read, if not set manually
		/// </summary>
		public bool mHighlightEnabled = true;
		
		/// <summary>
		/// The cached gameobject that represents the highlight.
		/// </summary>
		public GameObject mHighlight;

		/// <summary>
		/// Used to cache the character position where the highlight should be shown
		/// </summary>
		public int mHighlightIndex;
		
		/// <summary>
		/// Cached character start range where the highlight should be
		/// </summary>
		public int mHighlightStart;
		
		/// <summary>
		/// Cached character end range where the highlight should be
		/// </summary>
		public int mHighlightEnd;
		
		/// <summary>
		/// Internal field used to mark the geometry as dirty the following frame.
		/// </summary>
		public bool mMarkDirty;

		/// <summary>
		/// Custom mesh that is used to render the highlight
		/// </summary>
		private Mesh mMesh;

		/// <summary>
		/// Used when Expand text is enabled so we know where the scroll view should be.
		/// </summary>
		public float mScrollTargetPosition;
		
		/// <summary>
		/// Text background
		/// </summary>
		public Image mImageBackground;

		/// <summary>
		/// The spacing for the hightlight
		/// </summary>
		Vector2 mHighlightSpacing = Vector2.zero;

		/// <summary>
		/// The min scroll speed for the text.
		/// </summary>
		float mMinScrollSpeed = 25.0f;

		/// <summary>
		/// The max scroll speed for the text.
		/// </summary>
		float mMaxScrollSpeed = 250.0f;

		/// <summary>
		/// Property used to enable or disable an input field, it also sets up <see cref="ScrollingExpandable"/>
		/// to clamp to the layer size instead of bounceing a the bounds.
		/// </summary>
		public override bool InteractionEnabled
		{
			get
			{
				return base.InteractionEnabled;
			}
			set
			{
				base.InteractionEnabled = value;
				if (value && InteractionType == InteractType.DragAndDrop)
				{
					mScrollRect.enabled = false;
				}
			}
		}

		/// <summary>
		/// Getter used to determine how the text should be parsed for input.
		/// </summary>
		public override InteractType InteractionType
		{
			get
			{
				return base.InteractionType;
			}
			set
			{
				base.InteractionType = value;
				if (value == InteractType.DragAndDrop)
				{
					mScrollRect.enabled = false;
				}
			}
		}

		/// <summary>
		/// Mesh used to draw the highlight, if required it creates the mesh.
		/// </summary>
		protected Mesh mesh
		{
			get
			{
				if (mMesh == null)
				{
					mMesh = new Mesh();
				}

				return mMesh;
			}
		}

		/// <summary>
		/// Property that the Text text widget.
		/// </summary>
		public Text TextComponent
		{
			get
			{
				return mTextComponent;
			}
		}

		/// <summary>
		/// Text that is set on the text widget so it can change from the XML file.
		/// </summary>
		public override string Text
		{
			get
			{
				if (mData == null) {
					return "NO TEXT FOUND!";
				}
				
				return GetVariableValue<string>("text");
			}
			set
			{
				// Setting the text to the value it already has does nothing, so no event fires and
				// the timers are kept.
				if (GetVariableValue("text") == value) {
					return;
				}

				if (mTextComponent != null)
				{
					mTextComponent.text = value;
				}

				if (mData != null)
				{
					SetVariableValue("text", value, true);

					// New text invalidates the word timings, which index characters in the old
					// text, so they are dropped.
					mData.texttimers = new List<TextHighlight>();
				}

				if (EventTextChanged != null)
				{
					EventTextChanged();
				}
			}
		}

		/// <summary>
		/// Color property that is used for the text widget (may remove later)
		/// </summary>
		public override Color Color
		{
			get
			{
               return mTextComponent.color;
			}
			set
			{
				mTextComponent.color = value;
			}
		}
		
		/// <summary>
		/// Highlight color
		/// </summary>
		public Color HighlightColor
		{
			get
			{
				return mHighlightColor;
			}
			set
			{
				mHighlightColor = value;
				UpdateGeometry();
			}
		}

		/// <summary>
		/// Background text color go function on <see cref="mImageBackground"/>.
		/// </summary>
		public Color BackgroundColor
		{
			get
			{
				if (mImageBackground != null)
				{
					return mImageBackground.color;
				}

				return Color.white;
			}
			set
			{
				if (mImageBackground != null)
				{
					mImageBackground.color = value;
				}
			}
		}

		/// <summary>
		/// Enum helper that drives what the alignment property is set on the text widget
		/// it also assigns anything else that is needed to make the scroll rect to clamp to
		/// the parent layer.
		/// </summary>
		public TextAnchor Alignment
		{
			get
			{
				return mTextComponent.alignment;
			}
			set
			{
                mTextComponent.alignment = value;
                // Clamped holds the content in bounds while the anchors move; EUpdateScrollRect
                // puts it back to Elastic after the frame ends.
                mScrollRect.movementType = ScrollRect.MovementType.Clamped;

                switch (value)
				{
					case TextAnchor.UpperLeft:
					case TextAnchor.UpperCenter:
					case TextAnchor.UpperRight:
						// Content is anchored to the edge that matches the text alignment, so any
						// extra height grows away from that edge.
						mScrollRect.content.anchorMin = new Vector2(0.0f, 1.0f);
						mScrollRect.content.anchorMax = Vector2.one;
						mScrollRect.content.pivot = new Vector2(0.5f, 1.0f);
						mScrollRect.content.anchoredPosition = Vector2.zero;
						break;

					case TextAnchor.MiddleLeft:
					case TextAnchor.MiddleCenter:
					case TextAnchor.MiddleRight:
						mScrollRect.content.anchorMin = new Vector2(0.0f, 0.5f);
						mScrollRect.content.anchorMax = new Vector2(1.0f, 0.5f);
						mScrollRect.content.pivot = Vector2.one * 0.5f;
						mScrollRect.content.anchoredPosition = Vector2.zero;
						break;

					case TextAnchor.LowerLeft:
					case TextAnchor.LowerCenter:
					case TextAnchor.LowerRight:
						mScrollRect.content.anchorMin = Vector2.zero;
						mScrollRect.content.anchorMax = new Vector2(1.0f, 0.0f);
						mScrollRect.content.pivot = new Vector2(0.5f, 0.0f);
						mScrollRect.content.anchoredPosition = Vector2.zero;
						break;
				}

				if (gameObject.activeSelf && gameObject.activeInHierarchy)
				{
					StartCoroutine(EUpdateScrollRect());
				}
			}
		}

		/// <summary>
		/// Visibility of the background image.
		/// </summary>
		public bool IsBackgroundVisible
		{
			get
			{
				return mImageBackground.gameObject.activeSelf;
			}
			set
			{
				mImageBackground.gameObject.SetActive(value);
			}
		}

		/// <summary>
		/// Gets or sets the alignbygeometry on the text widget
		/// </summary>
		public bool AlignByGeometry
		{
			get
			{
				if (mTextComponent != null)
				{
					return mTextComponent.alignByGeometry;
				}

				return false;
			}
			set
			{
				if (mTextComponent != null)
				{
					mTextComponent.alignByGeometry = value;
				}
			}
		}

		/// <summary>
		/// Set if the text can "expand" or not.
		/// IF true then it exceeds the parent layer and user can scroll a text component (typically text reveal).
		/// Otherwise when false normal text behavioru (like standard text page layers).
		/// </summary>
		public bool CanExpand
		{
			get
			{
               if (mScrollRect != null)
               {
	               return mScrollRect.CanResize;
               }

               return false;
			}
			set
			{
				if (mScrollRect != null)
				{
					mScrollRect.CanResize = value;
				}
			}
		}

		/// <summary>
		/// Determines if the Active state of the layer and updates any scroll rect settings.
		/// </summary>
		public override bool Active
		{
			get
			{
				return base.Active;
			}
			set
			{
				// When Config's debug flag mHideTextLayers is set, a text layer on a page without a game
				// (empty gametype) is kept inactive whatever value is asked for.
				if (Config.Instance.mHideTextLayers && Page.mData.gametype == "")
				{
					base.Active = false;
					return;
				}

				base.Active = value;

				if (gameObject.activeSelf && gameObject.activeInHierarchy)
				{
					StartCoroutine(EUpdateScrollRect());
				}
			}
		}

		IEnumerator EUpdateScrollRect()
		{
			yield return new WaitForEndOfFrame();

			if (mScrollRect == null)
			{
				yield return null;
			}

			if (mScrollRect.content != null)
			{
				mScrollRect.content.anchoredPosition = Vector2.zero;
			}

			mScrollRect.velocity = Vector2.zero;
			mScrollRect.movementType = ScrollRect.MovementType.Elastic;
		}

		/// <summary>
		/// Enable highlights just doesn't show/hide them before playing (typically for stories)
		/// </summary>
		public bool HighlightEnabled
		{
			get
			{
				return mHighlightEnabled;
			}
			set
			{
				mHighlightEnabled = value;
				// Turning highlights off only hides the mesh through alpha, so the timing and
				// scroll state keep running.
				mHighlightRenderer.SetAlpha(value ? 1.0f : 0.0f);
			}
		}

		/// <summary>
		/// Overriden Awake function to cache components
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			Type = LayerType.Text;

			mHighlightRectTrans = mHighlight.GetComponent<RectTransform>();
			mHighlightRenderer = mHighlight.GetComponent<CanvasRenderer>();
			// The highlight renderer uses the text's modified material with a plain white texture,
			// so the mesh is drawn in solid vertex colour but stays under the same clipping and
			// masking as the text.
			mHighlightRenderer.SetMaterial(mTextComponent.GetModifiedMaterial(Graphic.defaultGraphicMaterial), Texture2D.whiteTexture);

			// Ignoring layout keeps the highlight object from being resized or moved by a layout
			// group on the parent.
			LayoutElement component = mHighlight.AddComponent<LayoutElement>();
			component.ignoreLayout = true;

			mHighlight.hideFlags = HideFlags.DontSave;
			mHighlight.layer = gameObject.layer;
		}

		/// <summary>
		/// Overriden Start method which does nothing just to prevent issues with the UI ICanvasElement Rebuild
		/// functions.
		/// </summary>
		protected override void Start()
		{
			base.Start();
		}

		/// <summary>
		/// Uses to register events on the text widget used to determine when to rebuild the HighlighColor.
		/// </summary>
		void OnEnable()
		{
			if (mHighlightRenderer != null)
			{
				mHighlightRenderer.SetMaterial(mTextComponent.GetModifiedMaterial(Graphic.defaultGraphicMaterial), Texture2D.whiteTexture);
			}

			if (mTextComponent != null)
			{
				// Any change to the text's vertices or material triggers a matching rebuild of the
				// highlight, so it follows reflowed text.
				mTextComponent.RegisterDirtyVerticesCallback(MarkGeometryAsDirty);
				mTextComponent.RegisterDirtyMaterialCallback(UpdateHighlightMaterial);
			}

			StartCoroutine(EUpdateScrollRect());
		}

		/// <summary>
		/// Uses to unregister events on the text widget used to determine when to rebuild the HighlighColor.
		/// </summary>
		void OnDisable()
		{
			if (mTextComponent != null)
			{
				mTextComponent.UnregisterDirtyVerticesCallback(MarkGeometryAsDirty);
				mTextComponent.UnregisterDirtyMaterialCallback(UpdateHighlightMaterial);
			}

			// Taken out of the rebuild queue so the canvas does not rebuild a disabled element.
			CanvasUpdateRegistry.UnRegisterCanvasElementForRebuild(this);
		}

		/// <summary>
		/// Typical and overriden update function used to update highlight and scroll.
		/// </summary>
		protected override void Update()
		{
			base.Update();

			// A dirty flag set elsewhere is handled here on the next frame: the highlight mesh is
			// queued for rebuild and its material refreshed.
			if (mMarkDirty)
			{
				MarkGeometryAsDirty();
				UpdateHighlightMaterial();
				mMarkDirty = false;
			}

			// While the page is paused the scroll stops where it is, but pending geometry is still
			// redrawn above.
			if (mPage != null && mPage.mIsPaused)
			{
				return;
			}

			AssignPositioningIfNeeded();
			
			if (mHighlightEnabled || mPage.CanAutoScroll)
			{
				// Auto-scroll runs only after a highlight has been set and never while the user is
				// dragging the scroll view; otherwise the two would fight over the content
				// position.
				if (mHighlightEnd != 0 && !mIsInteracing)
				{
					// Within a tenth of a unit the content counts as arrived and is not moved
					// again, so it does not jitter around the target.
					if (Mathf.Abs(mScrollRect.content.anchoredPosition.y - mScrollTargetPosition) < 0.1f)
					{
						return;
					}

					// lerp between lowest and highest scroll speeds, bell cruve to prevent snapping stop
					float t = Mathf.Clamp01(Mathf.Abs(mScrollRect.content.anchoredPosition.y - mScrollTargetPosition) / 200.0f);
					float speed = Mathf.Lerp(mMinScrollSpeed, mMaxScrollSpeed, t);

					// Only the vertical scroll is driven; the horizontal position is forced back
					// to 0 each frame.
					float yPos = Mathf.MoveTowards(mScrollRect.content.anchoredPosition.y, mScrollTargetPosition, speed * Time.deltaTime);
					mScrollRect.content.anchoredPosition = new Vector2(0, yPos);
				}
			}
		}

		/// <summary>
		/// Overriden OnDestroy method to clean up highlight widget.
		/// </summary>
		void OnDestroy()
		{
			if (mHighlightRenderer != null)
			{
				mHighlightRenderer.Clear();
			}

			if (mMesh != null)
			{
				DestroyImmediate(mMesh);
			}

			mMesh = null;
			
			if (mImageBackground != null)
			{
				mImageBackground.gameObject.SetActive(false);
			}
		}

		private string GetTagValue(string aText, string aTag)
		{
			string search = "<" + aTag;
			int idxStart = aText.IndexOf(search, StringComparison.CurrentCulture);
			if (idxStart == -1)
			{
				return "";
			}

			int valueStart = -1;

			// The value runs from just after the last '=' to the first '>' after the tag name, so
			// "<size=-8>" gives "-8".
			for (int i = idxStart + search.Length; i < aText.Length; ++i)
			{
				char c = aText[i];
				if (c == '=')
				{
					valueStart = i + 1;
				}

				if (c == '>')
				{
					return aText.Substring(valueStart, i - valueStart);
				}
			}

			return "";
		}

		/// <summary>
		/// Overriden Load function that loads all the data from <see cref="Xml.Layer"/>.
		/// </summary>
		public override void Load(Page aPage, Xml.Layer aData)
		{
			// Older data with no variables has them built here from its plain fields, before
			// anything below (the base Load's ResetTransform too) reads a variable.
			mData = aData;
			ConvertToNewVariableSystem();

			base.Load(aPage, aData);

			// take out <size> stuff in the closed captioning
			if (GetVariableValue("text").Contains("<size"))
			{
				string text = GetVariableValue("text");

				// size is in percentage of the size property. <size=-8>
				string size = GetTagValue(text, "size");

				text = System.Text.RegularExpressions.Regex.Replace(text, @"<(size|/size)[^>]*>", string.Empty);
				SetVariableValue("text", text, true);

				// set new font size, "size" is typically <size=-8>
				float sizePercent;
				if (float.TryParse(size, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out sizePercent))
				{
					int newFontSize = Mathf.RoundToInt(mData.GetVariable<int>("fontsize") * (100.0f + sizePercent) / 100.0f);
					mData.SetVariable<string>("fontsize", newFontSize.ToString(System.Globalization.CultureInfo.InvariantCulture));
				}

			}

			if (!string.IsNullOrEmpty(GetVariableValue("text")))
			{
				mTextComponent.text = GetVariableValue("text");
			}

			if (mData.HasVariable("alignbygeometry"))
			{
				mTextComponent.alignByGeometry = mData.GetVariable<bool>("alignbygeometry");
			}
			
			mTextComponent.color = mData.GetVariable<Color>("color");
			mTextComponent.fontSize = mData.GetVariable<int>("fontsize");
			mTextComponent.fontStyle = (FontStyle)mData.GetVariable<int>("fontstyle");
			Alignment = (TextAnchor)mData.GetVariable<int>("textalignment");
			mTextComponent.lineSpacing = mData.GetVariable<float>("linespacing");
			CanExpand = mData.GetVariable<bool>("canexpand");

			if (Config.Instance != null)
			{
				FontData fontData = Config.Instance.GetFontData(mData.GetVariable<string>("textfont"));
				mTextComponent.font = (fontData != null) ? fontData.mFontAsset : Config.Instance.GetDefaultFont();
				mHighlightSpacing = (fontData != null) ? fontData.mHighlightSpacing : Vector2.zero;
			}

			AssignPositioningIfNeeded();
			LoadTextBackground();

			// Events are added on every Load, so loading the same layer twice would register each
			// handler twice.
			mPage.EventPagePlay += OnPlay;
			mPage.EventPageResume += OnResume;
			mPage.EventPagePause += OnPause;
			mPage.EventPageStop += OnStop;

			if (mScrollRect != null)
			{
				// Scrolling stays off until the page plays; OnPlay decides then whether the text
				// is tall enough to need it.
				mScrollRect.enabled = false;
			}

			if (gameObject.activeSelf && gameObject.activeInHierarchy)
			{
				StartCoroutine(EUpdateScrollRect());
			}
			
			LoadFinished();
		}
		
		public override void ResetTransform()
		{
			base.ResetTransform();
			
			//reset color and background color
			Color = this.GetVariableValue<Color>("color");
			BackgroundColor = this.GetVariableValue<Color>("textbackgroundcolor");
		}

		void ConvertToNewVariableSystem()
		{
			// Data that already has any variables is taken as converted and left alone, even if
			// some entries are missing.
			if (mData.variables.Count > 0)
			{
				return;
			}
			
			// if these variables don't exist then we're reading from an Xml that hasn't built with the build tool yet
			// so we just create them by hand here

			// Graphic Value Update
			mData.SetVariable("color", mData.color);
			mData.SetVariable("highlightcolor" , mData.highlightcolor);
                        
			// Text Value Updates
			SetVariableValue("text", mData.text, true);
			mData.SetVariable("textfont", mData.textfont);
			mData.SetVariable<float>("fontsize", mData.fontsize);
			mData.SetVariable<int>("fontstyle" , mData.fontstyle);
			mData.SetVariable("textalignment", mData.textalignment);
			mData.SetVariable<float>("linespacing" , mData.linespacing);
			mData.SetVariable<int>("textbackgroundint" , mData.textbackgroundint);
			mData.SetVariable("textbackgroundcolor" , mData.textbackgroundcolor);
			mData.SetVariable<int>("textbackgroundborder", mData.textbackgroundborder);
		}

		public override void SetAnimationTime(float aTime)
		{
			base.SetAnimationTime(aTime);

			if (mAnimation == null || mImageBackground == null)
			{
				return;
			}
			
			Color originalColor = this.GetVariableValue<Color>("textbackgroundcolor");
			// Channel 1 of the layer animation tints the background; the colour is written only
			// when it differs from the stored one.
			Color color = mAnimation.GetAnimationColor(1, originalColor, aTime);
			if (originalColor != color)
			{
				mImageBackground.color = color;
			}
		}

		/// <summary>
		/// Callback to handle the base override on OnBeginDrag to check if text reveal or not.
		/// </summary>
		public override void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
		{
            if (mScrollRect.enabled)
			{
				// While the scroll view is active, a drag scrolls the text instead of moving the
				// layer, and auto-scroll waits until the drag is over.
				mIsInteracing = true;
				return;
			}
			
			base.OnBeginDrag(eventData);
		}
		
		/// <summary>
		/// Callback to handle the base override on OnEndDrag to check if text reveal or not.
		/// </summary>
		public override void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
		{
			if (mScrollRect.enabled)
			{
				StartCoroutine(EStopInteraction());
				return;
			}
			
			base.OnEndDrag(eventData);
		}

		IEnumerator EStopInteraction()
		{
			// The flag is cleared one frame after the drag ends, so auto-scroll does not grab the
			// content before the scroll view has finished that frame.
			yield return new WaitForEndOfFrame();

			if (mScrollRect == null || !mScrollRect.enabled)
			{
				yield return null;
			}

			if (mIsInteracing)
			{
				mIsInteracing = false;
			}
		}
		
		public override void UpdateFromVariable(string aName)
		{
			base.UpdateFromVariable(aName);
			
			switch (aName)
			{
				case "text":
					mTextComponent.text = GetVariableValue("text");
					break;
				case "color":
					mTextComponent.color = this.GetVariableValue<Color>("color");
					break;
				case "highlightcolor":
					HighlightColor = this.GetVariableValue<Color>("highlightcolor");
					break;
				case "textfont":
					if (Config.Instance != null)
					{
						FontData fontData = Config.Instance.GetFontData(mData.GetVariable<string>("textfont"));
						mTextComponent.font = (fontData != null) ? fontData.mFontAsset : Config.Instance.GetDefaultFont();
						mHighlightSpacing = (fontData != null) ? fontData.mHighlightSpacing : Vector2.zero;
					}
					break;
				case "fontsize":
					mTextComponent.fontSize = mData.GetVariable<int>("fontsize");
					break;
				case "fontstyle":
					mTextComponent.fontStyle = (FontStyle)mData.GetVariable<int>("fontstyle");
					break;
				case "textalignment":
					Alignment = (TextAnchor)mData.GetVariable<int>("textalignment");
					break;
				case "linespacing":
					mTextComponent.lineSpacing = mData.GetVariable<float>("linespacing");
					break;
				case "textbackgroundint":
				case "textbackgroundcolor":
				case "textbackgroundborder":
					LoadTextBackground();
					break;
				case "alignbygeometry":
					mTextComponent.alignByGeometry = mData.GetVariable<bool>("alignbygeometry");
					break;
				case "canexpand":
					CanExpand = mData.GetVariable<bool>("canexpand");
					break;
			}
		}

		public void LoadTextBackground()
		{
			if (mImageBackground == null)
			{
				return;
			}

			// A background index of 0 or less hides the background; any positive index picks a
			// sprite from the config.
			mImageBackground.gameObject.SetActive(mData.GetVariable<int>("textbackgroundint") > 0);
			
			if (mData.GetVariable<int>("textbackgroundint") > 0)
			{
				mImageBackground.sprite = Config.Instance.GetTextBackground(mData.GetVariable<int>("textbackgroundint"));
				BackgroundColor = mData.GetVariable<Color>("textbackgroundcolor");
				// The border pushes the background out past the text rect by the same amount on
				// every side.
				mImageBackground.rectTransform.offsetMin = Vector2.one * (-mData.GetVariable<int>("textbackgroundborder"));
				mImageBackground.rectTransform.offsetMax = Vector2.one * mData.GetVariable<int>("textbackgroundborder");
				
				if (mImageBackground.sprite != null)
				{
					// let's presume if any of the border edges have pixels that we're going to sliced type 9 it
					if (mImageBackground.sprite.border.magnitude > 0.0f)
					{
						mImageBackground.type = Image.Type.Sliced;
					}
					else
					{
						mImageBackground.type = Image.Type.Filled;                        
					}
				}
			}
		}

		/// <summary>
		/// Callback that is used in <see cref="EventPagePlay"/> and handles setting up highlights
		/// and any other properties.
		/// </summary>
		public void OnPlay()
		{
			// Each play starts from the first timed word with no highlight showing.
			mHighlightIndex = 0;
			mHighlightStart = 0;
			mHighlightEnd = 0;

			if (Config.Instance != null)
			{
				FontData fontData = Config.Instance.GetFontData(mData.GetVariable<string>("textfont"));
				mHighlightSpacing = (fontData != null) ? fontData.mHighlightSpacing : Vector2.zero;
			}

            // A drag-and-drop layer that cannot expand keeps scrolling off; the scroll view would
            // otherwise take the drag meant for the layer.
            if (!InteractionEnabled || InteractionType != InteractType.DragAndDrop || CanExpand)
            {
				// set to the parent rect then the TextWidget, we're just trying to to give the text room to slide
				mScrollRect.enabled = Transform.sizeDelta.y < mTextComponent.GetComponent<RectTransform>().sizeDelta.y;
			}
			else
			{
				mScrollRect.enabled = false;
			}
		}
		
		/// <summary>
		/// Callback that is used in <see cref="EventPagePause"/> and handles setting up highlights
		/// and any other properties.
		/// </summary>
		public void OnPause()
		{
			mScrollRect.enabled = false;
		}
		
		/// <summary>
		/// Callback that is used in <see cref="EventPageResume"/> and handles setting up highlights
		/// and any other properties.
		/// </summary>
		public void OnResume()
		{
			if (!InteractionEnabled || InteractionType != InteractType.DragAndDrop || CanExpand)
			{
				// set to the parent rect then the TextWidget, we're just trying to to give the text room to slide
				mScrollRect.enabled = Transform.sizeDelta.y < mTextComponent.GetComponent<RectTransform>().sizeDelta.y;
			}
			else
			{
				mScrollRect.enabled = false;
			}
		}

		/// <summary>
		/// Callback that is used in <see cref="EventPageStop"/> and handles setting up highlights
		/// and any other properties.
		/// </summary>
		public void OnStop()
		{
			mScrollRect.enabled = false;
			ClearHighlight();
		}
		
		/// <summary>
		/// Moves the highlight to the given point in time or forces is to jump a certain point.
		/// </summary>
		public void SetHighlight(float aTime, bool aJump = false)
		{
			if (!aJump)
			{
				// Once every timed word has been shown, later calls in timed mode do nothing until
				// OnPlay resets the index.
				if (mHighlightIndex >= mData.texttimers.Count)
				{
					return;
				}
			}
			
			if (aJump)
			{
				mHighlightIndex = 0;
				bool anyFound = false;

				// In jump mode the last entry whose time is at or before the given time wins,
				// which assumes the timers are sorted by time.
				for (int i = 0; i < mData.texttimers.Count; ++i)
				{
					if (aTime > mData.texttimers[i].time || Mathf.Abs(aTime - mData.texttimers[i].time) < Mathf.Epsilon)
					{
						mHighlightIndex = i;
						anyFound = true;
					}
				}

				if (anyFound)
				{
					mHighlightStart = mData.texttimers[mHighlightIndex].start;
					mHighlightEnd = mData.texttimers[mHighlightIndex].end;
					// The index is left one past the shown entry, so timed calls carry on from the
					// next word.
					mHighlightIndex++;

					UpdateGeometry();
					UpdateScrollTarget();
					if (EventHighlightChanged != null)
					{
						EventHighlightChanged(this);
					}
				}
				else
				{
					mHighlightStart = 0;
					mHighlightEnd = 0;

					UpdateGeometry();
				}
			}
			else
			{
				// In timed mode the highlight advances at most one word per call, and only once
				// the current entry's time has been passed; a long frame catches up over the
				// following frames.
				if (mData.texttimers[mHighlightIndex].time < aTime && mHighlightIndex < mData.texttimers.Count)
				{
					mHighlightStart = mData.texttimers[mHighlightIndex].start;
					mHighlightEnd = mData.texttimers[mHighlightIndex].end;
					mHighlightIndex++;

					UpdateGeometry();
					UpdateScrollTarget();
					if (EventHighlightChanged != null)
					{
						EventHighlightChanged(this);
					}
				}
			}
		}

		/// <summary>
		/// Getter to get the first hightlight time, not really used just for debugging
		/// </summary>
		public float GetFirstHighlightTime()
		{
			if (mData.texttimers.Count > 0)
			{
				return mData.texttimers[0].time;
			}
			
			return 0.0f;
		}
		
		/// <summary>
		/// Getter to get the last hightlight time, not really used just for debugging
		/// </summary>
		public float GetLastHighlightTime()
		{
			if (mData.texttimers.Count > 0)
			{
				return mData.texttimers[mData.texttimers.Count - 1].time;
			}
			
			return 0.0f;
		}

		/// <summary>
		/// Updates the target while the text is scrolling to the highlight.
		/// </summary>
		private void UpdateScrollTarget()
		{
			float layerHeight = mTransform.sizeDelta.y;
			float textHeight = mScrollRect.content.sizeDelta.y;
			// Text that fits inside the layer leaves the target unchanged, because there is
			// nothing to scroll.
			if (textHeight < layerHeight)
			{
				return;
			}

			TextGenerator textGenerator = mTextComponent.cachedTextGenerator;
			if (textGenerator.lineCount <= 0)
			{
				return;
			}

			int characterStartLine = DetermineCharacterLine(mHighlightStart, textGenerator);
			int characterEndLine = DetermineCharacterLine(mHighlightEnd, textGenerator);
			// Line positions from the text generator are in pixels; dividing by pixelsPerUnit
			// brings them into the same units as the rect sizes.
			float characterStartY = textGenerator.lines[characterStartLine].topY / mTextComponent.pixelsPerUnit;
			float characterEndY = (textGenerator.lines[characterEndLine].topY - textGenerator.lines[characterEndLine].height) / mTextComponent.pixelsPerUnit;

			// The target is the middle of the highlighted word's vertical span, from the top of
			// its first line to the bottom of its last line.
			float characterY = (characterStartY + characterEndY) * 0.5f;
			float targetHeight = 0;

            switch (mTextComponent.alignment)
            {
                case TextAnchor.MiddleLeft:
                case TextAnchor.MiddleCenter:
                case TextAnchor.MiddleRight:
                    targetHeight = Mathf.Abs(characterY) - textHeight * 0.5f;
                    break;

                case TextAnchor.LowerLeft:
                case TextAnchor.LowerCenter:
                case TextAnchor.LowerRight:
                    // Bottom-aligned content is anchored at the bottom, so the same distance is
                    // measured from the bottom and negated, within 0 and minus the overflow.
                    targetHeight = -Mathf.Clamp(textHeight - Mathf.Abs(characterY) - layerHeight * 0.5f, 0, textHeight - layerHeight);
                    break;

                case TextAnchor.UpperLeft:
                case TextAnchor.UpperCenter:
                case TextAnchor.UpperRight:
                    // Top-aligned text scrolls so the word sits at the layer's middle, kept
                    // between 0 and the overflow. With a 300 high layer, 900 high text and a word
                    // 600 down, the target is 450.
                    targetHeight = Mathf.Clamp(Mathf.Abs(characterY) - layerHeight * 0.5f, 0, textHeight - layerHeight);
                    break;
            }

            mScrollTargetPosition = targetHeight;
		}
		
		/// <summary>
		/// Setter to reset the text, currently does nothing.
		/// </summary>
		public void ResetText()
		{
		}

		/// <summary>
		/// Setter to clear the highlight at a certain point.
		/// </summary>
		public void ClearHighlight()
		{
			mHighlightStart = 0;
			mHighlightEnd = 0;
			UpdateGeometry();
		}
		
		void MarkGeometryAsDirty()
		{
			CanvasUpdateRegistry.RegisterCanvasElementForGraphicRebuild(this);
		}
		
		
		private void UpdateHighlightMaterial()
		{
			if (mTextComponent != null && mHighlightRenderer != null)
			{
				mHighlightRenderer.SetMaterial(mTextComponent.GetModifiedMaterial(Graphic.defaultGraphicMaterial), Texture2D.whiteTexture);
			}
		}

		public virtual void Rebuild(CanvasUpdate update)
		{
			// The mesh is rebuilt only in the late pre-render pass, after the text generator has
			// laid out the current text.
			if (update == CanvasUpdate.LatePreRender)
			{
				UpdateGeometry();
			}
		}

		public virtual void LayoutComplete()
		{
		}

		public virtual void GraphicUpdateComplete()
		{
		}

		public virtual bool IsDestroyed()
		{
			// Unity's overloaded equality makes a destroyed object compare equal to null.
			return this == null;
		}

		private void UpdateGeometry()
		{
			if (mHighlightRenderer == null)
			{
				return;
			}
			
			OnFillVBO(mesh);
			mHighlightRenderer.SetMesh(mesh);
		}
		
		private void AssignPositioningIfNeeded()
		{
			if (mTextComponent == null || mHighlightRectTrans == null)
			{
				return;
			}

			// The highlight's transform copies the text widget's, so positions worked out from the
			// text generator line up with the highlight mesh; the copy is done only when something
			// differs.
			if (mHighlightRectTrans.localPosition != mTextComponent.rectTransform.localPosition ||
			    mHighlightRectTrans.localRotation != mTextComponent.rectTransform.localRotation ||
			    mHighlightRectTrans.localScale != mTextComponent.rectTransform.localScale ||
			    mHighlightRectTrans.anchorMin != mTextComponent.rectTransform.anchorMin ||
			    mHighlightRectTrans.anchorMax != mTextComponent.rectTransform.anchorMax ||
			    mHighlightRectTrans.anchoredPosition != mTextComponent.rectTransform.anchoredPosition ||
			    mHighlightRectTrans.sizeDelta != mTextComponent.rectTransform.sizeDelta ||
			    mHighlightRectTrans.pivot != mTextComponent.rectTransform.pivot)
			{
				mHighlightRectTrans.localPosition = mTextComponent.rectTransform.localPosition;
				mHighlightRectTrans.localRotation = mTextComponent.rectTransform.localRotation;
				mHighlightRectTrans.localScale = mTextComponent.rectTransform.localScale;
				mHighlightRectTrans.anchorMin = mTextComponent.rectTransform.anchorMin;
				mHighlightRectTrans.anchorMax = mTextComponent.rectTransform.anchorMax;
				mHighlightRectTrans.anchoredPosition = mTextComponent.rectTransform.anchoredPosition;
				mHighlightRectTrans.sizeDelta = mTextComponent.rectTransform.sizeDelta;
				mHighlightRectTrans.pivot = mTextComponent.rectTransform.pivot;
			}
		}

		/// <summary>
		/// Check to see if the given mesh needs to be redrawn with the new vertexes.
		/// This also calculates the offset that is applied in GenerateHighlight.
		/// </summary>
		private void OnFillVBO(Mesh vbo)
		{
			using (var helper = new VertexHelper())
			{
				Rect rect = mTextComponent.rectTransform.rect;
				Vector2 size = rect.size;

				Vector2 textAnchorPivot = UnityEngine.UI.Text.GetTextAnchorPivot(mTextComponent.alignment);
				Vector2 refPoint = Vector2.zero;
				
				refPoint.x = Mathf.Lerp(rect.xMin, rect.xMax, textAnchorPivot.x);
				refPoint.y = Mathf.Lerp(rect.yMin, rect.yMax, textAnchorPivot.y);

				// The offset copies the text widget's pixel snapping so the highlight mesh sits on
				// the same pixel grid as the glyphs it lies behind.
				Vector2 offset = (mTextComponent.PixelAdjustPoint(refPoint) - refPoint) + Vector2.Scale(size, textAnchorPivot);
				// Only the fractional part is kept, rounded to the nearest pixel: 3.7 becomes -0.3
				// and 3.2 becomes 0.2.
				offset.x = offset.x - Mathf.Floor(0.5f + offset.x);
				offset.y = offset.y - Mathf.Floor(0.5f + offset.y);

				GenerateHightlight(helper, offset);

				helper.FillMesh(vbo);
			}
		}
		
		/// <summary>
		/// Handles the logic to drawing the geometry mesh highlight.
		/// It take the HighlighStart and End and constructs crazy amount of math
		/// to draw a highlight behind the word on the correct text component lines.
		/// </summary>
		private void GenerateHightlight(VertexHelper vbo, Vector2 roundingOffset)
		{
			// Takes the highlight range from mHighlightStart and mHighlightEnd;
			// if end is less than start then use the end as start, and start as end
			int startChar = mHighlightStart;
			int endChar = mHighlightEnd;
			// Reversed ranges are swapped so the loop below still runs from low to high; with
			// start 12 and end 5 it highlights characters 5 to 11 after the decrement.
			if (startChar > endChar)
			{
				int swap = startChar;
				startChar = endChar;
				endChar = swap;
			}

			// HACK: subtract by one from endChacter because sometimes the build tool and XML doesn't load correctly
			// so we need tmore 1 character to show highlighting as in/out at the correct location.
			endChar--;

			TextGenerator textGenerator = mTextComponent.cachedTextGenerator;
			if (textGenerator.lineCount <= 0)
			{
				return;
			}

			int characterLine = DetermineCharacterLine(startChar, textGenerator);
			int charPositionLineEnd = GetLineEndPosition(textGenerator, characterLine);

			UIVertex vert = UIVertex.simpleVert;
			vert.uv0 = Vector2.zero;
			
			vert.color = mData.GetVariable<Color>("highlightcolor");

			// calculate highlight math for each character (on or across lines)
			// and draw the highlight mesh.
			for (int i = startChar; i <= endChar && i < textGenerator.characterCount; ++i)
			{
				if (i != charPositionLineEnd && i != endChar)
				{
					continue;
				}

				// grab the start and end cusor position and calculate the positions
				// the vertexra by using the font and line sizes.
				UICharInfo startInfo = textGenerator.characters[startChar];
				UICharInfo endInfo = textGenerator.characters[i];
				
				Vector2 startPosition = new Vector2(startInfo.cursorPos.x / mTextComponent.pixelsPerUnit, textGenerator.lines[characterLine].topY / mTextComponent.pixelsPerUnit);
				// The box height is always the full line height, whatever the glyph heights in the
				// word, so every word on a line gets a box of the same height.
				Vector2 endPosition = new Vector2((endInfo.cursorPos.x + endInfo.charWidth) / mTextComponent.pixelsPerUnit, startPosition.y - textGenerator.lines[characterLine].height / mTextComponent.pixelsPerUnit);

				// When a slice's right edge falls outside the text rect, it is pinned to the
				// rect's right edge so the quad never runs past the widget.
				if (endPosition.x > mTextComponent.rectTransform.rect.xMax || endPosition.x < mTextComponent.rectTransform.rect.xMin)
				{
					endPosition.x = mTextComponent.rectTransform.rect.xMax;
				}
				
				// apply highlight spacing if set
				startPosition.y += mHighlightSpacing.x;
				endPosition.y -= mHighlightSpacing.y;

				int firstVert = vbo.currentVertCount;

				// The four corners go counter-clockwise from bottom-left, so the triangles (0,1,2)
				// and (2,3,0) cover the whole rectangle.
				vert.position = new Vector3(startPosition.x, endPosition.y, 0.0f) + (Vector3)roundingOffset;
				vbo.AddVert(vert);

				vert.position = new Vector3(endPosition.x, endPosition.y, 0.0f) + (Vector3)roundingOffset;
				vbo.AddVert(vert);

				vert.position = new Vector3(endPosition.x, startPosition.y, 0.0f) + (Vector3)roundingOffset;
				vbo.AddVert(vert);

				vert.position = new Vector3(startPosition.x, startPosition.y, 0.0f) + (Vector3)roundingOffset;
				vbo.AddVert(vert);

				vbo.AddTriangle(firstVert, firstVert + 1, firstVert + 2);
				vbo.AddTriangle(firstVert + 2, firstVert + 3, firstVert);

				// increase the characther position and continue the highlight
				startChar = i + 1;
				characterLine++;
				charPositionLineEnd = GetLineEndPosition(textGenerator, characterLine);
			}
		}

		/// <summary>
		/// Gets line that the character is on, used for calculating highlight positioning.
		/// </summary>
		private int DetermineCharacterLine(int charPos, TextGenerator generator)
		{
			// Checks each line against the start of the next one; a position past every line
			// start, or past the end of the text, lands on the last line.
			for (int i = 0; i < generator.lineCount - 1; ++i)
			{
				if (generator.lines[i + 1].startCharIdx > charPos)
				{
					return i;
				}
			}

			return generator.lineCount - 1;
		}

		/// <summary>
		/// Gets the line start position, used in highlight calculation.
		/// </summary>
		private int GetLineStartPosition(TextGenerator gen, int line)
		{
			line = Mathf.Clamp(line, 0, gen.lines.Count - 1);
			return gen.lines[line].startCharIdx;
		}

		/// <summary>
		/// Gets the line end position, used in highlight calculation.
		/// </summary>
		private int GetLineEndPosition(TextGenerator gen, int line)
		{
			line = Mathf.Max(line, 0);
			if (line + 1 < gen.lines.Count)
				return gen.lines[line + 1].startCharIdx - 1;
			// The last line has no next line to read, so its end is the count of visible
			// characters, which lies one past the last visible index and so is only matched
			// through the end of the range.
			return gen.characterCountVisible;
		}
	}
}

/*
 * Renders a button-style layer from page data: a background image, a foreground image, and a text
 * label whose content, color, font and layout come from the layer's variables. Load first runs the
 * base loader, migrates legacy fields into variables, and applies the text settings. It then
 * requests up to two images, and each image callback bumps a shared counter. The callback that
 * brings the counter to its target calls LoadFinished, which hides any image slot left without a
 * texture. The Color and Text overrides keep the label in step with the base layer values after
 * loading.
 */
using SimpleFileBrowser;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

namespace Calrorio
{
	public class ButtonLayer : Layer
	{
		/// <summary>
		/// When true, a loaded background texture also resizes the layer to the texture's pixel
		/// size.
		/// </summary>
		public bool		 mResizeOnLoad;
		public RawImage	 mBackground;
		public RawImage	 mForeground;
		public Text		 mText;

		//-------------------------------------------------------------------------
		public RawImage Background
		{
			get{ return mBackground; }
		}

		//-------------------------------------------------------------------------
		public RawImage Foreground
		{
			get{ return mForeground; }
		}

		//-------------------------------------------------------------------------
		public Text TextComponent
		{
			get{ return mText; }
		}

		//-------------------------------------------------------------------------
		public override Color Color
		{
			get{ return base.Color; }
			set
			{
				base.Color = value;
				
				// With no Text component assigned, only the base color changes.
				if(mText != null)
				{
					mText.color = value;
				}
			}
		}

		//-------------------------------------------------------------------------
		public override string Text 
		{
			get{ return base.Text; }
			set
			{
				base.Text = value;
				mText.text = value;
			}
		}

		//-------------------------------------------------------------------------
		public override Vector2 DefaultSize
		{
			get
			{
				// The background texture's pixel size is the default size; without a texture the
				// layer falls back to 100 by 100.
				if(mBackground.texture != null)
				{
					return new Vector2(mBackground.texture.width, mBackground.texture.height);
				}
				
				return Vector2.one * 100;
			}
		}

		//-------------------------------------------------------------------------
		protected override void Awake()
		{
			base.Awake();
			
			Type = LayerType.Button;
		}

		//-------------------------------------------------------------------------
		protected override void Start()
		{
			base.Start();
		}

		//-------------------------------------------------------------------------
		public override void Load(Page aPage, Xml.Layer aData)
		{
			base.Load(aPage, aData);

			// Must run before the reads below: for data saved without variables, it fills the
			// variables from the legacy fields so every GetVariable call finds a value.
			ConvertToNewVariableSystem();

			mText.text = GetVariableValue("text");
			mText.color		   	 = mData.GetVariable<Color>("color");

			mText.fontSize		 = mData.GetVariable<int>("fontsize");
			mText.fontStyle		 = (FontStyle)mData.GetVariable<int>("fontstyle");
			mText.lineSpacing	 = mData.GetVariable<float>("linespacing");
			mText.alignment		 = (TextAnchor)mData.GetVariable<int>("textalignment");
			
			// Without a Config instance the font is left as it is; with one, an unknown font name
			// falls back to the default font.
			if(Config.Instance != null)
			{
				FontData aFontData = Config.Instance.GetFontData(mData.GetVariable<string>("textfont"));
				mText.font = aFontData != null ? aFontData.mFontAsset : Config.Instance.GetDefaultFont();
			}

			// load background & foreground
			mLoadCounter = 0;
			// Resource 0 is the background and resource 1 the foreground; any further entries are
			// not loaded.
			mLoadTarget  = Mathf.Min(mData.resources.Count, 2);

			// With no resources the target is zero, so loading finishes here. Example: two
			// resources give a target of 2, and LoadFinished runs on the second callback,
			// whichever image arrives last.
			if(mLoadCounter == mLoadTarget)
			{
				LoadFinished();
				return;
			}
			else if(mData.resources.Count > 0)
			{
				LoadResource(mData.resources[0], 0);
			}
			
			if(mData.resources.Count > 1)
			{
				LoadResource(mData.resources[1], 1);
			}
		}

		//-------------------------------------------------------------------------
		void ConvertToNewVariableSystem()
		{
			// Any existing variable means the data is already in the new format, so the legacy
			// fields are left untouched.
			if(mData.variables.Count > 0)
			{
				return;
			}

			mData.SetVariable("color", 		 mData.color);
			SetVariableValue("text", mData.text, true);
			mData.SetVariable("textfont", 	 mData.textfont);
			mData.SetVariable<float>("fontsize", 	 mData.fontsize);
			mData.SetVariable("fontstyle",   mData.fontstyle);
			mData.SetVariable("textalignment", mData.textalignment);
			mData.SetVariable("linespacing", mData.linespacing);
		}

		//-------------------------------------------------------------------------
		public override void LoadResource(string aGuid, int aIndex=0)
		{
			// Marks the layer as loading until a callback reports back; an index other than 0 or 1
			// starts no load.
			mIsLoading = true;
			mIsLoaded  = false;

			switch(aIndex)
			{
			case 0: ResourceHandler.Instance.LoadImage(aGuid, OnBackgroundLoaded, true); break;
			case 1: ResourceHandler.Instance.LoadImage(aGuid, OnForegroundLoaded, true); break;
			}
		}

		//-------------------------------------------------------------------------
		public void OnBackgroundLoaded(string aGuid, Texture aTexture)
		{
			mBackground.texture = aTexture;
			// A null texture hides the image instead of drawing an empty rect.
			mBackground.enabled = aTexture != null;

			if(mBackground.texture != null && mResizeOnLoad == true)
			{
				// Resizes the transform first, then copies its size into Size and calls
				// UpdateFromTransform so the stored layer values match what is shown.
				mTransform.sizeDelta = new Vector2(mBackground.texture.width, mBackground.texture.height);
				Size = mTransform.sizeDelta;
				UpdateFromTransform();
			}

			OnResourceLoaded();
			
			// The counter is shared with the foreground callback, and the check uses >= so loading
			// still finishes if the counter passes the target.
			mLoadCounter++;
			
			if(mLoadCounter >= mLoadTarget)
			{
				LoadFinished();
			}
		}

		//-------------------------------------------------------------------------
		public void OnForegroundLoaded(string aGuid, Texture aTexture)
		{
			mForeground.texture = aTexture;
			mForeground.enabled = aTexture != null;
			
			OnResourceLoaded();
			mLoadCounter++;
			
			if(mLoadCounter >= mLoadTarget)
			{
				LoadFinished();
			}
		}

		//-------------------------------------------------------------------------
		public override void LoadFinished()
		{
			base.LoadFinished();
			
			// Also covers slots that never got a callback, such as the foreground when only one
			// resource was listed.
			if(mBackground.texture == null) mBackground.enabled = false;
			if(mForeground.texture == null) mForeground.enabled = false;
		}

		//-------------------------------------------------------------------------
		void OnDestroy()
		{
			// Drops the texture references held by both images when the layer is destroyed.
			mBackground.texture = null;
			mForeground.texture = null;
		}

		//-------------------------------------------------------------------------
		public override void UpdateFromVariable(string aName)
		{
			base.UpdateFromVariable(aName);
		}
	}
}

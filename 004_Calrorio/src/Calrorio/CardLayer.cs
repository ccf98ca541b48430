/*
 * Shows a flippable card layer with a back face, a front face, an inner image and a text label,
 * and reports flips to listeners and to the page's event actions. Load subscribes ResetState to
 * the page's play and stop events, applies text settings from variables, and requests up to three
 * images. Their callbacks share a counter, so LoadFinished runs once the last one arrives.
 * FlipCard starts the Animation clip for the opposite face and sets mIsFlipping. Update then polls
 * until the clip stops and fires the flipped-to-back or flipped-to-front event, depending on which
 * face object is active. OnDestroy removes the page subscriptions added in Load.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Calrorio
{
	public class CardLayer : Layer
    {
		/// <summary>
		/// Raised by FlipCard when a flip begins, before the OnCardFlip event actions run.
		/// </summary>
		public event LayerCallback EventFlipStart;
		public event LayerCallback EventFlippedToFront;
		public event LayerCallback EventFlippedToBack;
		
		public RawImage   mBack;
		public RawImage   mFront;
		public RawImage   mImage;
		public Text		  mText;
		
		public Animation  mAnimComponent;
		/// <summary>
		/// Set by FlipCard and cleared by Update once the clip stops, or by ResetState and
		/// ResetTransform; while it is set, further FlipCard calls are ignored.
		/// </summary>
		public bool 	  mIsFlipping;
		/// <summary>
		/// Clip names played on mAnimComponent; FlipCard picks the one for the face that is not
		/// currently visible.
		/// </summary>
		public string 	  mAnimFlipToFront="";
		public string 	  mAnimFlipToBack ="";
		
		//-------------------------------------------------------------------------
		public override Color Color
		{
			get{ return base.Color; }
			set
			{
				base.Color = value;
				
				if(mText != null)
				{
					mText.color = value;
				}
			}
		}

		//-------------------------------------------------------------------------
		public Text TextComponent
		{
			get{ return mText; }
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
		public bool IsBackVisible
		{
			// False while any clip plays on the card's Animation, so during a flip neither face
			// counts as visible.
			get{ return !mAnimComponent.isPlaying && mBack.gameObject.activeSelf; }
		}

		//-------------------------------------------------------------------------
		public bool IsFrontVisible
		{
			get{ return !mAnimComponent.isPlaying && mFront.gameObject.activeSelf; }
		}

		//-------------------------------------------------------------------------
		public override Vector2 DefaultSize
		{
			get
			{
				// Sized like the back texture, or 100 by 100 when there is no back image.
				if(mBack == null || mBack.texture == null)
				{
					return Vector2.one * 100;
				}
				
				return new Vector2(mBack.texture.width, mBack.texture.height);
			}
		}
		
		//-------------------------------------------------------------------------
		protected override void Awake()
		{
			base.Awake();
			
			Type = LayerType.Card;
		}

		//-------------------------------------------------------------------------
		protected override void Start()
		{
			base.Start();
		}
		
		//-------------------------------------------------------------------------
		protected override void Update()
		{
			base.Update();
			
			if(mIsFlipping == false)
			{
				return;
			}
			
			// while flipping and animation is not playing, we're done
			if(!mAnimComponent.isPlaying)
			{
				mIsFlipping = false;
				
				if(IsBackVisible)
				{
					if(EventFlippedToBack != null)
					{
						EventFlippedToBack( this );
					}
					
					FireEventActions(Xml.LayerEventType.OnCardFlippedToBack);
				}
				else if(IsFrontVisible)
				{
					if(EventFlippedToFront != null)
					{
						EventFlippedToFront( this );
					}

					FireEventActions(Xml.LayerEventType.OnCardFlippedToFront);
				}
			}
		}

		//-------------------------------------------------------------------------
		void OnDestroy()
		{
			mBack.texture  = null;
			mFront.texture = null;
			mImage.texture = null;

			// Mirrors the subscriptions made in Load, so the page stops calling ResetState on this
			// destroyed layer.
			mPage.EventPagePlay -= ResetState;
			mPage.EventPageStop -= ResetState;
		}

		//-------------------------------------------------------------------------
		public override void Load(Page aPage, Xml.Layer aData)
		{
			base.Load(aPage, aData);

			ConvertToNewVariableSystem();

			// Each Load adds another handler, so a layer loaded twice receives ResetState twice
			// per page event.
			mPage.EventPagePlay += ResetState;
			mPage.EventPageStop	+= ResetState;

			mText.text = GetVariableValue("text");
			mText.color		   	= mData.GetVariable<Color>("color");
			
			mText.fontSize		= mData.GetVariable<int>("fontsize");
			mText.fontStyle		= (FontStyle)mData.GetVariable<int>("fontstyle");
			mText.lineSpacing	= mData.GetVariable<float>("linespacing");
			mText.alignment		= (TextAnchor)mData.GetVariable<float>("textalignment");
			
			if(Config.Instance != null)
			{
				FontData aFontData  = Config.Instance.GetFontData(mData.GetVariable<string>("textfont"));
				mText.font = aFontData != null ? aFontData.mFontAsset : Config.Instance.GetDefaultFont();
			}

			// load back, front & image
			mLoadCounter = 0;
			// Resources map to back, front and inner image in that order; further entries are
			// not loaded.
			mLoadTarget  = Mathf.Min(mData.resources.Count, 3);

			// With no resources the target is zero and loading finishes at once. Example: two
			// resources give a target of 2, so the back and front callbacks must both arrive
			// before LoadFinished runs, and the inner image slot stays empty.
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

			if(mData.resources.Count > 2)
			{
				LoadResource(mData.resources[2], 2);
			}
		}

		//-------------------------------------------------------------------------
		void ConvertToNewVariableSystem()
		{
			// Skips migration once any variable exists, so the legacy fields are copied only the
			// first time.
			if(mData.variables.Count > 0)
			{
				return;
			}

			mData.SetVariable("color", 		 	mData.color);
			SetVariableValue("text", 		 	mData.text, true);
			mData.SetVariable("textfont", 	 	mData.textfont);
			mData.SetVariable<float>("fontsize", 	 	mData.fontsize);
			mData.SetVariable("fontstyle",   	mData.fontstyle);
			mData.SetVariable("textalignment", 	mData.textalignment);
			mData.SetVariable("linespacing", 	mData.linespacing);
		}

		//-------------------------------------------------------------------------
		public override void LoadResource(string aGuid, int aIndex=0)
		{
			// Indexes 0, 1 and 2 load into the back, front and image slots; any other index starts
			// no load but still marks the layer as loading.
			mIsLoading = true;
			mIsLoaded  = false;
			
			switch(aIndex)
			{
			case 0: ResourceHandler.Instance.LoadImage(aGuid, OnResource0Loaded, true); break;
			case 1: ResourceHandler.Instance.LoadImage(aGuid, OnResource1Loaded, true); break;
			case 2: ResourceHandler.Instance.LoadImage(aGuid, OnResource2Loaded, true); break;
			}
		}

		//-------------------------------------------------------------------------
		public void OnResource0Loaded(string aGuid, Texture aTexture)
		{
			mBack.texture = aTexture;
			mBack.enabled = aTexture != null;
			
			OnResourceLoaded();
			// The counter is shared with the other two callbacks; whichever callback reaches the
			// target finishes loading.
			mLoadCounter++;
			
			if(mLoadCounter >= mLoadTarget)
			{
				LoadFinished();
			}
		}

		//-------------------------------------------------------------------------
		public void OnResource1Loaded(string aGuid, Texture aTexture)
		{
			mFront.texture = aTexture;
			mFront.enabled = aTexture != null;
			
			OnResourceLoaded();
			mLoadCounter++;
			
			if(mLoadCounter >= mLoadTarget)
			{
				LoadFinished();
			}
		}

		//-------------------------------------------------------------------------
		public void OnResource2Loaded(string aGuid, Texture aTexture)
		{
			mImage.texture = aTexture;
			mImage.enabled = aTexture != null;
			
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
			
			// The back stays enabled even without a texture, while a front or image with no
			// texture is hidden.
			if(mBack.texture  == null) mBack.enabled  = true;
			if(mFront.texture == null) mFront.enabled = false;
			if(mImage.texture == null) mImage.enabled = false;
		}

		//-------------------------------------------------------------------------
		public override void ResetTransform()
		{
			base.ResetTransform();

			if(mBack.texture  == null) mBack.enabled  = true;
			if(mFront.texture == null) mFront.enabled = false;
			if(mImage.texture == null) mImage.enabled = false;
			
			// Returns the card to its starting state: flip cancelled, clip stopped, and only the
			// back face object active.
			mIsFlipping = false;
			mAnimComponent.Stop();

			mBack.gameObject.SetActive(true);
			mFront.gameObject.SetActive(false);
			mImage.gameObject.SetActive(false);
		}

		//-------------------------------------------------------------------------
		public override void UpdateFromVariable(string aName)
		{
			base.UpdateFromVariable(aName);
		}
		
		//-------------------------------------------------------------------------
		public void FlipCard()
		{
			// Ignored during a flip, so one flip completes and fires its events before another
			// starts.
			if(mIsFlipping == true)
			{
				return;
			}
			
			mIsFlipping = true;

			// Any animation the base layer is playing is stopped before the flip clip starts.
			if(mIsPlayingAnimation)
			{
				StopAnimation(true);
			}
			
			// IsFrontVisible is true only when no clip plays and the front object is active, so a
			// card showing its back plays the flip-to-front clip.
			mAnimComponent.Play(IsFrontVisible ? mAnimFlipToBack : mAnimFlipToFront);

			if(EventFlipStart != null)
			{
				EventFlipStart(this);
			}

			FireEventActions(Xml.LayerEventType.OnCardFlip);
		}

		//-------------------------------------------------------------------------
		public void ResetState()
		{
			// Called on page play and stop; unlike ResetTransform, it cancels the flip but leaves
			// the face objects' active states as they are.
			mIsFlipping = false;

			if(mIsPlayingAnimation)
			{
				StopAnimation(true);
			}

			mAnimComponent.Stop();

			if(mBack.texture  == null) mBack.enabled  = true;
			if(mFront.texture == null) mFront.enabled = false;
			if(mImage.texture == null) mImage.enabled = false;
		}
	}
}

/*
 * Runs a word-ordering game in which draggable page layers must be dropped onto a target layer in
 * a set order. Load parses the JSON settings, resolves the target and every item layer (main guid
 * plus two alternates), and gives each layer a layout element sized like itself. It also stretches
 * a flow layout over the target so dropped layers line up. Play hooks each layer's drag events.
 * Every successful drop appends the layer's guid to mLayersInPlace, and once as many layers are
 * placed as there are items, they are compared position by position against the item list to end
 * the game or reset all layers. Stop unhooks the events Play added.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Calrorio
{
	public class WordOrdering : Game
	{
		[System.Serializable]
		public class Data
		{
			[System.Serializable]
			public class Item
			{
				public string guid = "";
				public string alt1 = "";
				public string alt2 = "";
			}

			public int           alignment;
			public float         spacingx;
			public float         spacingy;
			public string        target       = "";
			public List<string>  items        = new List<string>();         // deprecated: use 'itemsnew'
			public List<Item>    itemsnew     = new List<Item>();           // the items that should get placed in the target
			public string		 effectdrop   ="";						   // audio played when item is successfully dropped in the target
			public string		 effectfailed ="";						   // audio played when the user fails
			public string		 effectsuccess ="";

			public string animitemdrag = "";
			public string animitemsuccess = "";
			public string animitemfailed = "";							//animation played on the item when the player fails a level
		}

		public Data mData;

		public Layer			 mTarget;
		public RectTransform	 mLayoutRect;
		public FlowLayoutGroup	 mLayout;
		public AudioEffect		 mEffectDrop;
		public AudioEffect		 mEffectFailed;
		public AudioEffect		 mEffectSuccess;

		public List<Layer>		 mLayers        = new List<Layer>();
		/// <summary>
		/// Guids of the layers currently placed on the target, in drop order; this order is what
		/// gets checked against itemsnew.
		/// </summary>
		public List<string>		 mLayersInPlace = new List<string>();

		/// <summary>
		/// Counts every successful drop, re-drops included, and is reported as the number of
		/// attempts.
		/// </summary>
		int						 mStepCount;

		//-------------------------------------------------------------------------
		public override GamePlayResult mGamePlayResult
		{
			get
			{
				WordOrderingResult aResult = new WordOrderingResult(base.mGamePlayResult);

				aResult.mNumberOfAttempts = mStepCount;
				aResult.mNumberOfElements = mData.itemsnew.Count;
				return aResult;
			}
		}

		//-------------------------------------------------------------------------
		protected override void Awake()
		{
			base.Awake();
		}

		//-------------------------------------------------------------------------
		protected override void Start()
		{
			base.Start();
		}

		//-------------------------------------------------------------------------
		protected override void Update()
		{
			// Polls each frame while loading and calls OnLoaded once the loading check passes.
			if(mIsLoading == true && IsLoadingFinished())
			{
				OnLoaded();
			}
		}

		//-------------------------------------------------------------------------
		public override void Reset()
		{
			base.Reset();

			// Moves every item layer back under the page root, outside the layout, and leaves it
			// non-interactive until Play.
			foreach(Layer aLayer in mLayers)
			{
				if(aLayer.Transform != null)
				{
					aLayer.Transform.SetParent(mPage.mLayerRoot);
					aLayer.ResetInteraction();
					aLayer.ResetTransform();
					aLayer.InteractionEnabled = false;
				}
			}

			mLayersInPlace.Clear();
		}

		//-------------------------------------------------------------------------
		protected override void OnDestroy()
		{
			if(mLayout != null && mLayout.gameObject != null)
			{
				Destroy(mLayout.gameObject);
			}

			base.OnDestroy();
		}

		//-------------------------------------------------------------------------
		public override void Load(Page aPage, string aData, string aTypeId)
		{
			// Resetting before the base load returns any layers collected earlier to the page
			// root; mLayers itself is not cleared, and the Contains checks below keep it free of
			// duplicates.
			Reset();

			base.Load(aPage, aData, aTypeId);

			mData = JsonUtility.FromJson<Data>(mJsonData);

			if(mData == null) { return; }

			mTarget = mPage.GetLayer(mData.target);

			// convert
			if(mData.items.Count > 0 && mData.itemsnew.Count == 0)
			{
				// Legacy data listed bare guids, and each becomes an item with no alternates; this
				// runs only when itemsnew is empty, so the two lists are never merged.
				foreach(string aItem in mData.items)
				{
					Data.Item aItemNew = new Data.Item();
					aItemNew.guid = aItem;
					mData.itemsnew.Add(aItemNew);
				}
			}

			Layer aLayer = null;

			// Layers for the main guid and both alternates all become draggable, so mLayers can
			// hold more layers than there are items.
			foreach(Data.Item aItem in mData.itemsnew)
			{
				if(string.IsNullOrEmpty(aItem.guid) == false)
				{
					aLayer = mPage.GetLayer(aItem.guid);
					
					if(aLayer != null && mLayers.Contains(aLayer) == false)
					{
						mLayers.Add(aLayer);
					}
				}

				if(string.IsNullOrEmpty(aItem.alt1) == false)
				{
					aLayer = mPage.GetLayer(aItem.alt1);
					
					if(aLayer != null && mLayers.Contains(aLayer) == false)
					{
						mLayers.Add(aLayer);
					}
				}

				if(string.IsNullOrEmpty(aItem.alt2) == false)
				{
					aLayer = mPage.GetLayer(aItem.alt2);
					
					if(aLayer != null && mLayers.Contains(aLayer) == false)
					{
						mLayers.Add(aLayer);
					}
				}
			} 

			// setup layers
			foreach(Layer aLayer2 in mLayers)
			{
				if(aLayer2 == null) { continue; }
				
				aLayer2.InteractionType   = Layer.InteractType.DragAndDrop;
				aLayer2.InteractionTarget = mTarget;
				aLayer2.InteractionEnabled = false;

				LayoutElement aLayout = aLayer2.GetComponent<LayoutElement>();
				
				if(aLayout == null)
				{
					aLayout = aLayer2.gameObject.AddComponent<LayoutElement>();
				}

				// The flow layout sizes its children from LayoutElement, so each layer keeps its
				// own size when placed on the target.
				aLayout.preferredWidth  = aLayer2.Size.x;
				aLayout.preferredHeight = aLayer2.Size.y;
			}
			
			if(mTarget != null)
			{
				// Stretches the layout rect over the whole target with no rotation, scale or
				// offset, so placed words flow inside the target's bounds.
				mLayoutRect.SetParent(mTarget.Transform);
				mLayoutRect.localRotation = Quaternion.identity;
				mLayoutRect.localScale    = Vector3.one;
				
				mLayoutRect.anchorMin = Vector2.zero;
				mLayoutRect.anchorMax = Vector2.one;
				mLayoutRect.offsetMin = Vector2.zero;
				mLayoutRect.offsetMax = Vector2.zero;
			}

			// The stored integer is used directly as a TextAnchor value.
			mLayout.childAlignment = (TextAnchor)mData.alignment;
			mLayout.SpacingX       = mData.spacingx;
			mLayout.SpacingY       = mData.spacingy;

			mEffectDrop   = mPage.GetAudioEffect(mData.effectdrop);
			mEffectFailed = mPage.GetAudioEffect(mData.effectfailed);
		}

		//-------------------------------------------------------------------------
		public void OnLayerDragStart(Layer aLayer)
		{
			// Pulls a layer out of the layout as soon as it is dragged again, so the remaining
			// words reflow and the layer moves freely.
			if(aLayer.Transform.parent != mPage.mLayerRoot)
			{
				aLayer.Transform.SetParent(mPage.mLayerRoot);
			}
		}
		
		//-------------------------------------------------------------------------
		public void OnLayerInPlace(Layer aLayer)
		{
			bool bComplete = true; bool bCorrect = true;

			mStepCount++;

			if(mEffectDrop != null)
			{
				mEffectDrop.Play();
			}

			// Removing the guid first keeps each guid in the list once and moves a re-dropped
			// layer to the end of the order.
			if(mLayersInPlace.Contains(aLayer.Guid) == true)
			{
				mLayersInPlace.Remove(aLayer.Guid);
			}

			mLayersInPlace.Add(aLayer.Guid);

			// check if game is done yet
			if(mLayersInPlace.Count == mData.itemsnew.Count)
			{
				// Position i passes if it holds the item's guid or either alternate. Example:
				// items A, B, C dropped as A, C, B give [A, C, B]; at i = 1, C matches none of B's
				// three entries, so the round fails.
				for(int i = 0; i < mData.itemsnew.Count; i++)
				{
					// break if a single item is in the wrong position
					if(mData.itemsnew[i].guid != mLayersInPlace[i]
					&& mData.itemsnew[i].alt1 != mLayersInPlace[i]
					&& mData.itemsnew[i].alt2 != mLayersInPlace[i])
					{
						bCorrect = false; break;
					}
				}
			}
			else
			{
				// need to wait for the rest to drop
				bComplete = false; bCorrect = false;
			}

			// The dropped layer stays draggable and becomes a child of the layout, which places it
			// after the others.
			aLayer.InteractionEnabled = true;
			aLayer.Transform.SetParent(mLayoutRect);

			if(bComplete == true)
			{
				if(bCorrect == true)
				{
					GameOver(true);
				}
				else
				{
					// On a wrong order, every layer returns to its start, stays draggable for
					// another try, and plays the failure animation if it has one.
					foreach(Layer aLayer2 in mLayers)
					{
						aLayer2.Transform.SetParent(mPage.mLayerRoot);
						aLayer2.ResetInteraction();
						aLayer2.ResetTransform();
						aLayer2.InteractionEnabled = true;

						if(aLayer2.HasAnimation(mData.animitemfailed))
						{
							aLayer2.PlayAnimation(mData.animitemfailed, 0.0f, 1.0f, false);
						}
					}
				
					if(mEffectFailed != null)
					{
						mEffectFailed.Play();
					}
				
					// Clearing the list lets the next round count placements from zero.
					mLayersInPlace.Clear();
				}
			}
		}

		//-------------------------------------------------------------------------
		public void OnLayerDropped(Layer aLayer)
		{
			// A failed drop removes the layer's guid from the placed order, so the layer no longer
			// counts toward completion.
			if(mLayersInPlace.Contains(aLayer.Guid) == true)
			{
				mLayersInPlace.Remove(aLayer.Guid);
			}

			if(aLayer.HasAnimation(mData.animitemfailed))
			{
				aLayer.PlayAnimation(mData.animitemfailed, 0.0f, 1.0f, false);
			}
			
			if(mEffectDrop != null)
			{
				mEffectDrop.Play();
			}
		}

		//-------------------------------------------------------------------------
		public override void Play()
		{
			base.Play();

			// Each Play must be matched by a Stop, which removes these handlers again.
			foreach(Layer aLayer in mLayers)
			{
				aLayer.EventDragStart   += OnLayerDragStart;
				aLayer.EventDragSuccess += OnLayerInPlace;
				aLayer.EventDragFailed  += OnLayerDropped;
				aLayer.InteractionType   = Layer.InteractType.DragAndDrop;
				aLayer.InteractionEnabled = true;
				aLayer.InteractionTarget = mTarget;
			}

			mLayersInPlace.Clear();
		}

		//-------------------------------------------------------------------------
		public override void Stop()
		{
			base.Stop();

			foreach(Layer aLayer in mLayers)
			{
				aLayer.EventDragStart   -= OnLayerDragStart;
				aLayer.EventDragSuccess -= OnLayerInPlace;
				aLayer.EventDragFailed  -= OnLayerDropped;

				aLayer.Transform.SetParent(mPage.mLayerRoot);
				aLayer.ResetInteraction();
				aLayer.ResetTransform();
			}
		}

		//-------------------------------------------------------------------------
		public override void GameOver(bool aVictory=false)
		{
			// Interaction is disabled first, so no further drag can change the result once the
			// game ends.
			foreach(Layer aLayer in mLayers)
			{
				aLayer.InteractionType = Layer.InteractType.Disabled;
			}
			
			base.GameOver(aVictory);
			
			if(mEffectSuccess != null)
			{
				mEffectSuccess.Play();
			}
		}
	}
}

/*
 * A drag-to-target text game. Load reads pairs of layer names from JSON, makes each source
 * draggable onto its target and keeps the sources in mItems. Play and Stop attach and detach the
 * drag handlers. A success recounts the score from the layers and, once every source is placed,
 * requests game over. GameOver only sets a flag, and Update completes it once no click or
 * hold-start audio of any item is still playing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Calrorio
{
	public class TextCompletion : Game
	{
		[System.Serializable]
		public class Data
		{
			public int successaction;
			public List<Item> items = new List<Item>();
			public string successeffect = "";
			public string failedeffect = "";
		}
		[System.Serializable]
		public class Item
		{
			public string source = "";
			public string target = "";
		}

		public Data mData;

		/// <summary>
		/// Holds source layers only, one per JSON item whose two layers both exist. Its count is
		/// the number of elements and the maximum score.
		/// </summary>
		public List<Layer> mItems = new List<Layer>();

		public int mScore;

		public AudioEffect mEffectSuccess;
		public AudioEffect mEffectFailed;

		public bool mGameOverProcessing;
		public bool mGameOverVictory;


		int mNumberOfWrongAttempts;
		int mNumberOfCorrectAttempts;

        public override GamePlayResult mGamePlayResult =>
            new TextCompletionResult(base.mGamePlayResult)
            {
                mNumberOfElements = this.mItems.Count,
                mNumberOfWrongAttempts = this.mNumberOfWrongAttempts,
                mNumberOfCorrectAttempts = this.mNumberOfCorrectAttempts
            };

        protected override void Awake()
		{
			base.Awake();

		}

		protected override void Start()
		{
			base.Start();
		}

		protected override void Update()
		{
			if (mIsLoading && IsLoadingFinished())
			{
				OnLoaded();
			}

			// While a game over is pending, every item's OnClick and OnHoldStart audio targets are
			// checked. base.GameOver runs on the first frame in which none of them is playing.
			if (mGameOverProcessing)
			{
				bool processing = false;

				foreach (Layer l in mItems)
				{
					foreach (Xml.LayerAction action in l.mData.actions)
					{
						if (action.eventtype == (int)Xml.LayerEventType.OnClick || action.eventtype == (int)Xml.LayerEventType.OnHoldStart)
						{
							AudioEffect e = mPage.GetAudioEffect(action.target);
							if (e != null)
							{
								if (e.IsPlaying)
								{
									processing = true;
								}
							}
						}
					}
				}


				if (!processing)
				{
					base.GameOver(mGameOverVictory);
					mGameOverProcessing = false;
				}
			}
		}

		public override void Reset()
		{
			base.Reset();

			mScore = 0;

			mGameOverProcessing = false;
		}

		public override void Load(Page aPage, string aData, string aTypeId)
		{
			base.Load(aPage, aData, aTypeId);

			mData = JsonUtility.FromJson<Data>(mJsonData);

			if (mData == null)
			{
				return;
			}

			foreach (Item i in mData.items)
			{
				Layer source = mPage.GetLayer(i.source);
				Layer target = mPage.GetLayer(i.target);

				// Items whose source or target layer is missing are skipped and do not count
				// toward the score.
				if (source == null || target == null)
				{
					continue;
				}

				mItems.Add(source);

				source.InteractionType = Layer.InteractType.DragAndDrop;
				source.InteractionTarget = target;

				// Targets only receive drops, so their own interaction is turned off.
				target.InteractionType = Layer.InteractType.Disabled;
				target.InteractionTarget = null;

                target.InteractionEnabled = false;
			}


			if (!string.IsNullOrEmpty(mData.successeffect))
			{
				mEffectSuccess = mPage.GetAudioEffect(mData.successeffect);
			}

			if (!string.IsNullOrEmpty(mData.failedeffect))
			{
				mEffectFailed = mPage.GetAudioEffect(mData.failedeffect);
			}
		}

		protected override void OnLoaded()
		{
			base.OnLoaded();

		}

		public override void Play()
		{
			base.Play();

			foreach (Layer l in mItems)
			{
				l.EventDragSuccess += OnItemDragSuccess;
				l.EventDragFailed += OnItemDragFailed;
			}



			mScore = 0;
			OnScoreChanged();
		}

		public override void Stop()
		{
			base.Stop();

			mScore = 0;
			OnScoreChanged();

			foreach (Layer l in mItems)
			{
				l.EventDragSuccess -= OnItemDragSuccess;
				l.EventDragFailed -= OnItemDragFailed;

				l.InteractionEnabled = false;
				l.ResetTransform();
				l.StopInteraction();
				l.ResetInteraction();

				// Restores the text background that a successful drop hid.
				if (l.Type == Layer.LayerType.Text)
				{
					((TextLayer)l).LoadTextBackground();
				}
			}
		}

		public override bool HasScore()
		{
			return true;
		}

		public override float GetScoreNormalized()
		{
			// With no items this is 0/0, which gives NaN in float arithmetic.
			return (float)mScore / (float)mItems.Count;
		}

		public override string GetScoreText()
		{
			return mScore + "/" + mItems.Count;
		}

		public void OnItemDragSuccess(Layer aLayer)
		{

			mNumberOfCorrectAttempts++;



			if (mEffectSuccess != null)
			{
				mEffectSuccess.Play();
			}

			// The score is recounted from every item's success state rather than incremented, so
			// it always equals the number of sources currently placed.
			int score = 0;
			for (int i = 0; i < mItems.Count; i++)
			{
				if (mItems[i] == null)
				{
					continue;
				}

				if (mItems[i].IsInteractSuccessful)
				{
					score++;
				}
			}

			mScore = score;
			OnScoreChanged();

			if (aLayer.Type == Layer.LayerType.Text)
			{
				((TextLayer)aLayer).IsBackgroundVisible = false;
			}

			Layer target = aLayer.InteractionTarget;

			// Value 1 hides both layers, 2 and 4 hide the target, and 3 hides the dragged source.
			// Any other value leaves both visible.
			switch (mData.successaction)
			{
				case 1: { 
						aLayer.Active = false;
						target.Active = false;
						} break;
				case 2: { 
						target.Active = false; 
						} break;
				case 3: { 
						aLayer.Active = false;
					} break;
				case 4: { 
						target.Active = false; 
						} break;
			}
            

			// Goes through the deferred GameOver override below, not straight to the base.
			if (score == mItems.Count)
			{
				GameOver(true);
			}
		}

		public void OnItemDragFailed(Layer aLayer)
		{
			mNumberOfWrongAttempts++;


			if (mEffectFailed != null)
			{
				mEffectFailed.Play();
			}
		}

		public override void GameOver(bool aVictory = false)
		{
			mGameOverProcessing = true;
			mGameOverVictory = aVictory;
		}
	}
}

/*
 * Runs a listening quiz. Load parses JSON into Data and resolves its layer and audio ids through
 * the page into Item objects. Play hides everything and shows the first item. Each press then goes
 * through OnOptionClicked, which records an Answer and schedules ShowNextItem, either by a
 * two-second Invoke or when a result animation ends. ShowNextItem swaps in the next symbol and
 * options, using hide animations where present, until the last item ends the game. Answer counts
 * feed the score text, the rating and the result object, and Reset removes every event
 * subscription before a reload.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Calrorio
{
	public class Listening : Game
	{
		/// <summary>
		/// Serialized form of the JSON that Load reads with JsonUtility; its string fields hold
		/// layer, audio or animation ids that the page resolves.
		/// </summary>
		[Serializable]
		public class Data
		{
			/// <summary>
			/// Id of an optional shared button layer; when it resolves, pressing it replays the
			/// current item's audio and symbols are not made pressable.
			/// </summary>
			public string layereffect = "";

			[Serializable]
			public class Item
			{
				/// <summary>
				/// Zero-based position of the correct option, compared in OnOptionClicked with the
				/// pressed layer's position in the resolved options list.
				/// </summary>
				public int validanswer;
				public string layersymbol = "";
				public string effect = "";
				/// <summary>
				/// Options and results are paired by position, so pressing option n shows result n;
				/// Load drops ids that do not resolve, which shifts later positions in the resolved
				/// lists.
				/// </summary>
				public List<string> layeroptions = new List<string>();
				public List<string> layerresults = new List<string>();
			}

			public List<Item> items = new List<Item>();

			public Color colorgood = Color.green;
			public Color colorbad = Color.red;
			/// <summary>
			/// Audio ids played after a correct or a wrong answer.
			/// </summary>
			public string effectgood = "";
			public string effectbad = "";
			/// <summary>
			/// animsymbolhide is also played on the shared button between items, and its end then
			/// triggers animsymbolshow on that button.
			/// </summary>
			public string animsymbolshow = "";
			public string animsymbolhide = "";
			public string animoptionshow = "";
			public string animoptionhide = "";
			public string animresult = "";
		}

		/// <summary>
		/// Builds a new result on every read, copying the running correct and wrong tallies and the
		/// number of items in Data.
		/// </summary>
		public override GamePlayResult mGamePlayResult
		{
			get
			{
				return new ListeningResult(base.mGamePlayResult)
				{
					mNumberOfCorrectAttempts = mCorrectAnswerCount,
					mNumberOfWrongAttempts = mWrongAnswerCount,
					mNumberOfElements = mData.items.Count
				};
			}
		}

		/// <summary>
		/// Runtime counterpart of Data.Item with ids resolved to page objects; mOptions and
		/// mResults hold only layers that resolved.
		/// </summary>
		[Serializable]
		public class Item
		{
			public Layer mSymbol;
			public AudioEffect mEffect;
			public List<Layer> mOptions = new List<Layer>();
			public List<Layer> mResults = new List<Layer>();
		}

		/// <summary>
		/// One record per answered item; answerindex is -1 when the pressed layer is not among the
		/// item's options.
		/// </summary>
		[Serializable]
		public class Answer
		{
			public bool iscorrect;
			public int answerindex;
		}

		public Data mData;
		public List<Item> mItems = new List<Item>();
		public Layer mLayerButton;
		public AudioEffect mAudioGoodAnswer;
		public AudioEffect mAudioBadAnswer;
		/// <summary>
		/// Position of the item on screen, used to index both mItems and mData.items, which Load
		/// builds with the same length.
		/// </summary>
		public int mCurrentIndex;
		/// <summary>
		/// Set by the first option press of an item so that further presses are ignored until
		/// ShowNextItem clears it.
		/// </summary>
		public bool mOptionClicked;
		public List<Answer> mAnswers = new List<Answer>();
		/// <summary>
		/// Tallies incremented in OnOptionClicked and read by mGamePlayResult.
		/// </summary>
		private int mCorrectAnswerCount;
		private int mWrongAnswerCount;

		protected override void Awake()
		{
			base.Awake();
		}

		protected override void Start()
		{
			base.Start();
		}

		/// <summary>
		/// Polls each frame while loading and calls OnLoaded once IsLoadingFinished reports true.
		/// </summary>
		protected override void Update()
		{
			if (mIsLoading && IsLoadingFinished())
			{
				OnLoaded();
			}
		}

		/// <summary>
		/// Unsubscribes every handler this class may have attached so that a later Load or Play
		/// does not fire them twice. Removing a delegate that was never added has no effect in C#,
		/// so all four option animation handlers can be removed without checking.
		/// </summary>
		public override void Reset()
		{
			mAnswers.Clear();
			if (mLayerButton != null)
			{
				mLayerButton.EventPressed -= OnButtonClick;
				mLayerButton.EventAnimationEnd -= OnButtonAnimEnd;
			}
			foreach (Item item in mItems)
			{
				if (item.mSymbol != null)
				{
					item.mSymbol.EventPressed -= OnSymbolClick;
					item.mSymbol.EventAnimationEnd -= OnSymbolAnimEnd;
				}
				foreach (Layer option in item.mOptions)
				{
					if (option == null)
						continue;
					option.EventPressed -= OnOptionClicked;
					option.EventAnimationEnd -= OnOption0AnimEnd;
					option.EventAnimationEnd -= OnOption1AnimEnd;
					option.EventAnimationEnd -= OnOption2AnimEnd;
					option.EventAnimationEnd -= OnOption3AnimEnd;
				}
				foreach (Layer result in item.mResults)
				{
					if (result == null)
						continue;
					result.EventAnimationEnd -= OnResultAnimEnd;
				}
				if (item.mEffect != null)
				{
					item.mEffect.Stop();
				}
			}
			// Drops a pending delayed advance from OnOptionClicked so it cannot fire after the
			// reset.
			CancelInvoke("ShowNextItem");
			base.Reset();
		}

		/// <summary>
		/// Stops a running game and unsubscribes before the object goes away; base.OnDestroy runs
		/// only when Data was parsed.
		/// </summary>
		protected override void OnDestroy()
		{
			if (mIsPlaying)
			{
				Stop();
			}
			Reset();
			if (mData == null)
				return;
			base.OnDestroy();
		}

		public override void Load(Page aPage, string aData, string aTypeId)
		{
			// Resetting first removes handlers attached by an earlier Load before new ones are
			// added.
			Reset();

			base.Load(aPage, aData, aTypeId);

			// mJsonData is set by base.Load; on a null parse nothing is resolved and mItems keeps
			// whatever it held before.
			mData = JsonUtility.FromJson<Data>(mJsonData);
			if (mData == null)
				return;

			mAudioGoodAnswer = mPage.GetAudioEffect(mData.effectgood);
			mAudioBadAnswer = mPage.GetAudioEffect(mData.effectbad);

			mLayerButton = mPage.GetLayer(mData.layereffect);
			if (mLayerButton != null)
			{
				mLayerButton.Active = true;
				mLayerButton.EventPressed += OnButtonClick;
				mLayerButton.EventAnimationEnd += OnButtonAnimEnd;
				mLayerButton.InteractionType = Layer.InteractType.Press;
				mLayerButton.InteractionEnabled = true;
			}

			mItems = new List<Item>();
			Layer layer = null;
			// Builds one Item per Data item in the same order, so both lists share indices; an
			// unresolved symbol or effect stays null.
			for (int i = 0; i < mData.items.Count; i++)
			{
				Item item = new Item();
				layer = mPage.GetLayer(mData.items[i].layersymbol);
				item.mSymbol = layer;
				for (int n = 0; n < mData.items[i].layeroptions.Count; n++)
				{
					layer = mPage.GetLayer(mData.items[i].layeroptions[n]);
					if (layer != null)
					{
						layer.InteractionType = Layer.InteractType.Press;
						item.mOptions.Add(layer);
					}
				}
				foreach (string resultGuid in mData.items[i].layerresults)
				{
					layer = mPage.GetLayer(resultGuid);
					if (layer != null)
					{
						item.mResults.Add(layer);
					}
				}
				item.mEffect = mPage.GetAudioEffect(mData.items[i].effect);
				mItems.Add(item);
			}
		}

		/// <summary>
		/// HideAll must come before ShowFirst so that only the first item's layers end up active.
		/// </summary>
		public override void Play()
		{
			mAnswers.Clear();
			HideAll();
			base.Play();
			ShowFirst();
		}

		public override void Stop()
		{
			base.Stop();
		}

		/// <summary>
		/// Counts correct answers over all items, so unanswered items count as wrong; for example,
		/// 2 correct out of 3 items gives 0.667.
		/// </summary>
		public override float GetScoreNormalized()
		{
			int numCorrect = 0;
			for (int i = 0; i < mAnswers.Count; i++)
			{
				if (mAnswers[i].iscorrect)
					numCorrect++;
			}
			return (float)numCorrect / mData.items.Count;
		}

		/// <summary>
		/// The same count rendered as text, for example "2/3".
		/// </summary>
		public override string GetScoreText()
		{
			int numCorrect = 0;
			for (int i = 0; i < mAnswers.Count; i++)
			{
				if (mAnswers[i].iscorrect)
					numCorrect++;
			}
			return numCorrect + "/" + mData.items.Count;
		}

		/// <summary>
		/// Below 0.33 rates Bad, below 0.66 rates Average, and anything else rates Good. For
		/// example, 1 of 3 gives 0.333 and rates Average, and 2 of 3 gives 0.667 and rates Good.
		/// </summary>
		public override void GameOver(bool aVictory = false)
		{
			int numCorrect = 0;
			for (int i = 0; i < mAnswers.Count; i++)
			{
				if (mAnswers[i].iscorrect)
					numCorrect++;
			}
			float rate = (float)numCorrect / mData.items.Count;
			if (rate < (0.33f))
			{
				UserRating = Rating.Bad;
			}
			else if (rate >= (0.33f) && rate < (0.66f))
			{
				UserRating = Rating.Average;
			}
			else
			{
				UserRating = Rating.Good;
			}
			base.GameOver(aVictory);
		}

		/// <summary>
		/// Deactivates the button and every item's layers and stops every item's audio, leaving the
		/// page blank before the first item shows.
		/// </summary>
		private void HideAll()
		{
			if ((bool)mLayerButton)
			{
				mLayerButton.Active = false;
			}
			foreach (Item item in mItems)
			{
				if (item.mSymbol != null)
				{
					item.mSymbol.Active = false;
				}
				foreach (Layer option in item.mOptions)
				{
					if (option != null)
					{
						option.Active = false;
					}
				}
				foreach (Layer result in item.mResults)
				{
					if (result != null)
					{
						result.Active = false;
					}
				}
				if (item.mEffect != null)
				{
					item.mEffect.Stop();
				}
			}
		}

		/// <summary>
		/// Activates item 0's button or symbol, options and audio. With a button layer the symbol
		/// only shows, and without one pressing the symbol replays the audio.
		/// </summary>
		private void ShowFirst()
		{
			if (mData == null || mData.items == null)
				return;

			mCurrentIndex = 0;
			mOptionClicked = false;

			if ((bool)mLayerButton)
			{
				mLayerButton.Active = true;
			}
			Item item = mItems[0];
			if (item.mSymbol != null)
			{
				item.mSymbol.Active = true;
			}
			if (mLayerButton != null)
			{
				mLayerButton.InteractionEnabled = true;
			}
			else if (item.mSymbol != null)
			{
				item.mSymbol.EventPressed += OnSymbolClick;
			}

			// Options get their press handler here; OnOptionClicked removes it from all options
			// after the first press.
			foreach (Layer option in item.mOptions)
			{
				if (option != null)
				{
					option.EventPressed += OnOptionClicked;
					option.Active = true;
				}
			}
			if (item.mEffect != null)
			{
				item.mEffect.Play();
			}

			OnScoreChanged();
		}

		/// <summary>
		/// Replays the current item's audio; the bounds check covers presses made when
		/// mCurrentIndex is not a valid item.
		/// </summary>
		public void OnButtonClick(Layer aLayer)
		{
			if (mCurrentIndex < mItems.Count && mItems[mCurrentIndex].mEffect != null)
			{
				mItems[mCurrentIndex].mEffect.Play();
			}
		}

		/// <summary>
		/// Symbol presses replay audio only when no shared button exists, so the two never do the
		/// same job at once.
		/// </summary>
		public void OnSymbolClick(Layer aLayer)
		{
			if (mLayerButton != null)
				return;

			OnButtonClick(null);
		}

		/// <summary>
		/// Handles the first option press for the current item: it locks input on the item, shows
		/// the paired result, scores the answer and logs it.
		/// </summary>
		public void OnOptionClicked(Layer aLayer)
		{
			if (mOptionClicked)
				return;

			mOptionClicked = true;

			Item item = mItems[mCurrentIndex];
			if (mLayerButton != null)
			{
				mLayerButton.InteractionEnabled = false;
			}
			if (item.mSymbol != null)
			{
				item.mSymbol.InteractionEnabled = false;
				item.mSymbol.EventPressed -= OnSymbolClick;
			}
			foreach (Layer option in item.mOptions)
			{
				if (option == null)
					continue;
				option.InteractionEnabled = false;
				option.EventPressed -= OnOptionClicked;
			}

			// Show the result
			int index = item.mOptions.IndexOf(aLayer);
			// index is the pressed layer's position among the resolved options; the result at that
			// same position is activated.
			if (index >= 0 && index < item.mResults.Count)
			{
				item.mResults[index].Active = true;
				// Without a result animation the game advances after a fixed two seconds; with
				// one, OnResultAnimEnd advances instead. A press with no paired result also waits
				// two seconds.
				if (!item.mResults[index].HasAnimation(mData.animresult))
				{
					Invoke("ShowNextItem", 2f);
				}
				else
				{
					item.mResults[index].EventAnimationEnd += OnResultAnimEnd;
				}
			}
			else
			{
				Invoke("ShowNextItem", 2f);
			}

			// Play audio effect
			bool correct = (mData.items[mCurrentIndex].validanswer == index);
			// For example, pressing the second option gives index 1, which is correct when
			// validanswer is 1.
			if (correct)
			{
				mCorrectAnswerCount++;
				if (mAudioGoodAnswer != null)
					mAudioGoodAnswer.Play();
			}
			else
			{
				mWrongAnswerCount++;
				if (mAudioBadAnswer != null)
					mAudioBadAnswer.Play();
			}

			// The logged answers drive the score text, the normalized score and the rating.
			Answer a = new Answer();
			a.iscorrect = correct;
			a.answerindex = index;
			mAnswers.Add(a);
		}

		/// <summary>
		/// Hides the result after its animation and advances; the handler unsubscribes itself, so
		/// one subscription advances at most once.
		/// </summary>
		private void OnResultAnimEnd(Layer aLayer, string aAnimGuid)
		{
			if (aLayer != null)
			{
				aLayer.EventAnimationEnd -= OnResultAnimEnd;
				aLayer.Active = false;
			}
			ShowNextItem();
		}

		/// <summary>
		/// Called by Invoke or OnResultAnimEnd after an answer. It either moves to the next item
		/// or, after the last one, ends the game.
		/// </summary>
		private void ShowNextItem()
		{
			// Check if the play has finished the quiz process
			if (mCurrentIndex + 1 >= mData.items.Count)
			{
				// With 3 items, finishing index 2 gives 3 >= 3, so the game ends as a victory
				// whatever the score.
				GameOver(true);
				return;
			}

			// The old item is captured before the index moves so its layers can still be hidden.
			Item previousItem = mItems[mCurrentIndex];
			if (previousItem.mEffect != null)
			{
				previousItem.mEffect.Stop();
			}

			// Move to the next item
			mCurrentIndex++;

			// Handle symbol
			if (previousItem.mSymbol != null)
			{
				// Check if the symbol is shared between the next and current index
				// Currently we do not play the hide animation if they are shared
				if (previousItem.mSymbol != mItems[mCurrentIndex].mSymbol)
				{
					// For a different symbol, the hide animation plays and OnSymbolAnimEnd swaps
					// in the new symbol; without that animation the swap happens at once.
					previousItem.mSymbol.EventPressed -= OnSymbolClick;
					if (previousItem.mSymbol.HasAnimation(mData.animsymbolhide))
					{
						previousItem.mSymbol.EventAnimationEnd += OnSymbolAnimEnd;
						previousItem.mSymbol.PlayAnimation(mData.animsymbolhide, 0f, 1f);
					}
					else
					{
						previousItem.mSymbol.Active = false;
						ShowSymbol();
					}
				}
				else
				{
					// A shared symbol stays active, so only its press handler and the new item's
					// audio need restoring.
					if (mLayerButton == null)
					{
						mItems[mCurrentIndex].mSymbol.InteractionEnabled = true;
						mItems[mCurrentIndex].mSymbol.EventPressed += OnSymbolClick;
					}
					if (mItems[mCurrentIndex].mEffect != null)
					{
						mItems[mCurrentIndex].mEffect.Play();
					}
				}
			}
			else
			{
				ShowSymbol();
			}

	        // Handle global symbol
	        if (mLayerButton != null && mLayerButton.HasAnimation(mData.animsymbolhide))
	        {
		        // The button plays animsymbolhide with input off; OnButtonAnimEnd turns input back
		        // on after the show animation, or directly if there is none.
		        mLayerButton.PlayAnimation(mData.animsymbolhide, 0f, 1f);
				mLayerButton.InteractionEnabled = false;
	        }
	        else if (mLayerButton != null)
	        {
				mLayerButton.InteractionEnabled = true;
	        }

			// Handle options
			for (int i = 0; i < previousItem.mOptions.Count; i++)
			{
				if (previousItem.mOptions[i] == null)
				{
					ShowOption(i);
				}
				else
				{
					previousItem.mOptions[i].EventPressed -= OnOptionClicked;
					if (previousItem.mOptions[i].HasAnimation(mData.animoptionhide))
					{
						if (i == 0)
							previousItem.mOptions[i].EventAnimationEnd += OnOption0AnimEnd;
						else if (i == 1)
							previousItem.mOptions[i].EventAnimationEnd += OnOption1AnimEnd;
						else if (i == 2)
							previousItem.mOptions[i].EventAnimationEnd += OnOption2AnimEnd;
						else if (i == 3)
							previousItem.mOptions[i].EventAnimationEnd += OnOption3AnimEnd;
						previousItem.mOptions[i].PlayAnimation(mData.animoptionhide, 0f, 1f);
					}
					else
					{
						previousItem.mOptions[i].Active = false;
						ShowOption(i);
					}
				}
			}

			// Extra positions of a longer new item are shown directly; for example, going from 2
			// options to 3 shows position 2 here.
			for (int i = previousItem.mOptions.Count; i < mItems[mCurrentIndex].mOptions.Count; i++)
			{
				ShowOption(i);
			}

			// Hide results
			foreach (Layer result in previousItem.mResults)
			{
				if (result != null)
				{
					result.Active = false;
				}
			}

			// Reopens option input for the new item.
			mOptionClicked = false;
			OnScoreChanged();
		}

		/// <summary>
		/// Ignores other animations ending on the symbol; after the hide animation it deactivates
		/// the old symbol and shows the new one.
		/// </summary>
		private void OnSymbolAnimEnd(Layer aLayer, string aAnimGuid)
		{
			if (aAnimGuid != mData.animsymbolhide)
				return;

			aLayer.EventAnimationEnd -= OnSymbolAnimEnd;
			aLayer.Active = false;
			ShowSymbol();
		}

		/// <summary>
		/// Chains the shared button's hide animation into its show animation and enables presses
		/// only when that sequence finishes.
		/// </summary>
		private void OnButtonAnimEnd(Layer aLayer, string aAnimGuid)
		{
			if (aAnimGuid == mData.animsymbolhide)
			{
				if (aLayer.HasAnimation(mData.animsymbolshow))
				{
					aLayer.PlayAnimation(mData.animsymbolshow, 0f, 1f);
				}
				else
				{
					aLayer.InteractionEnabled = true;
				}
			}
			else if (aAnimGuid == mData.animsymbolshow)
			{
				aLayer.InteractionEnabled = true;
			}
		}

		/// <summary>
		/// Shows the current symbol and plays the item's audio, or only the audio when there is no
		/// symbol. The symbol is pressable only when no shared button exists.
		/// </summary>
		private void ShowSymbol()
		{
			if (mItems[mCurrentIndex].mSymbol == null)
			{
				if (mItems[mCurrentIndex].mEffect != null)
					mItems[mCurrentIndex].mEffect.Play();
				return;
			}

			Item item = mItems[mCurrentIndex];
			item.mSymbol.Active = true;
			item.mSymbol.InteractionEnabled = mLayerButton == null;
			item.mSymbol.EventPressed += OnSymbolClick;

			if (item.mEffect != null)
			{
				item.mEffect.Play();
			}
		}

		/// <summary>
		/// Bound to position 0; the four handlers differ only in the position they pass on, because
		/// the event carries no index.
		/// </summary>
		private void OnOption0AnimEnd(Layer aLayer, string aAnimGuid)
		{
			if (aAnimGuid != mData.animoptionhide)
				return;

			aLayer.EventAnimationEnd -= OnOption0AnimEnd;
			aLayer.Active = false;
			ShowOption(0);
		}

		private void OnOption1AnimEnd(Layer aLayer, string aAnimGuid)
		{
			if (aAnimGuid != mData.animoptionhide)
				return;

			aLayer.EventAnimationEnd -= OnOption1AnimEnd;
			aLayer.Active = false;
			ShowOption(1);
		}

		private void OnOption2AnimEnd(Layer aLayer, string aAnimGuid)
		{
			if (aAnimGuid != mData.animoptionhide)
				return;

			aLayer.EventAnimationEnd -= OnOption2AnimEnd;
			aLayer.Active = false;
			ShowOption(2);
		}

		private void OnOption3AnimEnd(Layer aLayer, string aAnimGuid)
		{
			if (aAnimGuid != mData.animoptionhide)
				return;

			aLayer.EventAnimationEnd -= OnOption3AnimEnd;
			aLayer.Active = false;
			ShowOption(3);
		}

		/// <summary>
		/// Activates the current item's option at aIndex and makes it pressable. An out-of-range
		/// position, such as 3 when the new item has 3 options, is ignored, so the old option there
		/// stays hidden.
		/// </summary>
		private void ShowOption(int aIndex)
		{
			Item item = mItems[mCurrentIndex];
			if (aIndex < 0 || aIndex >= item.mOptions.Count)
				return;
			if (item.mOptions[aIndex] == null)
				return;

			item.mOptions[aIndex].Active = true;
			item.mOptions[aIndex].EventPressed += OnOptionClicked;
			item.mOptions[aIndex].InteractionEnabled = true;
		}
	}
}

/*
 * A word search grid built on a background layer. Load reads the grid size, words and effect from
 * JSON, and Generate builds rows of nodes numbered row-major so that a node's number matches
 * Data.GetIndex. Play creates one Word state per configured word in the same order, so mWords[i]
 * pairs with mData.words[i]. A drag runs through pointer down, enter and up, with the shared
 * mSelection bar following straight lines. On release, a line matching a word's start and end is
 * marked with a copy of the bar, and the game ends once every word is found.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio
{
	public class WordFinder : Game
	{
		[System.Serializable]
		public class Data
		{
			public int rowcount;
			public int colcount;
			public string target = "";
			public float selectionsize = 20.0f;
			public Color selectioncolor = Color.green;
			public float node_spacing = 5.0f;
			public List<Word> words = new List<Word>();
			public string wordfoundeffect = "";

			public Data(int aRows, int aCols)
			{
				this.rowcount = aRows;
				this.colcount = aCols;
				this.words = new List<Word>();
			}

			/// <summary>
			/// Row-major layout: with colcount 5, index 12 is row 2, column 2, and GetIndex(2, 2)
			/// gives 12 back. colcount must be nonzero for these divisions.
			/// </summary>
			public int GetRow(int aIndex)
			{
				return aIndex / this.colcount;
			}

			public int GetCol(int aIndex)
			{
				return aIndex % this.colcount;
			}

			public int GetIndex(int aRow, int aCol)
			{
				return aRow * this.colcount + aCol;
			}

			[System.Serializable]
			public class Word
			{
				/// <summary>
				/// Start and end are node indices. A selection matches only when it begins at start
				/// and ends at end, in that order.
				/// </summary>
				public int start;
				public int end;
				public Color selectioncolor = Color.white;
				public string target = "";	
			}
		}

		[System.Serializable]
		public class Word
		{
			public bool mIsFound;
			public GameObject mMarker;
		}

		public Data mData;

		public Layer mBackground;

		public RectTransform mRowRoot;
		public GameObject mNodePrefab;
		public List<RectTransform> mRows = new List<RectTransform>();
		public List<ItemWordNode> mNodes = new List<ItemWordNode>();

		public List<Word> mWords = new List<Word>();

		public AudioEffect mEffectWordFound;


		public bool mIsSelecting;
		public int mFirstNode;
		/// <summary>
		/// Updated on every entered node, even when the line to it is not straight. The release
		/// checks the line again.
		/// </summary>
		public int mLastNode;

		public RectTransform mSelection;
		public float mSelectionSize = 20.0f;

		int mNumberOfCorrectAttempts;

		public override GamePlayResult mGamePlayResult =>
			new WordFinderResult(base.mGamePlayResult)
			{
				mNumberOfCorrectAttempts = this.mNumberOfCorrectAttempts,
				mNumberOfElements = this.mWords.Count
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
			base.Update();
		}

		public override void Reset()
		{
			base.Reset();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			// Generate moves mRowRoot under the background layer, so it is not destroyed along
			// with this object and is removed here instead.
			if (mRowRoot != null)
			{
				Destroy(mRowRoot.gameObject);
			}
		}

		public override void Load(Page aPage, string aData, string aTypeId)
		{
			base.Load(aPage, aData, aTypeId);

			mData = JsonUtility.FromJson<Data>(mJsonData);
			if (mData == null)
			{
				return;
			}

			mBackground = mPage.GetLayer(mData.target);
			mEffectWordFound = mPage.GetAudioEffect(mData.wordfoundeffect);

				Generate();
			
		}

		protected override void OnLoaded()
		{
			base.OnLoaded();
		}



		public void Generate()
		{
			if (mBackground == null || mData == null)
			{
				return;
			}

			// Destroys the old rows so Generate can run again. Their nodes go with them as child
			// objects.
			if (mRows.Count > 0)
			{
				if (mNodes.Count > 0)
				{
					mNodes.Clear();
				}

				foreach (RectTransform r in mRows)
				{
					Destroy(r.gameObject);
				}
				mRows.Clear();
			}

			if (mSelection.GetComponent<Image>() != null)
			{
				mSelection.GetComponent<Image>().color = mData.selectioncolor;
			}

			// The row root is stretched over the whole background with zero offsets, so the rows
			// fill the background layer.
			mRowRoot.SetParent(mBackground.Transform);
			mRowRoot.localRotation = Quaternion.identity;
			mRowRoot.localScale = Vector3.one;



			mRowRoot.anchorMin = Vector2.zero;
			mRowRoot.anchorMax = Vector2.one;
			mRowRoot.offsetMin = Vector2.zero;
			mRowRoot.offsetMax = Vector2.zero;

			RectTransform rect = null;
			HorizontalLayoutGroup layout = null;

			for (int i = 0; i < mData.rowcount; i++)
			{
				GameObject rowObj = new GameObject("Row_" + i, typeof(RectTransform), typeof(HorizontalLayoutGroup));
				rowObj.transform.SetParent(mRowRoot);

				rect = rowObj.GetComponent<RectTransform>();
				rect.localScale = Vector3.one;

				mRows.Add(rect);

				layout = rowObj.GetComponent<HorizontalLayoutGroup>();
				layout.childControlWidth = true;
				layout.childControlHeight = true;
				layout.childForceExpandWidth = true;
				layout.childForceExpandHeight = true;
				layout.spacing = mData.node_spacing;

				// Half the spacing is padded between neighbouring rows. Spacing 5 gives (int)2.5 =
				// 2 below the first row, above the last row and on both sides of middle rows. With
				// a single row, only the first case applies.
				if (i == 0)
				{
					layout.padding = new RectOffset(0, 0, 0, (int)(mData.node_spacing * 0.5f));
				}
				else if (i == mData.rowcount - 1)
				{
					layout.padding = new RectOffset(0, 0, (int)(mData.node_spacing * 0.5f), 0);
				}
				else
				{
					layout.padding = new RectOffset(0, 0, (int)(mData.node_spacing * 0.5f), (int)(mData.node_spacing * 0.5f));
				}

				for (int j = 0; j < mData.colcount; j++)
				{
					ItemWordNode node = GameObject.Instantiate(mNodePrefab, rect).GetComponent<ItemWordNode>();

					// A node's number is its position in mNodes, which grows row by row and,
					// within a row, column by column.
					node.Setup(mNodes.Count);
					node.EventPointerDown += OnNodePointerDown;
					node.EventPointerEnter += OnNodePointerEnter;
					node.EventPointerUp += OnNodePointerUp;

					mNodes.Add(node);
				}
			}
		}

		public override void Play()
		{
			base.Play();

			if (mBackground != null)
			{
				mBackground.CanvasGroup.interactable = true;
				mBackground.CanvasGroup.blocksRaycasts = true;
			}

			mWords.Clear();

			foreach (Data.Word w in mData.words)
			{
				if (!string.IsNullOrEmpty(w.target))
				{
					Layer l = mPage.GetLayer(w.target);
					if (l != null)
					{
						// Each word's reveal layer is hidden until that word is found.
						l.Active = false;
					}
				}

				Word word = new Word();
				word.mIsFound = false;
				word.mMarker = null;

				mWords.Add(word);
			}

			HideSelection();
		}
		public override void Stop()
		{
			base.Stop();

			HideSelection();

			foreach (Word w in mWords)
			{
				if (w == null)
				{
					continue;
				}

				if (w.mMarker != null)
				{
					Destroy(w.mMarker);
				}
			}
			mWords.Clear();
		}

		public void OnNodePointerDown(int aIndex)
		{
			if (!mIsPlaying || mIsPaused)
			{
				return;
			}

			if (mIsSelecting)
			{
				return;
			}

			mIsSelecting = true;

			mFirstNode = aIndex;
			mLastNode = aIndex;
		}

		public void OnNodePointerEnter(int aIndex)
		{
			if (!mIsPlaying || mIsPaused)
			{
				return;
			}

			if (!mIsSelecting)
			{
				return;
			}

			if (mFirstNode == aIndex)
			{
				return;
			}

			mLastNode = aIndex;



			// The bar is redrawn only for straight lines, so it stays on the last valid line while
			// the pointer is off-line.
			if (IsValidLine(mFirstNode, aIndex))
			{
				DrawSelection(mFirstNode, aIndex);
			}
		}

		public void OnNodePointerUp(int aIndex)
		{
			if (!mIsPlaying || mIsPaused)
			{
				return;
			}

			if (!mIsSelecting)
			{
				return;
			}

			mIsSelecting = false;


			// A release on the starting node, with no move to another node, is not a selection.
			if (mFirstNode == mLastNode)
			{
				HideSelection();
				return;
			}

			if (IsValidLine(mFirstNode, mLastNode))
			{
				DrawSelection(mFirstNode, mLastNode);

				for (int i = 0; i < mData.words.Count; i++)
				{
					if (mData.words[i].start == mFirstNode && mData.words[i].end == mLastNode)
					{
						// Only Play fills mWords, so this skips data words that have no state
						// entry.
						if (i < mWords.Count)
						{
							if (mWords[i].mIsFound == false)
							{
								if (!string.IsNullOrEmpty(mData.words[i].target))
								{
									Layer l = mPage.GetLayer(mData.words[i].target);
									if (l != null)
									{
										l.Active = true;
									}
								}

								if (mEffectWordFound != null)
								{
									mEffectWordFound.Play();
								}

								mNumberOfCorrectAttempts++;


								mWords[i].mIsFound = true;
								mWords[i].mMarker = GenerateMarker(mData.words[i].selectioncolor);
								CheckGameOver();
								// Stops at the first unfound match. A match that was already found
								// lets the search carry on.
								break;
							}
						}
					}
				}
			}

			// The live bar is hidden in every case. A found word keeps its own marker copy.
			HideSelection();
		}

		private GameObject GenerateMarker(Color aColor)
		{
			// The copy keeps the bar's current position, size and rotation. Moving it to the first
			// sibling draws it behind the live selection bar.
			GameObject obj = GameObject.Instantiate(mSelection.gameObject, mSelection.parent);
			obj.transform.SetAsFirstSibling();

			if (obj.GetComponent<Image>() != null)
			{
				obj.GetComponent<Image>().color = aColor;
			}

			return obj;
		}

		private bool IsValidLine(int aStart, int aEnd)
		{
			int startRow = mData.GetRow(aStart);
			int startCol = mData.GetCol(aStart);

			int endRow = mData.GetRow(aEnd);
			int endCol = mData.GetCol(aEnd);

			// A line counts as straight when it stays in one row or one column, or is a diagonal
			// where rows and columns change by equal amounts. With 5 columns, 7 (row 1, col 2) to
			// 19 (row 3, col 4) differ by 2 and 2, so it passes.
			if (startRow == endRow)
			{
				return true;
			}
			else if (startCol == endCol)
			{
				return true;
			}
			else
			{
				int diffRow = Mathf.Abs(startRow - endRow);
				int diffCol = Mathf.Abs(startCol - endCol);

				if (diffRow == diffCol)
				{
					return true;
				}
			}

			return false;
		}

		private void DrawSelection(int aStart, int aEnd)
		{
			DrawSelection(aStart, aEnd, mData.selectioncolor);
		}

		private void DrawSelection(int aStart, int aEnd, Color aColor)
		{
			if (mBackground == null || mSelection == null)
			{
				return;
			}

			// Both node positions are converted into the background's local space. The bar is
			// centred between them, made as long as their distance plus selectionsize and
			// selectionsize high, and turned so its x axis points from start to end.
			Vector3 posA = mBackground.Transform.InverseTransformPoint(mNodes[aStart].GetComponent<RectTransform>().position);
			Vector3 posB = mBackground.Transform.InverseTransformPoint(mNodes[aEnd].GetComponent<RectTransform>().position);

			float distance = Vector3.Distance(posB, posA);

			mSelection.anchoredPosition = (posA + posB) * 0.5f;
			mSelection.sizeDelta = new Vector2(distance + mData.selectionsize, mData.selectionsize);
			mSelection.right = (posB - posA).normalized;

			if (mSelection.GetComponent<Image>() != null)
			{
				mSelection.GetComponent<Image>().color = aColor;
			}

			mSelection.gameObject.SetActive(true);

		}

		private void HideSelection()
		{
			if (mSelection == null)
			{
				return;
			}

			mSelection.gameObject.SetActive(false);
		}

		private void CheckGameOver()
		{
			// Returns at the first word still missing. The game ends with a victory only when all
			// words are found.
			foreach (var word in mWords)
			{
				if (!word.mIsFound)
				{
					return;
				}
			}

			GameOver(true);
		}

		public override void GameOver(bool aVictory = false)
		{
			base.GameOver(aVictory);
		}

		public override bool IsInteracting()
		{
			// Reports a drag in progress, from pointer down until pointer up.
			return mIsSelecting;
		}
	}
}

/*
 * Lets the player drag a marker through a grid maze described in JSON. Load resolves the
 * background, player and restart layers. GenerateMaze creates one node for each passable cell,
 * anchored at the cell centre, and links each node to its orthogonal neighbours. While the pointer
 * is held, UpdatePlayer moves the marker along the segments leaving the current node and advances
 * that node when near enough, ending the game at the end node. Play and the restart layer put the
 * marker back on the start node.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Calrorio
{
	public class Maze : Game
	{
		/// <summary>
		/// Grid description: passability has rowcount times colcount entries in row-major order,
		/// with 1 for a walkable cell; start and end are grid indices.
		/// </summary>
		[Serializable]
		public class Data
		{
			public string targetlayer = "";
			public string player = "";
			public string restartlayer = "";

			public int rowcount;
			public int colcount;
			public int start;
			public int end;

			public List<int> passability = new List<int>();

			public string animplayer = "";
			public string animbutton = "";

			/// <summary>
			/// Resets to an all-blocked grid of the given size with start 0 and end 1.
			/// </summary>
			public void Generate(int aRows, int aCols)
			{
				rowcount = aRows;
				colcount = aCols;
				start = 0;
				end = 1;
				passability = new List<int>();
				for (int i = 0; i < rowcount * colcount; i++)
				{
					passability.Add(0);
				}
			}


			/// <summary>
			/// An out-of-range cell logs the exception instead of throwing, and GetPassability then
			/// returns false.
			/// </summary>
			public void SetPassability(int aRow, int aCol, bool aValue)
			{
				try
				{
					passability[aRow * colcount + aCol] = aValue ? 1 : 0;
				}
				catch (Exception aEx)
				{
					Debug.Log(aEx.ToString());
				}
			}

			public bool GetPassability(int aRow, int aCol)
			{
				try
				{
					return passability[aRow * colcount + aCol] == 1;
				}
				catch (Exception aEx)
				{
					Debug.Log(aEx.ToString());
				}
				return false;
			}

			/// <summary>
			/// Row-major conversions: with 5 columns, index 12 is row 2, column 2, and GetIndex(2,
			/// 2) gives 12 back.
			/// </summary>
			public int GetRow(int aIndex)
			{
				return aIndex / colcount;
			}

			public int GetCol(int aIndex)
			{
				return aIndex % colcount;
			}

			public int GetIndex(int aRow, int aCol)
			{
				return aRow * colcount + aCol;
			}
		}

		public override GamePlayResult mGamePlayResult
		{
			get
			{
				return new MazeResult(base.mGamePlayResult);
			}
		}

		public Data mData;
		public GameObject mNodePrefab;

		/// <summary>
		/// Nodes for passable cells only, in grid order; mStartNode, mEndNode and mCurrentNode
		/// index this list, not the grid.
		/// </summary>
		public List<ItemMazeNode> mNodes = new List<ItemMazeNode>();
		public int mStartNode;
		public int mEndNode;
		public int mCurrentNode;
		public Layer mMazeBackground;
		public Layer mMazePlayer;
		public Layer mLayerRestart;

		/// <summary>
		/// True between pointer down and up on the player, and Update moves the player only then;
		/// mIsFinished is set by GameOver and blocks movement until Play.
		/// </summary>
		public bool mIsDragging;
		public bool mIsFinished;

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
			if (mIsDragging && !mIsFinished)
			{
				UpdatePlayer();
			}
		}

		public override void Reset()
		{
			base.Reset();
			mIsDragging = false;
			mIsFinished = false;
		}

		public override void Load(Page aPage, string aData, string aTypeId)
		{
			base.Load(aPage, aData, aTypeId);

			mData = JsonUtility.FromJson<Data>(mJsonData);
			if (mData == null)
				return;

			mMazeBackground = mPage.GetLayer(mData.targetlayer);
			mMazePlayer = mPage.GetLayer(mData.player);
            if (mMazePlayer != null)
            {
                mMazePlayer.EventPointerDown += OnPlayerPointerDown;
                mMazePlayer.EventPointerUp += OnPlayerPointerUp;
            }

            mLayerRestart = mPage.GetLayer(mData.restartlayer);
            if ( mLayerRestart != null )
            {
	            mLayerRestart.InteractionType = Layer.InteractType.Press;
	            mLayerRestart.InteractionLimit = 0;
	            mLayerRestart.EventPressed += OnRestartPressed;
            }

            // These grid indices are replaced by list positions in GenerateMaze when the matching
            // cells are passable.
            mStartNode = mData.start;
            mEndNode = mData.end;

            GenerateMaze();

		}

		protected override void OnLoaded()
		{
			base.OnLoaded();
		}

		public override void Play()
		{
			base.Play();
			mIsDragging = false;
			mIsFinished = false;
			mCurrentNode = mStartNode;
			if (mMazePlayer != null)
			{
				mMazePlayer.transform.position = mNodes[mCurrentNode].transform.position;
				mMazePlayer.CanvasGroup.interactable = true;
				mMazePlayer.CanvasGroup.blocksRaycasts = true;
			}
		}

		/// <summary>
		/// Needs both the background layer and Data; destroys nodes from an earlier build before
		/// creating new ones.
		/// </summary>
		private void GenerateMaze()
		{
			if (mMazeBackground == null)
				return;

			if (mData == null)
				return;

			// Clear
			if (mNodes.Count > 0)
			{
				foreach (ItemMazeNode node in mNodes)
				{
					Destroy(node.gameObject);
				}
				mNodes.Clear();
			}

			// Create
			ItemMazeNode newNode = null;

			for (int index = 0; index < mData.passability.Count; index++)
			{
				if (mData.passability[index] != 0)
				{
					var go = Instantiate(mNodePrefab, mMazeBackground.Transform, false);
					newNode = go.GetComponent<ItemMazeNode>();
					newNode.mRow = mData.GetRow(index);
					newNode.mCol = mData.GetCol(index);
					newNode.transform.name = "Node_[" + newNode.mRow + "," + newNode.mCol + "]";

					// Anchors the node at its cell centre, with rows counting down from the top.
					// With 4 columns and 2 rows, row 0, column 1 gives x = 0.25 + 0.125 = 0.375
					// and y = 1 - 0 - 0.25 = 0.75.
					Vector2 anchor = new Vector2(newNode.mCol / ((float)mData.colcount * 1f) + (1f / ((float)mData.colcount * 2f)), 1f -(newNode.mRow / ((float)mData.rowcount * 1f)) - 1f / ((float)mData.rowcount * 2f));
					newNode.GetComponent<RectTransform>().anchorMin = anchor;
					newNode.GetComponent<RectTransform>().anchorMax = anchor;
					newNode.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

					// mNodes.Count before the Add is the list position this node is about to take.
					if (index == mData.start)
					{
						mStartNode = mNodes.Count;
					}
					else if (index == mData.end)
					{
						mEndNode = mNodes.Count;
					}
					mNodes.Add(newNode);
				}

			}

			// Connections
			foreach (ItemMazeNode node in mNodes)
			{
				FindConnections(node);
			}
		}

		/// <summary>
		/// Links aNode to nodes one step away in the same row or column, but not diagonally. Every
		/// pair is visited from both sides, so links go both ways, at a cost quadratic in node
		/// count.
		/// </summary>
		private void FindConnections(ItemMazeNode aNode)
		{
			foreach (ItemMazeNode node in mNodes)
			{
				if (node == aNode)
					continue;

				if (node.mRow == aNode.mRow)
				{
					if (node.mCol == aNode.mCol - 1 || node.mCol == aNode.mCol + 1)
					{
						aNode.mConnections.Add(node);
					}
				}
				else if (node.mCol == aNode.mCol)
				{
					if (node.mRow == aNode.mRow - 1 || node.mRow == aNode.mRow + 1)
					{
						aNode.mConnections.Add(node);
					}
				}
			}
		}

		/// <summary>
		/// Returns the distance to the closest point on the segment and outputs that point.
		/// </summary>
		float DistanceFromLine(Vector3 pos, Vector3 vA, Vector3 vB, out Vector3 closestPoint)
		{
			closestPoint = ClosestPointOnLine(pos, vA, vB);
			return Vector3.Distance(pos, closestPoint);
		}

		/// <summary>
		/// The projection is clamped to the segment. For example, origin (0,0), end (10,0) and
		/// point (15,3) give a projection of 15, which clamps to 10 and yields (10,0). Vector3
		/// arguments convert implicitly, dropping z.
		/// </summary>
		public Vector2 ClosestPointOnLine(Vector2 point, Vector2 origin, Vector2 end)
		{
			Vector2 direction = end - origin;
			float length = direction.magnitude;
			direction.Normalize();

			float projection = Vector2.Dot(point - origin, direction);
			projection = Mathf.Clamp(projection, 0, length);

			return origin + direction * projection;
		}

		/// <summary>
		/// Ignored when not playing, paused or finished; otherwise starts dragging and loops the
		/// player animation.
		/// </summary>
		public void OnPlayerPointerDown(Layer aLayer)
		{
			if (!mIsPlaying || mIsPaused)
				return;

			if (mIsFinished)
				return;

			mIsDragging = true;
			if (mMazePlayer.HasAnimation(mData.animplayer))
			{
				mMazePlayer.LoopAnimation(mData.animplayer);
			}
		}

		public void OnPlayerPointerUp(Layer aLayer)
		{
			if (!mIsPlaying || mIsPaused)
				return;

			if (mIsFinished)
				return;

			mIsDragging = false;
			if (mMazePlayer.HasAnimation(mData.animplayer))
			{
				mMazePlayer.StopAnimation(mData.animplayer, false);
			}
		}

		private void UpdatePlayer()
		{
			if (!mIsPlaying || mIsPaused)
				return;

			Vector3 playerPos = Vector3.zero;
			// A single touch is used when exactly one is down; otherwise the mouse position is
			// used.
			if (Input.touchCount == 1)
				playerPos = Input.GetTouch(0).position;
			else
				playerPos = Input.mousePosition;

			Vector3 closestPoint = Vector3.zero;
			float distance = float.MaxValue;
			ItemMazeNode closestNode = null;
			// Picks the neighbour whose segment from the current node passes nearest the pointer.
			foreach (ItemMazeNode node in mNodes[mCurrentNode].mConnections)
			{
				Vector3 closest = ClosestPointOnLine(playerPos, mNodes[mCurrentNode].transform.position, node.transform.position);
				if (Vector3.Distance(playerPos, closest) < distance)
				{
					closestPoint = closest;
					distance = Vector3.Distance(playerPos, closest);
					closestNode = node;
				}
			}

			// With no neighbours, the fallback makes both distances below equal, so the current
			// node cannot change.
			if (closestNode == null)
			{
				closestNode = mNodes[mCurrentNode];
			}

			mMazePlayer.Transform.position = closestPoint;
			float fromDist = Vector3.Distance(mMazePlayer.Transform.position, mNodes[mCurrentNode].transform.position);
			float toDist = Vector3.Distance(mMazePlayer.Transform.position, closestNode.transform.position);
			// Switches only when the player is more than one unit nearer the neighbour. For
			// example, 28 against 30 switches (29 < 30), but 29.5 against 30 does not.
			if (toDist + 1f < fromDist)
			{
				mCurrentNode = mNodes.IndexOf(closestNode);

				if (mCurrentNode == mEndNode)
				{
					GameOver(true);
				}
			}
		}

		/// <summary>
		/// Setting mIsFinished stops Update and the pointer handlers from moving the player
		/// further.
		/// </summary>
		public override void GameOver(bool aVictory = false)
		{
			base.GameOver(aVictory);
			if (mMazePlayer.HasAnimation(mData.animplayer))
			{
				mMazePlayer.StopAnimation(mData.animplayer, false);
			}
			mIsFinished = true;
		}

        /// <summary>
        /// Play puts the player back on the start node and clears the drag and finish flags.
        /// </summary>
        public void OnRestartPressed(Layer aLayer)
        {
	        if (mMazePlayer.HasAnimation(mData.animplayer))
	        {
		        mMazePlayer.StopAnimation(mData.animplayer, false);
	        }
            Play();
        }

	}
}

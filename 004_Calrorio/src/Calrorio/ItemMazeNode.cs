/*
 * Holds a maze node's grid row and column and a public list of other nodes it is connected to.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Calrorio
{
	public class ItemMazeNode : MonoBehaviour
	{
		public List<ItemMazeNode> mConnections = new List<ItemMazeNode>();

		RectTransform mTransform;
		public int	  mRow;
		public int    mCol;

		void Awake()
		{
			mTransform = GetComponent<RectTransform>();
		}
	}
}

/*
 * Builds a debug list with one text item per direct child of mObjectRoot, coloured green while
 * that child is active and red while it is not.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio
{
    public class Test : MonoBehaviour
    {
        public List<GameObject> mObjects = new List<GameObject>();
        public List<Text>       mItems = new List<Text>();
        public GameObject       mObjectRoot = null;
        public GameObject       mItemPrefab = null;

        void Start()
        {
            if( mObjectRoot == null )
                return;
            mObjects.Clear();
            foreach( Transform lChild in mObjectRoot.transform )
            {
                mObjects.Add( lChild.gameObject );
                // Each clone goes under the template's parent, keeps its local transform and is
                // switched on, so the template itself can stay inactive.
                GameObject newGameObject = Instantiate( mItemPrefab, mItemPrefab.transform.parent, false );
                newGameObject.SetActive( true );
                Text lText = newGameObject.GetComponent<Text>();
                if( lText == null )
                    continue;
                lText.text = lChild.name;
                mItems.Add( lText );
            }
        }

        void Update()
        {
            for( int i = 0; i < mObjects.Count; ++i )
            {
                if( i >= mItems.Count )
                    break;
                // Objects and labels are paired by index, and the loop stops at the shorter list.
                mItems[i].color = mObjects[i].activeSelf ? Color.green : Color.red;
            }
        }
    }
}

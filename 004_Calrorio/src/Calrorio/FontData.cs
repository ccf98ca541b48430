using System;
using UnityEngine;

namespace Calrorio
{
    [Serializable]
    public class FontData
    {

        // Font asset.
        public Font mFontAsset;
        // Unique ID of the font.
        public string mID = "";
        // Lable name of the font.
        public string mName = "";
        // Additional spacing for the hightlighting background.
        public Vector2 mHighlightSpacing = Vector2.zero;
    }
}

using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;

namespace Calrorio
{
    /// <summary>
    /// ScriptableObject asset holding app-wide settings. It becomes reachable through Instance only
    /// after CreateInstance has been called on it.
    /// </summary>
    [CreateAssetMenu(fileName = "Config", menuName = "CalroRio/Config", order = 1)]
    public class Config : ScriptableObject
    {

        // Date for debug info.
        public string mDate = "20200202";
        // List of changes per version.
        [TextArea(10, 10)]
        public string mChangeList = "";

        /// <summary>
        /// Null until CreateInstance has run on a Config asset. The last asset to call it replaces
        /// any earlier one.
        /// </summary>
        public static Config Instance
        {
            get
            {
                return mInstance;
            }
        }

        // ---------- Layers ----------
        public bool mLowQuality = false;
        /// <summary>
        /// Hides the bitmap layers containing the text if any. 
        /// Useful for debugging the text layers.
        /// </summary>
        [NonSerialized]
        public bool mHideTextLayers = false;
        // Layer Prefabs assigned in the Unity Editor.
        public List<GameObject> mLayerPrefabs = new List<GameObject>();

        // ---------- Games ----------
        public List<GamePrefab> mGamePrefabs = new List<GamePrefab>();

        // ---------- Text ----------
        public List<FontData> mFonts = new List<FontData>();
        public List<Sprite> mTextBackgrounds = new List<Sprite>();

        // ---------- FX ---------
        public float mPageEndDelay = 3.0f;
        public float mGameEndDelay = 1.5f;
        public float mGameInfoCloseDelay = 3.0f;

        // ---------- Coloring Book ----------
        public int mColoringBookMaxColorCount = 16;
        public List<Color> mColoringBookColors = new List<Color>();
        public List<Texture2D> mColoringBookBrushes = new List<Texture2D>();

        //------------ Changelist-TXT ----------
        public TextAsset mChangeListFile;

        public GameObject mAudioPrefab;
        public Font mDefaultFont;

        /// <summary>
        /// Combines the application version with mDate, for example "1.2.0 (20200202)".
        /// </summary>
        public string Version
        {
            get
            {
                return UnityEngine.Application.version + " (" + mDate + ")";
            }
        }

        // Config singleton.
        static Config mInstance;

        /// <summary>
        /// Must run before any font getter, since those all read AdditionalFontConfig.Instance,
        /// which this method creates. It also copies the font list into that config.
        /// </summary>
        public void CreateInstance()
        {
            mInstance = this;


            AdditionalFontConfig afc = new AdditionalFontConfig();
            afc.mDefaultFont = mDefaultFont;

            // The font list is copied rather than shared, so later edits to mFonts do not reach
            // the font config that was already created.
            afc.mFonts.Clear();
            afc.mFonts.AddRange(mFonts.ToArray());
            afc.CreateInstance();

            // When a changelist file is assigned, its text replaces whatever was typed into
            // mChangeList.
            if (mChangeListFile != null)
            {
                mChangeList = mChangeListFile.text;
            }
        }

        /// <summary>
        /// Returns the Layer prefab assigned to the given Layer type.
        /// </summary>
        public GameObject GetLayerPrefab(int aType)
        {
            // Out of range types return null, so callers must check the result.
            if (aType < 0 || aType >= mLayerPrefabs.Count)
            {
                return null;
            }
            return mLayerPrefabs[aType];
        }
       
        /// <summary>
        /// Returns a copy of the ist of Game prefabs.
        /// </summary>
        public List<GamePrefab> GetGamePrefabs()
        {
            // Changes to the returned list do not alter the configured games, but the GamePrefab
            // entries themselves are shared.
            return new List<GamePrefab>(mGamePrefabs);
        }
        /// <summary>
        /// Returns the Game prefab by specific index.
        /// </summary>
        public GameObject GetGamePrefab(int aType)
        {
            // An out of range index falls back to the first game rather than null. This throws if
            // no game is configured.
            if (aType < 0 || aType >= mGamePrefabs.Count)
            {
                return mGamePrefabs[0].mPrefab;
            }
            return mGamePrefabs[aType].mPrefab;
        }

        /// <summary>
        /// Returns the Game prefab by using the string ID of the game.
        /// </summary>
        public GameObject GetGamePrefab(string aId)
        {
            for (int i = 0; i < mGamePrefabs.Count; i++)
            {
                if (mGamePrefabs[i].id == aId)
                {
                    return mGamePrefabs[i].mPrefab;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the Game editor prefab by using the string ID of the game.
        /// </summary>
        public GameObject GetGameEditorPrefab(string aId)
        {
            for (int i = 0; i < mGamePrefabs.Count; i++)
            {
                if (mGamePrefabs[i].id == aId)
                {
                    return mGamePrefabs[i].mEditorPrefab;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the Game ID by specific index.
        /// </summary>
        public string GetGameByIndex(int aIndex)
        {
            if (aIndex < 0 || aIndex >= mGamePrefabs.Count)
            {
                // Out of range indices give the literal id "default", which a later id lookup may
                // not match.
                return "default";
            }
            return mGamePrefabs[aIndex].id;
        }

        /// <summary>
        /// Returns the overrall index of the Game  by the string game ID.
        /// </summary>
        public int GetGameIndex(string aId)
        {
            for (int i = 0; i < mGamePrefabs.Count; i++)
            {
                if (mGamePrefabs[i].id == aId)
                {
                    return i;
                }
            }
            // Returns -1 when no game has this id.
            return -1;
        }
        /// <summary>
        /// Returns the overall list of the Game names.
        /// </summary>
        public List<string> GetGameNames()
        {
            List<string> names = new List<string>();
            // "Disabled" takes slot 0, so each name sits one past its index in GetGameIndex. For
            // example, game 0 appears at position 1.
            names.Add("Disabled");
            foreach (GamePrefab gp in mGamePrefabs)
            {
                names.Add(gp.mName);
            }
            return names;
        }
        /// <summary>
        /// Returns the Game name by the specific string ID of the game.
        /// </summary>
        public string GetGameName(string aId)
        {
            foreach (GamePrefab gp in mGamePrefabs)
            {
                if (gp.id == aId)
                {
                    return gp.mName;
                }
            }
            // The placeholder text is returned in place of null, so callers cannot tell a missing
            // id apart from a real name.
            return "No game selected!";
        }

        /// <summary>
        /// Returns the font by specific index.
        /// </summary>
        public Font GetFont(int aIndex)
        {
            return AdditionalFontConfig.Instance.GetFont(aIndex);
        }
        /// <summary>
        /// Returns the font by specific id.
        /// </summary>
        public Font GetFont(string aID)
        {
            return AdditionalFontConfig.Instance.GetFont(aID);
        }
        /// <summary>
        /// Returns the font index by specific id.
        /// </summary>
        public int GetFontIndex(string aID)
        {
            return AdditionalFontConfig.Instance.GetFontIndex(aID);
        }

        /// <summary>
        /// Returns the font configuration data by specific index.
        /// </summary>
        public FontData GetFontData(int aIndex)
        {
            return AdditionalFontConfig.Instance.GetFontData(aIndex);
        }
        /// <summary>
        /// Returns the font configuration data by specific id.
        /// </summary>
        public FontData GetFontData(string aID)
        {
            return AdditionalFontConfig.Instance.GetFontData(aID);
        }
        /// <summary>
        /// Returns the global default font.
        /// </summary>
        public Font GetDefaultFont()
        {
            return AdditionalFontConfig.Instance.GetDefaultFont();
        }
        /// <summary>
        /// Returns all the font configuration data.
        /// </summary>
        public List<FontData> GetAllFontData()
        {
            return AdditionalFontConfig.Instance.GetAllFontData();
        }

        /// <summary>
        /// Returns the background sprite by the background index.
        /// </summary>
        /// <param name="aIndex">Background index 1 based, since 0 means no background.</param>
        public Sprite GetTextBackground(int aIndex)
        {
            // Shifts to a zero-based index. Index 0 gives -1, meaning no background, and index 1
            // gives mTextBackgrounds[0].
            int backgroundIndex = aIndex - 1;
            if (backgroundIndex >= 0 && backgroundIndex < mTextBackgrounds.Count)
            {
                return mTextBackgrounds[backgroundIndex];
            }
            return null;
        }
    }
}

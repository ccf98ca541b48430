/*
 * Keeps one shared list of font entries that other code looks up by position or by ID, with null
 * or -1 on a miss. Part of the list is added at runtime from the resource handler's Font
 * resources, each under the ID AddedFontPrefix plus the resource guid. The resource add, change
 * and delete callbacks all go through UpdateAdditionalFonts, and only a change forces fonts
 * already listed to load again. Entries whose ID lacks the prefix are never removed by the update
 * or by ClearAdditionalFonts.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Calrorio
{
	public class AdditionalFontConfig 
	{
		// we need a singleton pattern in order to programmatically change the fonts during runtime of the app
		private static AdditionalFontConfig mInstance;

		/// <summary>
		/// Positions in this list are the indices used by GetFont(int) and GetFontData(int), so a
		/// removal shifts every later index down by one.
		/// </summary>
		public List<FontData> mFonts = new List<FontData>();

		public Font mDefaultFont;

		public const string AddedFontPrefix = "[ADDED]";
		#region Singleton Interaction

		/// <summary>
		/// Stays null until some instance calls CreateInstance, and the last instance to call it
		/// wins.
		/// </summary>
		public static AdditionalFontConfig Instance
		{
			get
			{
				return mInstance;
			}
		}

		public void CreateInstance()
		{
			mInstance = this;
		}

		#endregion

		public void OnResourceAdded(string aGuid)
		{
			UpdateAdditionalFonts(false);
		}
		public void OnResourceChanged(string aValue)
		{
			UpdateAdditionalFonts(true);
		}
		public void OnResourceDeleted(string aValue)
		{
			UpdateAdditionalFonts(false);
		}

		#region Font interaction

		public Font GetFont(int aIndex)
		{
			if(aIndex >= 0 && aIndex < mFonts.Count)
			{
				return mFonts[aIndex].mFontAsset;
			}
			return null;
		}
		public Font GetFont(string aID)
		{
			for(int i = 0; i < mFonts.Count; i++)
			{
				if(mFonts[i].mID == aID)
				{
					return mFonts[i].mFontAsset;
				}
			}
			return null;
		}
		public int GetFontIndex(string aID)
		{
			for(int i = 0; i < mFonts.Count; i++)
			{
				if(mFonts[i].mID == aID)
				{
					return i;
				}
			}
			return -1;
		}
		public FontData GetFontData(int aIndex)
		{
			if(aIndex >= 0 && aIndex < mFonts.Count)
			{
				return mFonts[aIndex];
			}
			return null;
		}
		public FontData GetFontData(string aID)
		{
			for(int i = 0; i < mFonts.Count; i++)
			{
				if(mFonts[i].mID == aID)
				{
					return mFonts[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Falls back to the first listed font when no default is assigned, and returns null when
		/// the list is empty too.
		/// </summary>
		public Font GetDefaultFont()
		{
			if(mDefaultFont != null)
			{
				return mDefaultFont;
			}
			if(mFonts.Count > 0)
			{
				return mFonts[0].mFontAsset;
			}
			return null;
		}
		public List<FontData> GetAllFontData()
		{
			// Only the list is copied: the FontData objects are shared, so editing a returned
			// entry changes the stored one.
			return new List<FontData>(mFonts);
		}

		public void ClearAdditionalFonts()
		{
			mFonts.RemoveAll(item => item.mID.StartsWith(AddedFontPrefix));
			FontBundle.UnloadAssetBundles();
		}

		#endregion 

		/// <summary>
		/// Example: the list holds [ADDED]a and [ADDED]b and the resources are now a and c; a stays
		/// as it is unless forceUpdate is set, c is loaded and appended, and b is removed by the
		/// final loop.
		/// </summary>
		public void UpdateAdditionalFonts(bool forceUpdate)
		{
			if(ResourceHandler.Instance == null)
			{
				return;
			}
			List<Xml.Resource> fonts = ResourceHandler.Instance.GetByType(ResourceType.Font);
			List<string> foundFontIDs = new List<string>();
			if(fonts == null)
			{
				return;
			}
			foreach(Xml.Resource font in fonts)
			{
                var fullFontGuid = AddedFontPrefix + font.guid;
				foundFontIDs.Add(fullFontGuid);

                var index = GetFontIndex(fullFontGuid);
				if(forceUpdate || index == -1)
				{
					FontBundle bundle = new FontBundle();
                    var asset = bundle.LoadFont(Path.Combine(ResourceHandler.Instance.mDirectory, font.path));
					if(asset == null)
					{
						// Dropping the ID here means an already listed font whose reload fails is
						// removed by the final loop.
						foundFontIDs.Remove(fullFontGuid);
						continue;
					}
					if(index == -1)
					{
						FontData data = new FontData();
						data.mID = fullFontGuid;
                        data.mName = asset.name;
						data.mFontAsset = asset;

						// A spacing value is written only when the resource has that variable, so
						// otherwise x or y keeps its default or its earlier value.
						if(font.HasVariable("spacing_top"))
						{
							data.mHighlightSpacing.x = font.GetVariable<float>("spacing_top");
						}
						if(font.HasVariable("spacing_bottom"))
						{
							data.mHighlightSpacing.y = font.GetVariable<float>("spacing_bottom");
						}
						mFonts.Add(data);
					}
					else
					{
                        mFonts[index].mName = asset.name;
						mFonts[index].mFontAsset = asset;

						if(font.HasVariable("spacing_top"))
						{
							mFonts[index].mHighlightSpacing.x = font.GetVariable<float>("spacing_top");
						}
						if(font.HasVariable("spacing_bottom"))
						{
							mFonts[index].mHighlightSpacing.y = font.GetVariable<float>("spacing_bottom");
						}
					}
				}
			}
			// GetAddedFontIDs returns a new list, so RemoveAll on mFonts inside this loop does not
			// change the collection being enumerated.
			foreach(string addedFontID in GetAddedFontIDs())
			{
				if(!foundFontIDs.Contains(addedFontID))
				{
					mFonts.RemoveAll(item => item.mID == addedFontID);
				}
			}
		}

		/// <summary>
		/// Takes the bare guid and adds the prefix itself; a guid with no listed font is ignored.
		/// </summary>
		public void UpdateFontSpacing(string aGuid, int aTop, int aBottom)
		{            
            var fontGuid = AddedFontPrefix + aGuid;
			int index = GetFontIndex(fontGuid);
			if(index == -1)
			{
				return;
			}
			mFonts[index].mHighlightSpacing.x = aTop;
			mFonts[index].mHighlightSpacing.y = aBottom;
		}

		private List<string> GetAddedFontIDs()
		{
			List<string> addedFonts = new List<string>();		
			foreach(FontData data in mFonts)
			{
				if(data.mID.StartsWith(AddedFontPrefix))
				{
					addedFonts.Add(data.mID);
				}
			}
			return addedFonts;
		}
	}
}

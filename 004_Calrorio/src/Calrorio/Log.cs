/*
 * Records log messages as entries carrying a generated id, the local time and the device name, and
 * mirrors each one as a row created from a prefab under a scroll list, with a label showing the
 * entry count. Awake publishes the component through the static Instance, which other classes use
 * to add entries. Export serialises the entries to JSON, either under a logs folder in the
 * persistent data path or to a path picked in a save dialog. On quit outside the Windows editor,
 * any entries are written out automatically under a timestamped name.
 */
using System.Collections.Generic;

using UnityEngine;

using IO = System.IO;
using UI = UnityEngine.UI;

using SimpleFileBrowser;
using System;

namespace Calrorio
{
    [RequireComponent(typeof(UnityEngine.UI.Text))]
    public class ItemLog : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// This is not looked up from the required Text component; it has to be assigned on the
        /// prefab before SetText is called.
        /// </summary>
        public UnityEngine.UI.Text mText = null;

        public void SetText(string aText)
        {
            mText.text = aText;
        }
    }

    public class Log : UnityEngine.MonoBehaviour
    {
        public static Log Instance;

        public List<Entry> mEntries = new List<Entry>();

        public UI.Text mTextEntryCount = null;
        public UnityEngine.GameObject mWindow = null;

        public UI.ScrollRect mScrollRect = null;
        public RectTransform mItemRoot = null;
        public UnityEngine.GameObject mItemPrefab = null;

        public List<ItemLog> mItems = new List<ItemLog>();

        protected virtual void Awake()
        {
            Instance = this;

            if (mTextEntryCount != null)
                mTextEntryCount.text = "0";
        }

        protected virtual void OnApplicationQuit()
        {
            // Skipped in the Windows editor, so play sessions there leave no files; elsewhere the
            // name follows log_yyyy-MM-dd_HH-mm-ss.json.
            if (Application.platform == RuntimePlatform.WindowsEditor) return;

            if (mEntries.Count > 0)
            {
                this.Export("log_" + DateTime.Now.ToLocalTime().ToString("yyyy-MM-dd_HH-mm-ss") + ".json");
            }
        }

        public virtual void AddEntry(string aMessage, string aIdentifier = "")
        {
            var entry = new Entry();
            entry.mUser = SystemInfo.deviceName;
            entry.mMessage = aMessage;
            entry.mIdentifier = aIdentifier;

            mEntries.Add(entry);

            this.CreateItem(entry);

            if (mTextEntryCount != null)
            {
                mTextEntryCount.text = mEntries.Count.ToString();
            }
        }

        private void CreateItem(Entry aEntry)
        {
            // Without a prefab, window or item root, the entry is still kept and counted, but no
            // row is shown.
            if (mItemPrefab == null) return;
            if (mWindow == null) return;
            if (mItemRoot == null) return;

            var go = GameObject.Instantiate<GameObject>(mItemPrefab, mItemRoot, false);
            var item = go.GetComponent<ItemLog>();

            // Rows use Unity rich text: the bold timestamp, then the message, then the identifier
            // in italics when one was given.
            var message = "<b>[" + aEntry.mTimestamp.ToLocalTime() + "]:</b> " + aEntry.mMessage;
            if (!string.IsNullOrEmpty(aEntry.mIdentifier))
            {
                message += " <i><" + aEntry.mIdentifier + "></i>";
            }

            item.SetText(message);

            mItems.Add(item);
        }

        [Serializable]
        public class Entry
        {
            public string mGuid = "";
            public System.DateTime mTimestamp = DateTime.Now;
            public string mUser = "";
            public string mMessage = "";
            public string mIdentifier = "";

            public Entry()
            {
                mGuid = Guid.NewGuid().ToString();
                mTimestamp = DateTime.Now;
            }
        }

        [Serializable]
        public class EntryList
        {
            public List<Entry> list = new List<Entry>();
        };

        public virtual void Clear()
        {
            if (mItems.Count > 0)
            {
                foreach (var item in mItems)
                {
                    GameObject.Destroy(item.gameObject);
                }
                mItems.Clear();
            }

            mEntries.Clear();

            if (mTextEntryCount != null)
            {
                mTextEntryCount.text = "0";
            }
        }

        public virtual void Show()
        {
            if (mWindow == null) return;

            mWindow.SetActive(true);

            if (mScrollRect != null)
            {
                // Zero is the bottom of the content, so opening the window shows the end of the
                // list, where new rows are appended as last children.
                mScrollRect.verticalNormalizedPosition = 0.0f;
            }
        }

        public virtual void Hide()
        {
            if (mWindow == null) return;

            mWindow.SetActive(false);
        }

        public virtual void Import()
        {
        }

        public virtual void Export(string aFileName)
        {
            var path = IO.Path.Combine(Application.persistentDataPath, "logs");
            // Path.Combine returns aFileName unchanged when it is rooted, so a full path from the
            // save dialog is written as is, while a bare name lands in the logs folder.
            var filePath = IO.Path.Combine(path, aFileName);

            var entryList = new EntryList();
            // JsonUtility cannot serialise a bare list as the root object, so the entries are
            // copied into a wrapper class.
            entryList.list = new List<Entry>(mEntries);

            var json = JsonUtility.ToJson(entryList);

            if (!IO.Directory.Exists(path))
            {
                IO.Directory.CreateDirectory(path);
            }
            if (IO.File.Exists(filePath))
            {
                IO.File.Delete(filePath);
            }

            IO.File.WriteAllText(filePath, json);
        }

        public virtual void Export()
        {
            var filter = new FileBrowser.Filter("CalroRio Archive", ".bkr");
            FileBrowser.SetFilters(false, new FileBrowser.Filter[] { filter });

            FileBrowser.ShowSaveDialog(this.OnSavePathSelected, null,
                false, false, "", "Save Book", "Save");
        }

        private void OnSavePathSelected(string[] aPaths)
        {
            if (aPaths.Length == 0) return;
            if (string.IsNullOrEmpty(aPaths[0])) return;
            var path = aPaths[0];

            // The dialog can return URI-style paths; removing the scheme and the encoded spaces
            // gives a plain filesystem path.
            path = path.Replace("file://", "");
            path = path.Replace("%20", " ");

            this.Export(path);
        }
    };
}

/*
 * Keeps the app's on/off settings as fields of one serializable object, which the
 * DatabaseTableBase base class saves and loads through mDatabase. Each public property reads or
 * writes a field of that object directly, and both a successful load and an empty load set the
 * state to up to date. It also lists the book files found under BkrHandler.PathBase along with
 * their sizes.
 */
using System;
using System.Collections.Generic;
using Calrorio.DataConnection.API;
using Calrorio.DataConnection.Model;
using Newtonsoft.Json;
using System.Linq;
using System.IO;

namespace Calrorio.DataConnection.LocalDb
{
    class AppSettingsDatabase : DatabaseTableBase<string>, IAppSettingsDatabase
    {
        [Serializable]
        public class SavableChangedDatabase : SavableDatabaseBase
        {
            /// <summary>
            /// These initializers are the values in effect before anything is loaded.
            /// </summary>
            public bool autoNarration = true;
            public bool textHighlighting = true;
            public bool textHighlightingOriginalValue = true;
            public bool resumeReading = true;
            public bool turnPage = true;
            public bool turnPageOriginalValue = true;
            public bool wifiDownloadOnly = false;
            public bool uiSounds = true;

            /// <summary>
            /// Lets the base copy its own fields first, then copies each setting from a freshly
            /// deserialized object; keys missing from the json keep the initializer values, since
            /// Newtonsoft builds the new object through its constructor.
            /// </summary>
            public override void CopyData(string json)
            {
                base.CopyData(json);
                var loaded=JsonConvert.DeserializeObject<SavableChangedDatabase>(json);
                this.autoNarration = loaded.autoNarration;
                this.textHighlighting = loaded.textHighlighting;
                this.textHighlightingOriginalValue = loaded.textHighlightingOriginalValue;
                this.resumeReading = loaded.resumeReading;
                this.turnPage = loaded.turnPage;
                this.turnPageOriginalValue = loaded.turnPageOriginalValue;
                this.wifiDownloadOnly = loaded.wifiDownloadOnly;
                this.uiSounds = loaded.uiSounds;
            }
        }

        SavableChangedDatabase database = new SavableChangedDatabase();

        /// <summary>
        /// Hands the base class this settings object, so the base saves and loads these fields.
        /// </summary>
        protected override SavableDatabaseBase mDatabase => database;

        public bool AutoNarration { get => database.autoNarration; set=> database.autoNarration=value; }
        public bool TextHighlighting { get => database.textHighlighting; set => database.textHighlighting = value; }
        public bool TextHighlightingOriginalValue { get => database.textHighlightingOriginalValue; set => database.textHighlightingOriginalValue = value; }
        public bool ResumeReading { get => database.resumeReading; set => database.resumeReading = value; }
        public bool TurnPage { get => database.turnPage; set => database.turnPage = value; }
        public bool TurnPageOriginalValue { get => database.turnPageOriginalValue; set => database.turnPageOriginalValue = value; }
        public bool WifiDownloadOnly { get => database.wifiDownloadOnly; set => database.wifiDownloadOnly = value; }

        // default true
        public bool UiSounds { get => database.uiSounds; set => database.uiSounds = value; }

        public AppSettingsDatabase():
            base("Table")
        {
            additionalName = "AppSettings";
        }

        public BookFileHandle[] BkrFiles()
        {
            var fileHandles = new List<BookFileHandle>();
            var pathRoot = BkrHandler.PathBase;
            // A missing folder yields an empty array rather than an error; only files directly
            // inside the folder are listed, not those in subfolders.
            if (Directory.Exists(pathRoot))
            {
                var paths = Directory.GetFiles(pathRoot);
                foreach (var path in paths)
                {
                    var bookId =BkrHandler.GetBookId(path);
                    var file = new FileInfo(path);
                    var size = file.Length;
                    fileHandles.Add(new BookFileHandle() { bookId = bookId, size = size,fileName =path });
                }
            }
            return fileHandles.ToArray();
        }

        /// <summary>
        /// Loading stored settings and finding none are treated alike, both ending in the up to
        /// date state.
        /// </summary>
        protected override void DatabaseLoaded()
        {
            base.DatabaseLoaded();
            mState.SetStateToUpToDate();
        }

        protected override void NoDataLoaded()
        {
            base.NoDataLoaded();
            mState.SetStateToUpToDate();
        }

        /// <summary>
        /// The empty override means an error code leads to no action in this table.
        /// </summary>
        protected override void OnErrorRecived(ErrorCode errorCode)
        {
            
        }
    }
}

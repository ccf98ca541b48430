/*
 * Groups selectable source items under a display title and an id, using plain public fields.
 */
using System.Collections.Generic;
using NativeGalleryNamespace;
using SimpleFileBrowser;
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio.DataConnection.Presenter
{
    public class SelectSourceCategory
    {
        public string displayTitle;
        public string id;
        /// <summary>
        /// Starts empty rather than null.
        /// </summary>
        public List<SelectSourceItem> items = new List<SelectSourceItem>();
    }
}

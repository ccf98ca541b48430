/*
 * Models selectable source items grouped into categories, together with a search term. ToString
 * produces an indented text dump that lists each category's id and title, followed by each of its
 * items with id, title and selected state.
 */
using System.Collections.Generic;
using Calrorio.App;
using UnityEngine;

namespace Calrorio.DataConnection.Presenter
{
    public class SelectSourceCategories
    {
        public string searchTerm = "";
        public List<SelectSourceCategory> categories = new List<SelectSourceCategory>();

        public override string ToString()
        {
            string ret = "[SelectSourceCategories]";
            foreach (SelectSourceCategory category in categories)
            {
                ret += "\n\tID: " + category.id;
                ret += "\n\tTitle: " + category.displayTitle;
                foreach (SelectSourceItem source in category.items)
                {
                    ret += "\n\t\tID: " + source.id;
                    ret += "\n\t\tTitle: " + source.displayTitle;
                    ret += "\n\t\tSelected: " + source.selected.ToString();
                }
            }
            return ret;
        }
    }

    /// <summary>
    /// One selectable source entry; selected starts false.
    /// </summary>
    public class SelectSourceItem
    {
        public string id;
        public string displayTitle;
        public bool selected = false;
    }
}

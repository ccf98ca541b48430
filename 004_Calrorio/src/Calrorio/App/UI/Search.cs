using System.Collections.Generic;
using Calrorio.DataConnection.Presenter;

namespace Calrorio.App.UI
{
    /// <summary>
    /// The search filters the topic dropdown and the type filter set; as a param source of the
    /// search submit it hands them to the search query.
    /// </summary>
    public class Search : PresenterController, IPresenterParamSource
    {
        public static string searchTopic = "";
        public static string selectedType = null;

        public string queryMethodName = "ShelfSearch";

        public KeyValuePair<string, Dictionary<string, object>> GetParams()
        {
            var values = new Dictionary<string, object>() { { "searchTopic", searchTopic }, { "selectedType", selectedType } };
            return new KeyValuePair<string, Dictionary<string, object>>(queryMethodName, values);
        }
    }
}

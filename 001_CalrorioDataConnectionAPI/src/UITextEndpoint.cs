using Calrorio.DataConnection.Model;
using System;

namespace Calrorio.DataConnection.API
{
    /// <summary>
    /// The server's UI texts: each item's id is the text key and value the text.
    /// </summary>
    class UITextEndpoint : Endpoint<UIText>
    {
        public void GetItems(Action<UIText[], Translations.Lang> callback, ErrorMessage errorCallback, Translations.Lang language)
        {
            SimpleEndpoints.GetItems("uiTexts", callback, errorCallback, language);
        }

        public void GetLatestUpdate(Action<DateTime> callback, ErrorMessage errorCallback)
        {
            SimpleEndpoints.GetLatestUpdate("uiTexts", callback, errorCallback);
        }
    }
}

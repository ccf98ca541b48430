/*
 * Fetches the ids of popular books for a language and reports the current time as its update time.
 */
using Calrorio.DataConnection.Model;
using Newtonsoft.Json;
using System;

namespace Calrorio.DataConnection.API
{
    class PopularBooksEndpoint : Endpoint<string>
    {
        /// <summary>
        /// Shape of the reply: an object whose popularBookIds array is passed to the callback; if
        /// the key is missing, the callback gets null.
        /// </summary>
        private class PopularBooks
        {
            public string[] popularBookIds;
        }
        public void GetItems(Action<string[], Translations.Lang> callback, ErrorMessage errorCallback, Translations.Lang language)
        {
            APIRequestHandler.SendApiCall(new APIRequest()
            {
                path = "books/popular",
                query = APIRequest.LANGUEGEQUERY + "=" + language,
                apiCallback = (apiResponseBody) =>
                {
                    PopularBooks popularBooksContainer = JsonConvert.DeserializeObject<PopularBooks>(apiResponseBody);
                    callback(popularBooksContainer.popularBookIds, language);
                },
                errorCallback = errorCallback
            });
        }

        public void GetLatestUpdate(Action<DateTime> callback, ErrorMessage errorCallback)
        {
            // Returns at once with the current local time; no request is sent.
            callback(DateTime.Now);
        }
    }
}

/*
 * Fetches the localized book list and the books' last update time through the request queue.
 */
using Calrorio.DataConnection.Model;
using Newtonsoft.Json;
using System;

namespace Calrorio.DataConnection.API
{
    class BooksEndpoint : Endpoint<Book>
    {
        public void GetItems(Action<Book[], Translations.Lang> callback, ErrorMessage errorCallback, Translations.Lang language)
        {
            APIRequestHandler.SendApiCall(new APIRequest()
            {
                path = "books",
                query = APIRequest.LANGUEGEQUERY + "=" + language,
                apiCallback = (apiResponseBody) =>
                {
                    var list = JsonConvert.DeserializeObject<Book[]>(apiResponseBody);
                    // Replaces a missing terms array with an empty one so callers can iterate it.
                    foreach (Book book in list) book.terms ??= new string[0]; // Dirty Because json is empty
                    callback(list, language);
                },
                errorCallback = (message, code) =>
                {
                    errorCallback(message, code);
                }
            });
        }

        public void GetLatestUpdate(Action<DateTime> callback, ErrorMessage errorCallback)
        {
            APIRequestHandler.SendApiCall(new APIRequest()
            {
                path = "books" + "/latestUpdate",
                apiCallback = (apiResponseBody) =>
                {
                    // DateTime.Parse throws on text it cannot read; since SendRequest calls
                    // apiCallback inside its try, that arrives as a wrongdatatype error.
                    DateTime dateTime = DateTime.Parse(apiResponseBody);
                    callback(dateTime);
                },
                errorCallback = (message, code) =>
                {
                    errorCallback(message, code);
                }
            });
        }
    }
}

/*
 * Fetches the avatar list for a language through the shared request queue and returns it together
 * with that language.
 */
using Calrorio.DataConnection.Model;
using Newtonsoft.Json;
using System;

namespace Calrorio.DataConnection.API
{
    class AvatarsEndpoint : Endpoint<Avatar>
    {
        public void GetItems(Action<Avatar[], Translations.Lang> callback, ErrorMessage errorCallback, Translations.Lang language)
        {
            APIRequestHandler.SendApiCall(new APIRequest()
            {
                path = "avatars",
                query = APIRequest.LANGUEGEQUERY + "=" + language,
                apiCallback = (apiResponseBody) =>
                {
                    var list = JsonConvert.DeserializeObject<Avatar[]>(apiResponseBody);
                    callback(list, language);
                },
                errorCallback = errorCallback
            });
        }

        public void GetLatestUpdate(Action<DateTime> callback, ErrorMessage errorCallback)
        {
            // No request is made; the current local time is reported at once, so every check sees
            // a fresh update time.
            callback(DateTime.Now);
        }
    }
}

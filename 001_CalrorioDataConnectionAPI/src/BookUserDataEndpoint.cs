using Calrorio.DataConnection.Model;
using Newtonsoft.Json;
using System;
using static Calrorio.DataConnection.Translations;

namespace Calrorio.DataConnection.API
{
    /// <summary>
    /// Per-child book data (favourites, read later, progress): one request per child of the
    /// signed-in account, as NotificationEndpoint does.
    /// </summary>
    class BookUserDataEndpoint : IBookUserDataEndpoint
    {
        /// <summary>
        /// The callback runs once per child with that child's items and id.
        /// </summary>
        public void GetItems(Action<BookUserData[], string> callback, ErrorMessage errorCallback)
        {
            var children = AccountHandler.GetChildrenIds();
            if (AccountHandler.apiAccountId == null)
            {
                errorCallback("Not Logged In", ErrorCode.NOT_LOGGED_IN);
                return;
            }
            // An account without children still gets its one answer, so a refresh waiting on it ends.
            if (children.Length == 0) callback(new BookUserData[0], AccountHandler.apiAccountId);
            foreach (var childId in children)
            {
                APIRequestHandler.SendApiCall(new APIRequest()
                {
                    path = $"child/{childId}/bookUserData",
                    apiCallback = (apiResponseBody) =>
                    {
                        var items = JsonConvert.DeserializeObject<BookUserData[]>(apiResponseBody);
                        foreach (var item in items) item.userId = childId;
                        callback(items, childId);
                    },
                    errorCallback = errorCallback
                });
            }
        }

        public void SaveBookUserData(Action<BookUserData, Lang> callback, ErrorMessage errorCallback, Lang language, string userId, BookUserData data)
        {
            try
            {
                APIRequestHandler.SendApiCall(new APIRequest()
                {
                    body = JsonConvert.SerializeObject(data, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }),
                    path = $"child/{userId}/bookUserData",
                    type = RequestType.POST,
                    apiCallback = (apiResponseBody) =>
                    {
                        var saved = JsonConvert.DeserializeObject<BookUserData>(apiResponseBody);
                        saved.userId = userId;
                        callback(saved, language);
                    },
                    errorCallback = errorCallback
                });
            }
            catch (Exception e)
            {
                errorCallback(e.Message, ErrorCode.SERILIZATION_FAIL);
            }
        }
    }
}

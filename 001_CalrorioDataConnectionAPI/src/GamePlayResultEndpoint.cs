/*
 * Fetches game play results for each linked child from the server and posts new results for one
 * child, turning each JSON element into a result class chosen by its game type. GetItems asks
 * AccountHandler for the child ids and starts one request per child through GetGamePlayResults.
 * Each response body goes through ConvertApiResponse, and ConvertGamePlayResult maps each
 * element's gameTypeId to a concrete type. SendData sorts and copies the results, wraps them in
 * SendResult, serializes them and posts them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calrorio.DataConnection.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static Calrorio.DataConnection.Translations;

namespace Calrorio.DataConnection.API
{
    class GamePlayResultEndpoint : IMultipleSendEndpoint<GamePlayResult>, Endpoint<GamePlayResult>
    {

        /// <summary>
        /// Reports the current time on every call, so any stored timestamp a caller compares
        /// against looks older than this one.
        /// </summary>
        public void GetLatestUpdate(Action<DateTime> callback, ErrorMessage errorCallback)
        {
            // Always send, because we don't dirty values yet.
            callback(DateTime.Now);
        }

        public void GetItems(Action<GamePlayResult[], Lang> callback, ErrorMessage errorCallback, Lang language)
        {
            var ids = AccountHandler.GetChildrenIds();
            // A null id list means not logged in. An empty array is a separate case, handled after
            // the loop.
            if (ids == null)
                errorCallback("Not logged in", ErrorCode.NOT_LOGGED_IN);
            else
            {
                foreach (var childId in ids)
                {
                    // Each request completes on its own, so with two children the callback runs
                    // twice, once with each child's results. A failure for one child does not stop
                    // the other requests.
                    GetGamePlayResults(callback, errorCallback, language, childId);
                }
                // With no linked children, no request is sent, so this gives exactly one empty
                // callback. It reports Lang.en, not the requested language.
                if (ids.Length == 0)
                    callback(new GamePlayResult[0], Lang.en);
            }
        }

        private void GetGamePlayResults(Action<GamePlayResult[], Lang> callback, ErrorMessage errorCallback,
            Lang language, string childId)
        {
            var apiRequest = new APIRequest
            {
                path = $"child/{childId}/gamePlayResults",
                query = $"{APIRequest.LANGUEGEQUERY}={language}",
                apiCallback = (apiResponseBody) =>
                {
                    // The body must be a JSON array, and each element becomes one result in server
                    // order. Parsing happens inside the callback with no try/catch here, so parse
                    // exceptions are not routed to errorCallback.
                    var results = ConvertApiResponse(apiResponseBody);
                    callback(results, language);
                },
                errorCallback = (message, code) => { errorCallback(message, code); },
            };
            APIRequestHandler.SendApiCall(apiRequest);
        }

        /// <summary>
        /// Sends a data to the server.
        /// </summary>
        /// <param name="callback">A method that should be called on success</param>
        /// <param name="errorCallback">The method that should be called when an error occurres</param>
        /// <param name="gamePlayResult">The items that should be sent</param>
        public void SendData(Action callback, ErrorMessage errorCallback, GamePlayResult[] gamePlayResult, string userId)
        {
            // Empty input reports success at once and sends no request.
            if (gamePlayResult.Length == 0)
            {
                callback();
                return;
            }
            try
            {
                // Results are sent oldest first by beginsAt, and copies are serialized rather than
                // the caller's objects.
                var sendResults = new SendResult
                {
                    results = gamePlayResult
                        .OrderBy((data) => data.beginsAt)
                        .Select((data) => data.Copy())
                        .ToArray()
                    
                };
                // Null fields are left out of the body. Exceptions thrown while building the body
                // are caught below and reported as SERILIZATION_FAIL, but the catch covers only
                // this synchronous part.
                var bodySend = JsonConvert.SerializeObject(sendResults, Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                var apiRequest = new APIRequest
                {
                    body = bodySend,
                    path = $"child/{userId}/gamePlayResult",
                    type = RequestType.POST,
                    apiCallback = (apiResponseBody =>
                    {
                        // The response body is ignored, because success only means the request
                        // completed.
                        callback();
                    }),
                    errorCallback = (message, code) =>
                    {
                        errorCallback(message, code);
                    }
                };
                APIRequestHandler.SendApiCall(apiRequest);
            }
            catch (Exception e)
            {
                errorCallback(e.Message, ErrorCode.SERILIZATION_FAIL);
            }
        }

        private static GamePlayResult[] ConvertApiResponse(string apiResponseBody)
        {
            var results = new List<GamePlayResult>();
            foreach (var result in JArray.Parse(apiResponseBody))
            {
                results.Add(ConvertGamePlayResult(result));
            }

            return results.ToArray();
        }

        private static GamePlayResult ConvertGamePlayResult(JToken jsonObject)
        {
            // The element is first read as ApiResponse just to get gameTypeId. It is then
            // deserialized again as the chosen type.
            var baseResult = jsonObject.ToObject<ApiResponse>();
            // Matching ignores case, so "MemoryGame" becomes "memorygame" and yields a plain
            // GamePlayResult. A null gameTypeId would throw here.
            switch (baseResult.gameTypeId.ToLower())
            {
                case "gameplayresult":
                case "memorygame":
                case "photo_album":
                case "maze":
                case "coloring_book":
                    return jsonObject.ToObject<GamePlayResult>();
                case "dragtogroup":
                case "listening":
                case "quiz":
                case "textcompletion":
                case "draganddrop":
                case "labellingwithwrong":
                    return jsonObject.ToObject<CorrectAndWrongResult>();
                case "labelling":
                case "flashcards":
                    return jsonObject.ToObject<LabellingResult>();
                case "wordfinder":
                    return jsonObject.ToObject<WordFinderResult>();
                case "wordordering":
                    return jsonObject.ToObject<WordOrderingResult>();
                default:
                    // Unknown game types return the ApiResponse already read, so only the base
                    // fields plus type are kept.
                    return baseResult;
            }
        }

        private class ApiResponse : GamePlayResult
        {
            public string type = "GamePlayResult";
        }

        /// <summary>
        /// Wraps the array so that the POST body is an object with a results property rather than a
        /// bare array.
        /// </summary>
        private class SendResult
        {
            public GamePlayResult[] results;
        }
    }
}

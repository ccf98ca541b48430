/*
 * Downloads book files outside the request queue and keeps each UnityWebRequest in a static
 * dictionary keyed by book id. Callers start a download, poll GetProgress or IsDownloading, read
 * the finished data through GetResult and then Remove the entry.
 */
using Calrorio.DataConnection.Model;
using System;
using System.Collections.Generic;
using UnityEngine.Networking;

namespace Calrorio.DataConnection.API
{
    public class BkrEndpoint //Because it does not fit in the general Endpoint architecture
    {
        static readonly Dictionary<string, UnityWebRequest> currentDownloadRequests = new Dictionary<string, UnityWebRequest>();

        /// <summary>
        /// Reports 1 for ids not downloading, for finished ones and for failed ones, so only an
        /// active request shows a fraction.
        /// </summary>
        public static float GetProgress(string bookId)
        {
            if (IsDownloading(bookId))
            {
                if (currentDownloadRequests[bookId].isHttpError || currentDownloadRequests[bookId].isNetworkError) return 1;
                return currentDownloadRequests[bookId].downloadProgress;
            }
            else
                return 1;
        }

        public static bool IsDownloading(string bookId)
        {
            return currentDownloadRequests.ContainsKey(bookId) && !currentDownloadRequests[bookId].isDone;
        }

        /// <summary>
        /// Nothing is called for an unknown id; an entry still in progress fails the isDone check
        /// and goes to errorCallback.
        /// </summary>
        public static void GetResult(string bookId, Action<DownloadHandler> callback, Action<string, ErrorCode> errorCallback)
        {
            if (currentDownloadRequests.ContainsKey(bookId))
            {
                if (currentDownloadRequests[bookId].responseCode == 200L && !currentDownloadRequests[bookId].isNetworkError && !currentDownloadRequests[bookId].isHttpError && currentDownloadRequests[bookId].isDone)
                {
                    callback?.Invoke(currentDownloadRequests[bookId].downloadHandler);
                }
                else
                {
                    errorCallback?.Invoke(currentDownloadRequests[bookId].error, APIRequestHandler.ConvertToErrorCode(currentDownloadRequests[bookId].responseCode));
                }
            }
        }

        /// <summary>
        /// Drops the entry only; the request itself is not aborted here.
        /// </summary>
        public static void Remove(string bookId)
        {
            if (currentDownloadRequests.ContainsKey(bookId))
            {
                currentDownloadRequests.Remove(bookId);
            }
        }

        /// <summary>
        /// A finished or failed entry is replaced by a new download.
        /// </summary>
        public static void StartDownloadBkr(string bookId)
        {
            if (!IsDownloading(bookId)) DownloadBkrFile(bookId);
        }

        private static void DownloadBkrFile(string BookId)
        {
            var apiRequest = new APIRequest
            {
                path = "books/" + BookId + "/download",
                type = RequestType.GET
            };
            UnityWebRequest request = UnityWebRequest.Get(APIRequestHandler.REALAPIBASE + APIRequestHandler.MOBILE + apiRequest.path);
            // The token goes in a header named token, empty when none is stored, not in a Bearer
            // Authorization header.
            request.SetRequestHeader("token", AccountHandler.AccessToken ?? "");
            currentDownloadRequests[BookId] = request;
            request.SendWebRequest();
        }
    }
}

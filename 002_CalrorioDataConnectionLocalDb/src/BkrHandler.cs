/*
 * Tracks book downloads by book id and saves each finished download as a .bkr file under the app's
 * persistent data folder. Subscribe or DownloadAndSubscribe first drops earlier entries for the
 * book, then adds one to a static list. Each frame, Update polls BkrEndpoint for every listed book
 * and reports its progress. Once progress reaches 1, Update removes the entry and asks the
 * endpoint for the result. The result handler writes the bytes to disk through OnDownloadFinished
 * and then passes the saved path to the caller's callback. The list is static, so it is only
 * processed while an instance of this component is active in a scene.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using UnityEngine.Networking;
using Calrorio.DataConnection.API;
using Calrorio.DataConnection.Model;
using UnityEngine;

namespace Calrorio.DataConnection.LocalDb
{
    public class BkrHandler : MonoBehaviour
    {
        /// <summary>
        /// One subscription entry. Its callback receives the download handler together with the
        /// callbackInvoke value read at completion time, so changing the flag after subscribing
        /// still suppresses the caller's callback.
        /// </summary>
        class ProgressEvent
        {
            public string bookId;
            public Action<float> progressAction;
            public Action<DownloadHandler, bool> callback;
            public Action<string, ErrorCode> errorCallback;
            public bool callbackInvoke = true;
        }

        public static string PathBase
        {
            get
            {
                return Path.Combine(Application.persistentDataPath, "books");
            }
        }

        static string BookName(string bookId, string version)
        {
            return bookId + "_" + version;
        }
        public static string BkrFileName(string bookId, string version)
        {
            // For bookId 42 and version 3 this gives PathBase/42_3_book.bkr; BkrFolderName gives
            // PathBase/42_3.
            return Path.Combine(PathBase, BookName(bookId, version) + "_book" + ".bkr");
        }

        public static string BkrFolderName(string bookId, string version)
        {
            return Path.Combine(PathBase, BookName(bookId, version));
        }

        public static string GetBookId(string filePath)
        {
            // Takes the last segment after either kind of separator, strips the suffix, then keeps
            // the text before the first underscore: .../42_3_book.bkr becomes 42_3 and then 42.
            string fName = filePath.Split('/').Last().Split('\\').Last().Replace("_book.bkr", "");
            return fName.Split('_')[0];
        }


        static List<ProgressEvent> progressEvents = new List<ProgressEvent>();

        /// <summary>
        /// Adds a progress-only entry without clearing earlier ones. Its callback is null, so on
        /// completion the result is fetched but nothing is saved.
        /// </summary>
        public static void SubscribeProgress(string bookId, Action<float> progressAction)
        {
            progressEvents.Add(new ProgressEvent()
            {
                bookId = bookId,
                progressAction = progressAction,
            });
        }
        public static void Subscribe(string bookId, string version, Action<float> progressAction, Action<string> callback, Action<string, ErrorCode> error = null)
        {
            // Drops every existing entry for this book, including those from SubscribeProgress, so
            // only the newest callbacks fire.
            ClearLastSubscriptions(bookId);

            progressEvents.Add(new ProgressEvent()
            {
                bookId = bookId,
                progressAction = progressAction,
                callback = (handler, callbackInvoke ) => OnDownloadFinished(handler, bookId, version, callback, callbackInvoke ),
                errorCallback = error
            });
        }
        public static void DownloadAndSubscribe(string bookId, string version, Action<float> progressAction, Action<string> callback, Action<string, ErrorCode> error = null)
        {
            ClearLastSubscriptions(bookId);

            progressEvents.Add(new ProgressEvent()
            {
                bookId = bookId,
                progressAction = progressAction,
                callback = (handler, callbackInvoke) => OnDownloadFinished(handler, bookId, version, callback, callbackInvoke),
                errorCallback = error
            });
            // The entry is added before the download starts, so the next Update already reports
            // its progress.
            BkrEndpoint.StartDownloadBkr(bookId);
        }

        static void ClearLastSubscriptions(string bookId)
        {
            // Matches are collected first and removed in a second pass, because removing from a
            // List inside foreach throws.
            List<ProgressEvent> unSubscribed = new List<ProgressEvent>();
            foreach (var procEvent in progressEvents)
            {
                if (procEvent.bookId == bookId)
                {
                    unSubscribed.Add(procEvent);
                }
            }
            foreach (var procEvent in unSubscribed)
            {
                if (progressEvents.Contains(procEvent))
                {
                    progressEvents.Remove(procEvent);
                }
            }
        }

        public static void ClearAllSubscription()
        {
            // Entries stay in the list, and downloads are still written to disk when they finish;
            // only the callers' callbacks are skipped.
            foreach (var procEvent in progressEvents)
            {
                procEvent.callbackInvoke = false;
            }
        }

        void Update()
        {
            List<ProgressEvent> eventsToClear = new List<ProgressEvent>();
            foreach (var procEvent in progressEvents)
            {
                float progress = BkrEndpoint.GetProgress(procEvent.bookId);
                procEvent.progressAction?.Invoke(progress);
                // Finished entries are only collected here, because removing them inside this
                // foreach would break the enumeration.
                if (progress >= 1)
                {
                    eventsToClear.Add(procEvent);
                }
            }

            foreach (var pEvent in eventsToClear)
            {
                if (progressEvents.Contains(pEvent))
                {
                    progressEvents.Remove(pEvent);
                }

                // pEvent.callbackInvoke is read when the result arrives, not when the entry was
                // queued, so a ClearAllSubscription call in between still takes effect.
                BkrEndpoint.GetResult(pEvent.bookId, handler => { pEvent.callback?.Invoke(handler, pEvent.callbackInvoke); }, pEvent.errorCallback);
            }
        }

        public static bool HasDownloaded(string BookId, string bkrversion)
        {
            return File.Exists(BkrFileName(BookId, bkrversion));
        }

        public static bool IsDownloading(string BookId)
        {
            return BkrEndpoint.IsDownloading(BookId);
        }

        static void OnDownloadFinished(DownloadHandler handler, string BookId, string version, Action<string> callback, bool callBackInvoke = true)
        {
            // Creates the books folder before the first save, because WriteAllBytes needs an
            // existing directory.
            if (!Directory.Exists(PathBase))
            {
                Directory.CreateDirectory(PathBase);
            }

            string bkrFileSaveTo = BkrFileName(BookId, version);

            // Overwrites any earlier file for the same book and version.
            File.WriteAllBytes(bkrFileSaveTo, handler.data);
            if (callBackInvoke)
            {
                callback.Invoke(bkrFileSaveTo);
            }
        }
    }
}

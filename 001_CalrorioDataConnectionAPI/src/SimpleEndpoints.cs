/*
 * Serves eight catalogue model types from one class by forwarding every interface member to one of
 * two static helpers with a fixed path string. UITextEndpoint reuses the same helpers with its own
 * path. GetItems asks for a language through the query string, deserializes the body into an array
 * of the requested type and returns the language alongside it. GetLatestUpdate parses the body as
 * a DateTime.
 */
using Calrorio.DataConnection.Model;
using Newtonsoft.Json;
using System;

namespace Calrorio.DataConnection.API
{
    /// <summary>
    /// One object for the plain catalogue lists: each model type has its own path, and its latest
    /// update date under path/latestUpdate, as BooksEndpoint does for books.
    /// </summary>
    class SimpleEndpoints : Endpoint<Faq>, Endpoint<Badge>, Endpoint<Shelf>, Endpoint<SubscriptionPackage>, Endpoint<Taxonomy>, Endpoint<Term>, Endpoint<TutorialSlide>, Endpoint<ConfigData>
    {
        /// <summary>
        /// These overloads can stay public and implicit because their callback types differ, so the
        /// element type picks the path: an Action&lt;Term[],…&gt; callback reaches "terms".
        /// </summary>
        public void GetItems(Action<Faq[], Translations.Lang> callback, ErrorMessage errorCallback, Translations.Lang language) => GetItems("faq", callback, errorCallback, language);
        public void GetItems(Action<Badge[], Translations.Lang> callback, ErrorMessage errorCallback, Translations.Lang language) => GetItems("badges", callback, errorCallback, language);
        public void GetItems(Action<Shelf[], Translations.Lang> callback, ErrorMessage errorCallback, Translations.Lang language) => GetItems("shelves", callback, errorCallback, language);
        public void GetItems(Action<SubscriptionPackage[], Translations.Lang> callback, ErrorMessage errorCallback, Translations.Lang language) => GetItems("subscriptionPackages", callback, errorCallback, language);
        public void GetItems(Action<Taxonomy[], Translations.Lang> callback, ErrorMessage errorCallback, Translations.Lang language) => GetItems("taxonomies", callback, errorCallback, language);
        public void GetItems(Action<Term[], Translations.Lang> callback, ErrorMessage errorCallback, Translations.Lang language) => GetItems("terms", callback, errorCallback, language);
        public void GetItems(Action<TutorialSlide[], Translations.Lang> callback, ErrorMessage errorCallback, Translations.Lang language) => GetItems("tutorialSlides", callback, errorCallback, language);
        public void GetItems(Action<ConfigData[], Translations.Lang> callback, ErrorMessage errorCallback, Translations.Lang language) => GetItems("config", callback, errorCallback, language);

        /// <summary>
        /// The eight GetLatestUpdate signatures are identical, so each one must be implemented
        /// explicitly. Calling it through an Endpoint&lt;Shelf&gt; reference requests
        /// "shelves/latestUpdate".
        /// </summary>
        void Endpoint<Faq>.GetLatestUpdate(Action<DateTime> callback, ErrorMessage errorCallback) => GetLatestUpdate("faq", callback, errorCallback);
        void Endpoint<Badge>.GetLatestUpdate(Action<DateTime> callback, ErrorMessage errorCallback) => GetLatestUpdate("badges", callback, errorCallback);
        void Endpoint<Shelf>.GetLatestUpdate(Action<DateTime> callback, ErrorMessage errorCallback) => GetLatestUpdate("shelves", callback, errorCallback);
        void Endpoint<SubscriptionPackage>.GetLatestUpdate(Action<DateTime> callback, ErrorMessage errorCallback) => GetLatestUpdate("subscriptionPackages", callback, errorCallback);
        void Endpoint<Taxonomy>.GetLatestUpdate(Action<DateTime> callback, ErrorMessage errorCallback) => GetLatestUpdate("taxonomies", callback, errorCallback);
        void Endpoint<Term>.GetLatestUpdate(Action<DateTime> callback, ErrorMessage errorCallback) => GetLatestUpdate("terms", callback, errorCallback);
        void Endpoint<TutorialSlide>.GetLatestUpdate(Action<DateTime> callback, ErrorMessage errorCallback) => GetLatestUpdate("tutorialSlides", callback, errorCallback);
        void Endpoint<ConfigData>.GetLatestUpdate(Action<DateTime> callback, ErrorMessage errorCallback) => GetLatestUpdate("config", callback, errorCallback);

        /// <summary>
        /// T is inferred from the callback. For a Faq callback and a language value L, the request
        /// goes to "faq" with the query LANGUEGEQUERY + "=" + L's enum name, because concatenating
        /// an enum uses its ToString. Returning language with the result lets a caller tell which
        /// language's answer arrived when several requests are pending.
        /// </summary>
        internal static void GetItems<T>(string path, Action<T[], Translations.Lang> callback, ErrorMessage errorCallback, Translations.Lang language)
        {
            APIRequestHandler.SendApiCall(new APIRequest()
            {
                path = path,
                query = APIRequest.LANGUEGEQUERY + "=" + language,
                apiCallback = (apiResponseBody) => callback(JsonConvert.DeserializeObject<T[]>(apiResponseBody), language),
                errorCallback = errorCallback
            });
        }

        /// <summary>
        /// errorCallback is attached only to the request. A body that DateTime.Parse cannot read,
        /// parsed with the current culture, throws FormatException inside apiCallback.
        /// </summary>
        internal static void GetLatestUpdate(string path, Action<DateTime> callback, ErrorMessage errorCallback)
        {
            APIRequestHandler.SendApiCall(new APIRequest()
            {
                path = path + "/latestUpdate",
                apiCallback = (apiResponseBody) => callback(DateTime.Parse(apiResponseBody)),
                errorCallback = errorCallback
            });
        }
    }
}

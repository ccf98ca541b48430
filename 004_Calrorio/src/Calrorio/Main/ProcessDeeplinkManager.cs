/*
 * Keeps a single persistent deep link handler that turns incoming links into a screen to open.
 * Awake registers the instance, subscribes to the library's LinkActivated and handles any launch
 * link from DeepLinkStart. Each link is stored in deepLinkUrl, and the loading screen opens only
 * if ProcessDeepLink turns it into a DeepLinkScreen. On first launch, no screen is opened here.
 * ProcessDeepLink is public and rereads the stored URL on every call.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Calrorio.DataConnection;
using Calrorio.DataConnection.LocalDb;
using Calrorio.DataConnection.Model;
using Calrorio.DataConnection.Presenter;
using ImaginationOverflow.UniversalDeepLinking;
using UnityEngine;

namespace Calrorio.Main
{

    public class ProcessDeeplinkManager : MonoBehaviour
    {

        /// <summary>
        /// The target of a link: a screen name, optional query parameters, and a tab index where -1
        /// means no tab.
        /// </summary>
        public class DeepLinkScreen
        {
            public string screen;
            public QueryParamList query;
            public int tab = -1;
        }

        public static ProcessDeeplinkManager Instance { get; private set; }

        [NonSerialized]
        public string deepLinkUrl; 
        private const string DEEP_LINK_LOADING_SCREEN_NAME = "DeepLinkLoadingScreen";
        private const string BOOK_DETAILS_SCREEN_NAME = "BookDetails";
        
        /// <summary>
        /// Matches name=value pairs that follow ? or &amp;. A name starts with a word character and
        /// may contain dots, and a value runs to the next ? or &amp;. "?link=x&amp;a.b=2" yields
        /// link→x and a.b→2, with no URL decoding.
        /// </summary>
        private static readonly Regex _regex = new Regex(@"[?&](\w[\w.]*)=([^?&]+)");

        private const string SCHEME="bookrclass";
        private const string DOMAIN="https://readerapp.example/app/";


        void Awake()
        {
            // A second manager destroys itself, and DontDestroyOnLoad keeps the first one across
            // scene loads.
            if (Instance == null)
            {
                Instance = this;
                DeepLinkManager.Instance.LinkActivated += Instance_LinkActivated;
                if (!string.IsNullOrEmpty(DeepLinkStart.deepLinkUrl))
                {
                    OnDeepLinkActivated(DeepLinkStart.deepLinkUrl, true);
                    Debug.LogWarning("STARTED BY DEEPLINK URL: " + DeepLinkStart.deepLinkUrl);
                }
                else
                {
                    Debug.LogWarning("DEEPLINK INITIALIZED");
                    deepLinkUrl = "";
                }
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Debug.LogWarning("MULTIPLE INSTANCE OF DEEPLINK MNGR");
                Destroy(gameObject);
            }
        }

        private void Instance_LinkActivated(LinkActivation s)
        {
            deepLinkUrl = s.Uri.ToString();
            if(ProcessDeepLink() == null)
            {
                return;
            }
            PresenterNavigator._OpenScreen(DEEP_LINK_LOADING_SCREEN_NAME);
        }


        void OnDeepLinkActivated(string url, bool first = false)
        {
            deepLinkUrl = url;
            Debug.LogWarning("DEEPLINK URL: " + url + " " + (first ? "First open" : "Already open"));
            if(ProcessDeepLink() == null)
            {
                return;
            }
            if (first == false)
            {
                PresenterNavigator._OpenScreen(DEEP_LINK_LOADING_SCREEN_NAME);
            }
        }

        public DeepLinkScreen ProcessDeepLink()
        {
            if (string.IsNullOrEmpty(deepLinkUrl))
            {
                return null;
            }
            string src = deepLinkUrl;

            var dictLink = ParseQueryString(new Uri(src));
            // A wrapper link whose link parameter points at the web domain is unwrapped to that
            // inner address.
            if (dictLink.ContainsKey("link"))
            {
                string link = dictLink["link"];
                if (link.StartsWith(DOMAIN))
                {
                    src = link;
                }

            }

            // Web-domain addresses are rewritten into the app scheme. The domain followed by
            // book/42 becomes the app scheme with host "book" and absolute path "/42".
            if (src.StartsWith(DOMAIN))
            {
                src = src.Replace(DOMAIN, "bookrclass://");
            }

            var uri = new Uri(src);
            if (uri.Scheme != SCHEME)
            {
                return null;
            }
            
            string host = uri.Host;
            
            switch (host)
            {
                case "book":
                    // app/book/{id} -- open bookdetails
                    string[] path = uri.AbsolutePath.Split('/');

                    // "/42" splits into "" and "42", so the book id is path[1]. The book must
                    // exist in the local table for the current language.
                    if (path.Length < 2)
                    {
                        return null;
                    }
                    if (DatabaseTables.bookTable.GetById(path[1], TranslationManager.GetLang()) == null)
                    {
                        return null;
                    }
                    var queryParam = new QueryParamList();
                    queryParam.AddParam(BOOK_DETAILS_SCREEN_NAME, "bookId", path[1]);
                    return new DeepLinkScreen()
                    {
                        screen = BOOK_DETAILS_SCREEN_NAME,
                        query = queryParam
                    };
                // Only adults and teachers on iOS or Android get a target, which is tab 3 of the
                // dashboard; other users and platforms get null.
                case "subscription":
                    var user = DatabaseTables.userProvider.GetActiveUser();
                    if (user == null)
                    {
                        return null;
                    }
                    if (user is Adult || user is Teacher)
                    {
                        if (!Query.OnIosOrAndroid())
                        {
                            return null;
                        }
                        return new DeepLinkScreen()
                        {
                            screen = "Dashboard",
                            tab = 3
                        };
                    }
                    return null;
            }

            return null;
        }

        /// <summary>
        /// Collects every query pair in the link's path and query. A parameter name that appears
        /// twice makes Dictionary.Add throw.
        /// </summary>
        public static IReadOnlyDictionary<string, string> ParseQueryString(Uri uri)
        {
            var match = _regex.Match(uri.PathAndQuery);
            var paramaters = new Dictionary<string, string>();
            while (match.Success)
            {
                paramaters.Add(match.Groups[1].Value, match.Groups[2].Value);
                match = match.NextMatch();
            }
            return paramaters;
        }
    }

    
}

/*
 * Sends requests to the backend through UnityWebRequest and reports results through each request's
 * callbacks. When a handler component exists, SendApiCall queues requests in a SortedSet and
 * Update sends the lowest-ordered one per frame; without one, requests go out at once if the
 * device is online. SendRequest routes login and token refresh to OAuth calls, listed paths to
 * SendMockRequest, and everything else to the mobile API with a bearer token, retrying server
 * errors. Successful replies are unwrapped by GetResult or GetLoginResult, and failures go through
 * SendErrorFeadback, which maps HTTP status to ErrorCode. Connection state is polled, and
 * OnConnected fires on each offline-to-online change.
 */
using Calrorio.DataConnection.Model;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

namespace Calrorio.DataConnection.API
{
    public class APIRequestHandler : MonoBehaviour
    {
        /// <summary>
        /// Starts true, so a first poll that finds the device online raises no OnConnected.
        /// </summary>
        static bool connection = true;
        public delegate void APIStateChanged();
        public static event APIStateChanged OnConnected;

        /// <summary>
        /// Setting Offline forces CurrentConnection to false even when the device has network.
        /// </summary>
        public static bool Offline { get; set; } = false;
        private static bool CurrentConnection => !Offline && NetworkReachability.NotReachable != Application.internetReachability;

        /// <summary>
        /// Without a handler instance nothing polls in Update, so reading IsOnline also refreshes
        /// the stored state and can fire OnConnected.
        /// </summary>
        public static bool IsOnline
        {
            get
            {
                bool currentConnectio = CurrentConnection;
                if (Instance == null) SetConnection(currentConnectio);
                return currentConnectio;
            }
        }
        /// <summary>
        /// Fires OnConnected only on a false-to-true change; staying online or going offline just
        /// stores the new value.
        /// </summary>
        private static void SetConnection(bool currentConnection)
        {
            bool wasConnected = connection;
            connection = currentConnection;
            if (currentConnection && !wasConnected)
            {
                OnConnected?.Invoke();
                return;
            }
        }
        /// <summary>
        /// Queued requests skip the online check and are sent on a later frame; without an
        /// instance, an offline device gets an immediate notfound error instead.
        /// </summary>
        static internal void SendApiCall(APIRequest request)
        {
            if (Instance != null) Instance.sortedrequests.Add(request);
            else if (IsOnline) SendRequest(request);
            else request.errorCallback("NO INTERNET", ErrorCode.notfound);
        }

        /// <summary>
        /// Ordered through APIRequest's IComparable, so Min is the lowest priority; a request
        /// comparing equal to one already queued is not added.
        /// </summary>
        readonly SortedSet<APIRequest> sortedrequests = new SortedSet<APIRequest>();
        static APIRequestHandler Instance;

        /// <summary>
        /// Target for SendMockRequest's form posts; an environment variable overrides the built-in
        /// default.
        /// </summary>
        internal static string APIBASE => Environment.GetEnvironmentVariable("CALRORIO_MOCK_API_BASE") ?? "https://requestbin.example";
        internal static readonly string MOBILE = "mobile/";
        static readonly string OAUTH = "oauth/";
        static readonly string MOBILECLIENTSECRET = "YOUR_CLIENT_SECRET";
        static readonly List<string> mockPaths = new List<string>();
        static readonly List<string> wordpressPaths = new List<string>();
        static readonly List<string> wordpressPaths2 = new List<string>();

        /// <summary>
        /// Keeps the first instance as Instance and destroys the GameObject of any later one, then
        /// records the current connection.
        /// </summary>
        void Awake()
        {
            if (Instance == null || Instance == this) Instance = this;
            else Destroy(gameObject);
            SetConnection(CurrentConnection);
        }

        /// <summary>
        /// Sends at most one queued request per frame, lowest first, then polls connectivity so
        /// OnConnected can fire.
        /// </summary>
        void Update()
        {
            if (sortedrequests.Count > 0)
            {
                APIRequest request = sortedrequests.Min;
                SendRequest(request);
                sortedrequests.Remove(request);
            }
            SetConnection(CurrentConnection);
        }

        /// <summary>
        /// Exchanges the stored refresh token for new tokens at the OAuth token route; on 200 or
        /// 201 both tokens are replaced and the user JSON goes to apiCallback.
        /// </summary>
        static void TokenRefresh(APIRequest apiRequest)
        {
            string body = "{ \"client_id\" : \"" + "2" + "\",\"client_secret\" : \"" + MOBILECLIENTSECRET + "\", \"refresh_token\": \"" + AccountHandler.RefreshToken + "\" }";
            string path = REALAPIBASE + OAUTH + "token";
            UnityWebRequest webReq = UnityWebRequest.Put(path, body);
            byte[] bodyRaw = Encoding.UTF8.GetBytes(body);
            // The upload handler is swapped for raw UTF-8 bytes so the JSON body is sent unchanged
            // with JSON headers.
            webReq.uploadHandler = new UploadHandlerRaw(bodyRaw);
            webReq.SetRequestHeader("Content-Type", "application/json");
            webReq.SetRequestHeader("Accept", "application/json");
            webReq.timeout = TIMEOUT;
            webReq.SendWebRequest().completed += (response) =>
            {
                // Only 200 and 201 count as success; a parse failure in GetLoginResult becomes a
                // wrongdatatype error.
                if (webReq.responseCode == 200L || webReq.responseCode == 201L)
                {
                    try
                    {
                        (string access_token, string refresh_token, string userInfo) = GetLoginResult(webReq.downloadHandler);
                        AccountHandler.AccessToken = access_token;
                        AccountHandler.RefreshToken = refresh_token;
                        apiRequest.apiCallback(userInfo);
                    }
                    catch (Exception e)
                    {
                        apiRequest.errorCallback(e.Message, ErrorCode.wrongdatatype);
                    }
                }
                else
                {
                    SendErrorFeadback(apiRequest, webReq);
                }
            };
        }

        /// <summary>
        /// Sends apiRequest.path under the OAuth base and stores the returned tokens the same way
        /// TokenRefresh does.
        /// </summary>
        static void Login(APIRequest apiRequest)
        {
            string path = REALAPIBASE + OAUTH + apiRequest.path;
            // Renames the userName key and inserts the client fields after every opening brace,
            // e.g. {"userName":"a"} becomes { "client_id" : "2", "client_secret" : "…",
            // "username":"a"}.
            string body = apiRequest.body.Replace("userName", "username").Replace("{", "{ \"client_id\" : \"" + "2" + "\", \"client_secret\" : \"" + MOBILECLIENTSECRET + "\", ");
            UnityWebRequest webReq = UnityWebRequest.Post(path, body);
            byte[] bodyRaw = Encoding.UTF8.GetBytes(body);
            webReq.uploadHandler = new UploadHandlerRaw(bodyRaw);
            webReq.SetRequestHeader("Content-Type", "application/json");
            webReq.SetRequestHeader("Accept", "application/json");
            webReq.timeout = TIMEOUT;
            webReq.SendWebRequest().completed += (response) =>
            {
                if (webReq.responseCode == 200L || webReq.responseCode == 201L)
                {
                    try
                    {
                        (string access_token, string refresh_token, string userInfo) = GetLoginResult(webReq.downloadHandler);
                        AccountHandler.AccessToken = access_token;
                        AccountHandler.RefreshToken = refresh_token;
                        apiRequest.apiCallback(userInfo);
                    }
                    catch (Exception e)
                    {
                        apiRequest.errorCallback(e.Message, ErrorCode.wrongdatatype);
                    }
                }
                else
                {
                    SendErrorFeadback(apiRequest, webReq);
                }
            };
        }

        /// <summary>
        /// JToken.Parse throws on text that is not JSON, which the callers catch; missing keys give
        /// null, so a reply without access_token clears AccessToken.
        /// </summary>
        private static (string access_token, string refresh_token, string userInfo) GetLoginResult(DownloadHandler downloadHandler)
        {
            JToken responseObject = JToken.Parse(downloadHandler.text);
            string access_token = responseObject["access_token"]?.ToString();
            string refresh_token = responseObject["refresh_token"]?.ToString();
            string userInfo = responseObject["user"]?.ToString();
            return (access_token, refresh_token, userInfo);
        }
        internal static string REALAPIBASE => Environment.GetEnvironmentVariable("CALRORIO_API_BASE") ?? "https://api.example/api/";
        /// <summary>
        /// Routes by checking the LOGIN type first, then the path token, then mockPaths, and only
        /// then the mobile API under REALAPIBASE; time counts retries and starts at 0.
        /// </summary>
        static void SendRequest(APIRequest apiRequest, int time = 0)
        {
            if (apiRequest.type == RequestType.LOGIN)
            {
                Login(apiRequest);
                return;
            }

            if (apiRequest.path == "token")
            {
                TokenRefresh(apiRequest);
                return;
            }
            if (mockPaths.Contains(apiRequest.path))
            {
                SendMockRequest(apiRequest);
                return;
            }
            UnityWebRequest webReq = null;
            string path = REALAPIBASE + MOBILE + apiRequest.path;
            // Unknown types fall back to GET.
            switch (apiRequest.type)
            {
                case RequestType.GET:
                    webReq = UnityWebRequest.Get(path);
                    break;
                case RequestType.POST:
                    webReq = UnityWebRequest.Post(path, apiRequest.body);
                    break;
                case RequestType.PUT:
                    webReq = UnityWebRequest.Put(path, apiRequest.body);
                    break;
                case RequestType.DELETE:
                    webReq = UnityWebRequest.Delete(path);
                    break;
                default:
                    webReq = UnityWebRequest.Get(path);
                    break;
            }
            Debug.Log("API CALL: " + webReq.url);

            if (webReq != null)
            {
                // Only requests that are neither GET nor DELETE get a body, sent as raw UTF-8
                // JSON.
                if (apiRequest.type != RequestType.GET && apiRequest.type != RequestType.DELETE)
                {
                    byte[] bodyRaw = Encoding.UTF8.GetBytes(apiRequest.body);
                    webReq.uploadHandler = new UploadHandlerRaw(bodyRaw);
                    webReq.SetRequestHeader("Content-Type", "application/json");
                }
                webReq.SetRequestHeader("Accept", "application/json");
                webReq.timeout = TIMEOUT;
                // The bearer header is added only once an access token is stored.
                if (AccountHandler.AccessToken != null) webReq.SetRequestHeader("Authorization", "Bearer " + AccountHandler.AccessToken);
                webReq.SendWebRequest().completed += (response) =>
                {
                    if (webReq.responseCode == 200L || webReq.responseCode == 201L)
                    {
                        try
                        {
                            // apiCallback runs inside the try, so an exception from the caller's
                            // own parsing also arrives as a wrongdatatype error.
                            apiRequest.apiCallback(GetResult(webReq.downloadHandler));
                        }
                        catch (Exception e)
                        {
                            apiRequest.errorCallback(e.Message, ErrorCode.wrongdatatype);
                        }
                    }
                    else
                    {
                        // Any 5xx is resent at once with time+1 until time reaches 3: calls at 0,
                        // 1 and 2 retry, and the one at 3 reports the error, so there are at most
                        // four attempts.
                        if (webReq.responseCode >= 500 && time < 3)
                        {
                            SendRequest(apiRequest, time+1);
                        }
                        else
                        {
                            SendErrorFeadback(apiRequest, webReq);
                        }
                    }
                };
            }
            else
            {
                apiRequest.errorCallback("Wrong Type", ErrorCode.wrongdatatype);
            }
        }

        /// <summary>
        /// Returns the JSON of the top-level result field, or of result.list when result is an
        /// object that has one, e.g. {"result":{"list":[1]}} yields the list's text. An empty or
        /// absent body gives an empty string, and a reply without result gives null.
        /// </summary>
        private static string GetResult(DownloadHandler downloadHandler)
        {
            string jsonText = downloadHandler?.text;
            if (jsonText != null && jsonText != "")
            {
                JToken responseObject = JToken.Parse(jsonText);
                var token = responseObject["result"];
                if (token is JObject jsonFormated)
                {
                    if (jsonFormated.ContainsKey("list"))
                    {
                        return responseObject["result"]["list"]?.ToString();
                    }
                }
                return token?.ToString();
            }
            return "";
        }
        /// <summary>
        /// Seconds, as UnityWebRequest.timeout expects.
        /// </summary>
        public static readonly int TIMEOUT = 30;

        /// <summary>
        /// Paths listed in mockPaths go here instead of the real service, split among the two
        /// WordPressApi senders and a form post to APIBASE.
        /// </summary>
        private static void SendMockRequest(APIRequest apiRequest)
        {
            // Matching for the second sender ignores case and also catches paths containing
            // notifications or bookuserdata or starting with child/.
            if (wordpressPaths.Contains(apiRequest.path))
            {
                WordPressApi.SendRequest(apiRequest);
            }
            else if (wordpressPaths2.Contains(apiRequest.path) ||
                apiRequest.path.ToLower().Contains("notifications") ||
                apiRequest.path.ToLower().Contains("bookuserdata") ||
                apiRequest.path.ToLower().StartsWith("child/"))
            {
                WordPressApi.SendRequestUniq(apiRequest);
            }
            else
            {

                // Other mock paths post the verb, body and slash-prefixed path as form fields to
                // APIBASE.
                WWWForm form = new WWWForm();
                form.AddField("body", apiRequest.body);
                form.AddField("type", apiRequest.type.ToString());
                form.AddField("path", "/" + apiRequest.path);
                UnityWebRequest webReq = UnityWebRequest.Post(APIBASE, form);

                // Here the token goes under the Basic scheme, not Bearer.
                if (AccountHandler.AccessToken != null) webReq.SetRequestHeader("Authorization", "Basic " + AccountHandler.AccessToken);

                webReq.SendWebRequest().completed += (response) =>
                {
                    if (webReq.responseCode == 200L || webReq.responseCode == 201L)
                    {
                        // The raw reply is passed on without GetResult's result unwrapping.
                        apiRequest.apiCallback(Encoding.Default.GetString(webReq.downloadHandler.data));
                    }
                    else
                    {
                        SendErrorFeadback(apiRequest, webReq);
                    }
                };
            }
        }

        /// <summary>
        /// Logs the path, status and reply text, plus the request body except for LOGIN, and hands
        /// the same text to errorCallback.
        /// </summary>
        internal static void SendErrorFeadback(APIRequest apiRequest, UnityWebRequest webReq)
        {
            string error = "downloadHandler is null";
            if (webReq.downloadHandler != null)
            {
                error = webReq.responseCode + " : " + Encoding.Default.GetString(webReq.downloadHandler.data ?? Array.Empty<byte>());
            }
            string loggedBody = apiRequest.type == RequestType.LOGIN ? "" : apiRequest.body;
            error = apiRequest.path + " : \n" + error + "\n" + loggedBody;
            Debug.LogWarning(error);
            // A connection error with status 0 is reported as 404 so it maps to notfound.
            long errorCode = webReq.result == UnityWebRequest.Result.ConnectionError && webReq.responseCode == 0 ? (long)HttpStatusCode.NotFound : webReq.responseCode;
            apiRequest.errorCallback(error, ConvertToErrorCode(errorCode));
        }

        /// <summary>
        /// Maps the listed statuses to ErrorCode; anything else, such as 403 or 503, becomes
        /// wrongdatatype.
        /// </summary>
        public static ErrorCode ConvertToErrorCode(long errorCode)
        {
            switch (errorCode)
            {
                case (long)HttpStatusCode.BadRequest:
                    return ErrorCode.incomplete;
                case (long)HttpStatusCode.Unauthorized:
                    return ErrorCode.noaccess;
                case (long)HttpStatusCode.Conflict:
                    return ErrorCode.alreadyFound;
                case (long)HttpStatusCode.NotFound:
                    return ErrorCode.notfound;
                case (long)HttpStatusCode.UnprocessableEntity:
                    return ErrorCode.unprocessable;
                case (long)HttpStatusCode.TooManyRequests:
                    return ErrorCode.toomanyrequests;
                case (long)HttpStatusCode.InternalServerError:
                    return ErrorCode.internalError;
                default:
                    return ErrorCode.wrongdatatype;
            }
        }
    }
}

/*
 * Sends requests to two content API bases with UnityWebRequest and reshapes the JSON replies into
 * forms the models can deserialize. SendRequest handles GET only, against the first base.
 * SendRequestUniq handles GET, POST and PUT against the second base. Both retry responses of 500
 * or above. On 200 or 201 they run the body first through ConvertData2, which does raw text
 * replacements, then through ConvertData, which walks every object and rewrites known fields.
 * Other outcomes go to APIRequestHandler.SendErrorFeadback.
 */
using Calrorio.DataConnection.Model;
using Newtonsoft.Json.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

namespace Calrorio.DataConnection.API
{
    delegate void ApiCallback(string responseBody);
    class WordPressApi
    {
        /// <summary>
        /// Prefix put before the path in SendRequest.
        /// </summary>
        private static readonly string APIBASE = "https://content.example/wp-json/wp/v2/";
        /// <summary>
        /// Prefix put before the path in SendRequestUniq.
        /// </summary>
        private static readonly string APIBASE2 = "https://content.example/wp-json/aw_app/v1/";
        /// <summary>
        /// Added to every GET. It asks for the first page of up to 100 items in ascending id order;
        /// later pages are never requested.
        /// </summary>
        private static readonly string APIAll = "?order=asc&order_by=id&per_page=100";
        /// <summary>
        /// time is the number of retries already made; outside callers leave it at 0.
        /// </summary>
        public static void SendRequest(APIRequest apiRequest, int time = 0)
        {
            UnityWebRequest webReq = null;

            switch (apiRequest.type)
            {
                case RequestType.GET:
                    webReq = UnityWebRequest.Get($"{APIBASE}{apiRequest.path}{APIAll}");
                    // A Basic Authorization header is added only when a token is set; otherwise
                    // the GET goes out without one.
                    if (AccountHandler.AccessToken != null)
                    {
                        webReq.SetRequestHeader("Authorization", $"Basic {AccountHandler.AccessToken}");
                    }
                    break;
                // Any other type leaves webReq null, so nothing is sent and neither callback ever
                // runs.
                default:
                    break;
            }

            Debug.Log("APICALL " + webReq?.uri);
            if (webReq != null)
            {
                webReq.SendWebRequest().completed += (response) =>
                {
                    // Raw bodies for paths starting with "notifications" are logged before any
                    // conversion.
                    if (apiRequest.path.StartsWith("notifications"))
                    {
                        Debug.Log(webReq.downloadHandler.text);
                    }
                    // 201 is treated the same as 200, so both pass converted data to apiCallback.
                    if (webReq.responseCode == 200 || webReq.responseCode == 201)
                    {
                        var data = ConvertData2(webReq.downloadHandler);
                        data = ConvertData(data);
                        apiRequest.apiCallback(data);
                    }
                    else if (webReq.responseCode >= 500 && time < 3) // Max try 3
                    {
                        SendRequest(apiRequest, time + 1);
                    }
                    else
                    {
                        APIRequestHandler.SendErrorFeadback(apiRequest, webReq);
                    }
                };
            }
        }
        public static void SendRequestUniq(APIRequest apiRequest, int time = 0)
        {
            var formData = new WWWForm();
            UnityWebRequest webReq = null;
            switch (apiRequest.type)
            {
                case RequestType.GET:
                    webReq = UnityWebRequest.Get($"{APIBASE2}{apiRequest.path}{APIAll}");
                    break;
                case RequestType.POST:
                    // The body is also given to the Post and Put factories, but their upload
                    // handler is replaced further down.
                    webReq = UnityWebRequest.Post($"{APIBASE2}{apiRequest.path}", apiRequest.body);
                    break;
                case RequestType.PUT:
                    webReq = UnityWebRequest.Put($"{APIBASE2}{apiRequest.path}", apiRequest.body);
                    break;
                default:
                    break;
            }

            Debug.Log("APICALL " + webReq?.uri);



            if (webReq != null)
            {
                // POST and PUT send the body as raw UTF-8 with a JSON content type. A null body
                // makes Encoding.GetBytes throw before anything is sent.
                if (apiRequest.type != RequestType.GET)
                {
                    byte[] bodyraw = Encoding.UTF8.GetBytes(apiRequest.body);
                    webReq.uploadHandler = new UploadHandlerRaw(bodyraw);
                    webReq.SetRequestHeader("Content-Type", "application/json");
                }
                // Unlike SendRequest, the token is attached here for every request type.
                if (AccountHandler.AccessToken != null)
                {
                    webReq.SetRequestHeader("Authorization", $"Basic {AccountHandler.AccessToken}");
                }
                webReq.SendWebRequest().completed += (response) =>
                {
                    if (apiRequest.path.StartsWith("notifications"))
                    {
                        Debug.Log(webReq.downloadHandler.text);
                    }
                    if (webReq.responseCode == 200 || webReq.responseCode == 201)
                    {
                        var data = ConvertData2(webReq.downloadHandler);
                        data = ConvertData(data);
                        apiRequest.apiCallback(data);
                    }
                    else if (webReq.responseCode >= 500 && time < 3) // Max try 3
                    {
                        SendRequestUniq(apiRequest, time + 1);
                    }
                    else
                    {
                        APIRequestHandler.SendErrorFeadback(apiRequest, webReq);
                    }
                };
            }
        }

        /// <summary>
        /// Works on the raw text before parsing. The HTML entity becomes an apostrophe, false
        /// avatarUrls becomes null, and false terms becomes an empty array. Only matches followed
        /// by a comma are changed, so a key that ends its object is left as is.
        /// </summary>
        static string ConvertData2(DownloadHandler data) => data.text.Replace("&#8217;", "\'")
            .Replace("\"avatarUrls\":false,", "\"avatarUrls\":null,")
            .Replace("\"terms\":false,", "\"terms\":[],");

        /// <summary>
        /// Only object elements are converted; arrays and plain values nested directly in the array
        /// are not entered.
        /// </summary>
        static void ConvertArray(JArray array)
        {
            foreach (var item in array)
            {
                if (item is JObject child)
                {
                    ConvertObject(child);
                }
            }
        }

        static void ConvertObject(JObject obj)
        {
            // Example: {"title":{"rendered":"Hi"}} becomes {"title":"Hi"}. A title that is already
            // a string is left alone.
            if (obj.ContainsKey("title"))
            {
                if (obj["title"] is JObject title)
                {
                    obj["title"] = title["rendered"];
                }
            }

            // Keys are matched case-sensitively, which is why several keys appear in two
            // spellings.
            ReplaceArrayToObj(obj, "imagelink");
            ReplaceArrayToObj(obj, "iconurls");
            ReplaceArrayToObj(obj, "imageurls");
            ReplaceArrayToObj(obj, "imageUrls");
            ReplaceArrayToObj(obj, "coverurls");
            ReplaceArrayToObj(obj, "featuredimageurls");
            ReplaceArrayToObj(obj, "badge");
            ReplaceBool(obj, "isfree");
            ReplaceBool(obj, "isfeatured");
            ReplaceBool(obj, "isFirstLogin");
            ReplaceBool(obj, "IsSchoolTrial");
            ReplaceBool(obj, "weeklyReport");
            ReplaceBool(obj, "privacyPolicyAccepted");
            ReplaceBool(obj, "newsLetter");
            ReplaceBool(obj, "readLater");
            ReplaceBool(obj, "readlater");
            ReplaceIntArray(obj, "pagesVisited");
            ReplaceIntArray(obj, "pagesvisited");

            // Recursion runs after the replacements, so an object promoted from the first element
            // of an array is converted as well.
            foreach (var item in obj)
            {
                if (item.Value is JArray array)
                {
                    ConvertArray(array);
                }
                if (item.Value is JObject child)
                {
                    ConvertObject(child);
                }
            }
        }

        /// <summary>
        /// Example: "pagesVisited":"[1,2]" becomes the array [1,2], and an existing array is
        /// re-parsed unchanged. The value must be array text, or JArray.Parse throws.
        /// </summary>
        static void ReplaceIntArray(JObject obj, string key)
        {
            if (obj.ContainsKey(key))
            {
                var token = obj[key];
                if (token != null)
                {
                    var tokenString = token.ToString();
                    obj[key] = JArray.Parse(tokenString);
                }
            }
        }

        /// <summary>
        /// Both the string "0" and the number 0 turn into "0" and become false, and likewise for 1
        /// and true. A real JSON true or false turns into "True" or "False" and is kept, as is any
        /// other value.
        /// </summary>
        static void ReplaceBool(JObject obj, string key)
        {
            if (obj.ContainsKey(key))
            {
                var token = obj[key];
                if (token.ToString() == "0")
                {
                    obj[key] = false;
                }

                if (token.ToString() == "1")
                {
                    obj[key] = true;
                }
            }
        }

        /// <summary>
        /// An array becomes its first element, or null if it is empty. An object is kept, for
        /// ConvertObject converts it with the other children, and any other value, such as false
        /// or a string, becomes null.
        /// </summary>
        static void ReplaceArrayToObj(JObject obj, string key)
        {
            if (obj.ContainsKey(key))
            {
                var value = obj[key];
                if (value is JArray array)
                {
                    obj[key] = array.First;
                }
                else if (value is JObject objValue)
                {
                    obj[key] = objValue;
                }
                else
                {
                    obj[key] = null;
                }
            }
        }



        static string ConvertData(string json)
        {
            // The body must be valid JSON; a scalar top-level value passes through without
            // conversion.
            var jObj = JToken.Parse(json);
            if (jObj is JArray array)
            {
                ConvertArray(array);
            }

            if (jObj is JObject obj)
            {
                ConvertObject(obj);
            }

            // The converted tree is re-serialized to text, which is what apiCallback receives.
            return jObj.ToString();
        }
    }

}

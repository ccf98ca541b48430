using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using Newtonsoft.Json;
using System.Text;
using System;
using NaughtyAttributes;
using Newtonsoft.Json.Linq;

public class CustomAPI
{
    static string ClassApi => Environment.GetEnvironmentVariable("CALRORIO_CLASSAPI_BASE") ?? "https://api.example/classapi/";
    /// <summary>
    /// All three endpoints take a JSON body built from the matching log class.
    /// </summary>
    public static string PurchaseLogUri => ClassApi + "PurchaseLog/";
    public static string LexileLogUri => ClassApi + "LexileLog/";
    public static string TeacherTrialLogUri => ClassApi + "TeacherTrialLog/";

    /// <summary>
    /// Copied into each log's client_secret before sending.
    /// </summary>
    public static string ClientSecret = "YOUR_CLIENT_SECRET";

    [Serializable]
    public class PurchaseLog
    {
        public string client_secret;
        public string status;
        public string userid;
        public string receipt;
    }

    [Serializable]
    public class LexileLog
    {
        public string client_secret;
        public string username;
        public string retest;
    }

    [Serializable]
    public class TeacherTrialLog
    {
        public string client_secret;
        public string name;
        public string email;
        public string school;
    }

    public string APIUri = "";
    public string body = "";

    /// <summary>
    /// Posts body as UTF-8 JSON to APIUri and does not wait; an empty URI or body sends nothing.
    /// </summary>
    public void Send()
    {
        if (string.IsNullOrEmpty(APIUri) || string.IsNullOrEmpty(body))
        {
            return;
        }

        var webReq = UnityWebRequest.Post(APIUri, body);
        byte[] bodyRaw = Encoding.UTF8.GetBytes(body);
        // Replaces the form-encoded upload that Post creates, so the exact JSON bytes are sent.
        webReq.uploadHandler = new UploadHandlerRaw(bodyRaw);
        webReq.SetRequestHeader("Content-Type", "application/json");
        webReq.SetRequestHeader("Accept", "application/json");
        // The completion handler is empty, so failed requests go unnoticed.
        webReq.SendWebRequest().completed += (response) =>
        {
        };

    }
}

/*
 * Talks to a remote reading-score service through Unity coroutines and keeps the outcomes in
 * shared static fields. POSTAuthToken must finish first, because both scoring calls read
 * authToken.accessToken for their bearer header and would throw on a null token. Each call then
 * raises an event, authenticated or scored, whether the request worked or not, so listeners must
 * check the fields themselves. The standard call scores a form from its count of correct answers,
 * and the Bayesian call also sends a prior ability, a prior uncertainty and the days elapsed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

namespace Calrorio.Lexile
{
    public static class WebProvider
    {
        private static readonly string clientID = "YOUR_LEXILE_CLIENT_ID";
        private static readonly string clientSecret = "YOUR_LEXILE_CLIENT_SECRET";
        /// <summary>
        /// The base address is read again on every access. The CALRORIO_SCORING_BASE environment
        /// variable overrides the built-in default, and endpoint paths are appended to it directly,
        /// so it must end with "/".
        /// </summary>
        private static string baseURL => System.Environment.GetEnvironmentVariable("CALRORIO_SCORING_BASE") ?? "https://scoring.lexile.com/";

        public static AuthToken authToken;
        public static AuthTokenError authTokenError;
        public static StandardScore standardScore;

        public static UnityEvent authenticated = new UnityEvent();
        public static UnityEvent scored = new UnityEvent();

        public static IEnumerator POSTAuthToken()
        {
            string id = clientID;
            string secret = clientSecret;
            string endpoint = "authToken";

            // Credentials are sent as form fields, not as JSON.
            WWWForm form = new WWWForm();
            form.AddField("clientID", id);
            form.AddField("clientSecret", secret);

            using (UnityWebRequest www = UnityWebRequest.Post(baseURL + endpoint, form))
            {
                yield return www.SendWebRequest();

                Debug.Log(www.responseCode);
                // A 401 or 403 response body is parsed as an error object. Other failures are only
                // logged, and authToken keeps whatever value it had before.
                if (www.responseCode == 401 || www.responseCode == 403)
                {
                    authTokenError = JsonUtility.FromJson<AuthTokenError>(www.downloadHandler.text);
                }
                else if (www.isNetworkError || www.isHttpError)
                {
                    Debug.Log(www.error);
                }
                else
                {
                    Debug.Log("POST successful!");
                    authToken = JsonUtility.FromJson<AuthToken>(www.downloadHandler.text);
                }

                // This fires on success and on failure alike.
                authenticated.Invoke();
                // The token response body is left out of the log. Only the status code and headers
                // are logged.
                DebugLogResponse(www, false);
            }
        }

        public static IEnumerator StandardScore(string formId, int numberCorrect)
        {
            var validFormPrefixes = new List<char> { 'Q', 'L', 'S' };
            // The first character of formId is checked against Q, L and S. A null id maps to a
            // space so that it matches none of them.
            if (!validFormPrefixes.Contains(formId == null ? ' ' : formId[0]))
            {
                yield return null;
            }

            string endpoint = "api/score/form/id/standard";

            var postData = new StandardPostData();
            postData.formId = formId;
            postData.framework = "lexile";
            postData.numberCorrect = numberCorrect;
            Debug.Log(string.Format("formId: {0}, numberCorrect: {1}", postData.formId, postData.numberCorrect));

            using (var www = new UnityWebRequest(baseURL + endpoint, "POST"))
            {
                www.SetRequestHeader("Authorization", "Bearer " + authToken.accessToken);
                www.SetRequestHeader("Content-Type", "application/json");
                // The request body is JSON built by JsonUtility, so only the serializable fields
                // of the post data are sent.
                byte[] body = Encoding.UTF8.GetBytes(JsonUtility.ToJson(postData));
                www.uploadHandler = new UploadHandlerRaw(body);
                www.downloadHandler = new DownloadHandlerBuffer();

                yield return www.SendWebRequest();

                Debug.Log(www.responseCode);
                if (www.isNetworkError || www.isHttpError)
                {
                    Debug.Log(www.error);
                }
                else
                {
                    // On failure, standardScore keeps its previous value. Listeners of scored
                    // cannot tell a stale score from a fresh one.
                    standardScore = JsonUtility.FromJson<StandardScore>(www.downloadHandler.text);
                    Debug.Log("[Lexile Standard]\nNumber correct: " + postData.numberCorrect
                        + "\nAbility: " + standardScore.ability
                        + "\nUncertainty: " + standardScore.uncertainty);
                }

                scored.Invoke();
                DebugLogResponse(www);
            }
        }

        public static IEnumerator BayesianScore(string formId, int numberCorrect, int previousAbility, int previousUncetainty, int elapsedDay)
        {
            var validFormPrefixes = new List<char> { 'Q', 'L', 'S' };
            if (!validFormPrefixes.Contains(formId == null ? ' ' : formId[0]))
            {
                yield return null;
            }

            string endpoint = "api/score/form/id/bayes";

            var postData = new BayesianPostData();
            postData.formId = formId;
            postData.framework = "lexile";
            postData.numberCorrect = numberCorrect;
            postData.elapsedDays = elapsedDay;
            Debug.Log(string.Format("formId: {0}, numberCorrect: {1}, elapsedDay: {2}", postData.formId, postData.numberCorrect, postData.elapsedDays));
            // The prior values and the elapsed days come from the caller, typically from an
            // earlier score, and are sent alongside the new count of correct answers.
            postData.priorAbility = previousAbility;
            postData.priorUncertainty = previousUncetainty;

            using (var www = new UnityWebRequest(baseURL + endpoint, "POST"))
            {
                www.SetRequestHeader("Authorization", "Bearer " + authToken.accessToken);
                www.SetRequestHeader("Content-Type", "application/json");
                byte[] body = Encoding.UTF8.GetBytes(JsonUtility.ToJson(postData));
                www.uploadHandler = new UploadHandlerRaw(body);
                www.downloadHandler = new DownloadHandlerBuffer();

                yield return www.SendWebRequest();

                Debug.Log(www.responseCode);
                if (www.isNetworkError || www.isHttpError)
                {
                    Debug.Log(www.error);
                    // Unlike the standard call, a failure here clears the score, so scored
                    // listeners see null.
                    standardScore = null;
                }
                else
                {
                    standardScore = JsonUtility.FromJson<StandardScore>(www.downloadHandler.text);
                    Debug.Log("[Lexile Bayesian]\nNumber correct: " + postData.numberCorrect
                        + "\nSent prior data: " + postData.priorAbility + ", " + postData.priorUncertainty
                        + "\nAbility: " + standardScore.ability
                        + "\nUncertainty: " + standardScore.uncertainty);
                }

                scored.Invoke();
                DebugLogResponse(www);
            }
        }

        private static void DebugLogResponse(UnityWebRequest www, bool logBody = true)
        {
            var builder = new StringBuilder();
            // When no response headers exist, nothing is logged, not even the body.
            if (www.GetResponseHeaders() == null)
            {
                return;
            }
            foreach (var header in www.GetResponseHeaders())
            {
                builder.Append(header.Key).Append(": \t[").Append(header.Value).Append("]\n");
            }
            Debug.Log(builder.ToString());
            if (logBody)
            {
                Debug.Log(www.downloadHandler.text);
            }
        }
    }
}

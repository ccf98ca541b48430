/*
 * Wraps each account operation in an APIRequest with its path, verb and JSON body, and hands it to
 * APIRequestHandler.SendApiCall; the answer arrives later in apiCallback, and failures go straight
 * to the caller's errorCallback. Login, access-code login, GetMe and RegisterAdult pass the raw
 * response to AccountHandler.SetApiAccount together with the caller's callbacks, so AccountHandler
 * finishes those calls. The child calls deserialize Child here instead. SetTokens, GetToken and
 * GetRefreshToken all read and write AccountHandler's static token properties, so those values are
 * shared with every other user of AccountHandler.
 */
using Calrorio.DataConnection.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace Calrorio.DataConnection.API
{
    /// <summary>
    /// Builds the account requests; AccountHandler keeps the tokens and the account and parses
    /// the answers.
    /// </summary>
    class AccountEndpoint : IAccountEndpoint
    {
        /// <summary>
        /// A single shared instance used by Body for every request. Its one setting is what keeps
        /// null members out of the JObject.
        /// </summary>
        static readonly JsonSerializer serializer = new JsonSerializer { NullValueHandling = NullValueHandling.Ignore };

        /// <summary>
        /// The user's fields with the password fields added; null ones are left out.
        /// </summary>
        static string Body(User user, string password, string oldPassword = null)
        {
            // A null user yields an empty object, so the body holds only the password fields, for
            // example {"password":"x"}.
            var body = user == null ? new JObject() : JObject.FromObject(user, serializer);
            // Assigning through the indexer replaces any member the user already serialized under
            // the same name.
            if (password != null) body["password"] = password;
            if (oldPassword != null) body["oldPassword"] = oldPassword;
            // Formatting.None gives compact one-line JSON.
            return body.ToString(Formatting.None);
        }

        /// <summary>
        /// The body is built from an anonymous type, so its keys are the variable names:
        /// {"userName":…,"password":…}.
        /// </summary>
        public void Login(Action<User, Child[]> callback, ErrorMessage errorCallback, string userName, string password)
        {
            APIRequestHandler.SendApiCall(new APIRequest()
            {
                type = RequestType.LOGIN,
                path = "token",
                body = JsonConvert.SerializeObject(new { userName, password }),
                apiCallback = (userInfo) => AccountHandler.SetApiAccount(callback, errorCallback, userInfo),
                errorCallback = errorCallback
            });
        }

        /// <summary>
        /// No type is set, so APIRequest's default request type applies.
        /// </summary>
        public void GetMe(Action<User, Child[]> callback, ErrorMessage errorCallback)
        {
            APIRequestHandler.SendApiCall(new APIRequest()
            {
                path = "me",
                apiCallback = (apiResponseBody) => AccountHandler.SetApiAccount(callback, errorCallback, apiResponseBody),
                errorCallback = errorCallback
            });
        }

        /// <summary>
        /// The children of the signed-in adult; AccountHandler keeps their ids.
        /// </summary>
        internal static void GetChildren(Action<User, Child[]> callback, ErrorMessage errorCallback)
        {
            // The caller's errorCallback covers only the request; SetChildren receives no error
            // callback.
            APIRequestHandler.SendApiCall(new APIRequest()
            {
                path = "children",
                apiCallback = (apiResponseBody) => AccountHandler.SetChildren(callback, JsonConvert.DeserializeObject<Child[]>(apiResponseBody)),
                errorCallback = errorCallback
            });
        }

        public void LoginWithAccessCode(Action<User, Child[]> callback, ErrorMessage errorCallback, string accessCode)
        {
            APIRequestHandler.SendApiCall(new APIRequest()
            {
                type = RequestType.POST,
                path = "accessCode",
                body = JsonConvert.SerializeObject(new { accessCode = accessCode }),
                apiCallback = (apiResponseBody) => AccountHandler.SetApiAccount(callback, errorCallback, apiResponseBody),
                errorCallback = errorCallback
            });
        }

        /// <summary>
        /// Body takes a User, but JObject.FromObject serializes the runtime type, so the Child's
        /// own fields are sent as well.
        /// </summary>
        public void ReigsterChild(Action<Child> callback, ErrorMessage errorCallback, Child child, string password)
        {
            APIRequestHandler.SendApiCall(new APIRequest()
            {
                type = RequestType.POST,
                path = "children",
                body = Body(child, password),
                apiCallback = (apiResponseBody) =>
                {
                    var registered = JsonConvert.DeserializeObject<Child>(apiResponseBody);
                    // The new child is added to AccountHandler before the caller's callback runs,
                    // so the account's record is updated by the time the caller reacts.
                    AccountHandler.AddChild(registered);
                    callback(registered);
                },
                errorCallback = errorCallback
            });
        }

        /// <summary>
        /// This is the only SetApiAccount call here that passes true as the fourth argument.
        /// </summary>
        public void RegisterAdult(Action<User, Child[]> callback, ErrorMessage errorCallback, User user, string password)
        {
            APIRequestHandler.SendApiCall(new APIRequest()
            {
                type = RequestType.POST,
                path = "register",
                body = Body(user, password),
                apiCallback = (apiResponseBody) => AccountHandler.SetApiAccount(callback, errorCallback, apiResponseBody, true),
                errorCallback = errorCallback
            });
        }

        public void SaveMyChild(Action<Child> callback, ErrorMessage errorCallback, Child child, string password, bool usernameChanged = false)
        {
            // Clean runs on the result of Copy rather than on the caller's child. The path still
            // uses child.id.
            var sent = (Child)child.Copy();
            sent.Clean(usernameChanged);
            APIRequestHandler.SendApiCall(new APIRequest()
            {
                type = RequestType.PUT,
                path = $"child/{child.id}",
                body = Body(sent, password),
                apiCallback = (apiResponseBody) => callback(JsonConvert.DeserializeObject<Child>(apiResponseBody)),
                errorCallback = errorCallback
            });
        }

        /// <summary>
        /// oldPassword enters the body only when it is non-null. The response goes to
        /// SetApiAccountAfterSave, which receives no error callback.
        /// </summary>
        public void SaveMe(Action<User> callback, ErrorMessage errorCallback, User user, string password, string oldPassword)
        {
            APIRequestHandler.SendApiCall(new APIRequest()
            {
                type = RequestType.PUT,
                path = "me",
                body = Body(user, password, oldPassword),
                apiCallback = (apiResponseBody) => AccountHandler.SetApiAccountAfterSave(callback, apiResponseBody),
                errorCallback = errorCallback
            });
        }

        /// <summary>
        /// A PUT on "token" with no body. The response body is ignored, and onTokenRecived gets no
        /// arguments.
        /// </summary>
        public void RefreshToken(Action onTokenRecived, ErrorMessage onErrorRecived)
        {
            APIRequestHandler.SendApiCall(new APIRequest()
            {
                type = RequestType.PUT,
                path = "token",
                apiCallback = (userInfo) => onTokenRecived(),
                errorCallback = onErrorRecived
            });
        }

        /// <summary>
        /// Both tokens are overwritten as given, with no null check.
        /// </summary>
        public void SetTokens(string token, string refreshToken)
        {
            AccountHandler.AccessToken = token;
            AccountHandler.RefreshToken = refreshToken;
        }

        /// <summary>
        /// The body is {"email":…}; the response body is ignored.
        /// </summary>
        public void PasswordRecovery(Action callback, ErrorMessage errorCallback, string email)
        {
            APIRequestHandler.SendApiCall(new APIRequest()
            {
                type = RequestType.POST,
                path = "passwordRecovery",
                body = JsonConvert.SerializeObject(new { email }),
                apiCallback = (apiResponseBody) => callback(),
                errorCallback = errorCallback
            });
        }

        public string GetToken() => AccountHandler.AccessToken;

        public string GetRefreshToken() => AccountHandler.RefreshToken;

        /// <summary>
        /// AccountHandler's children are not updated here, unlike the AddChild step in
        /// ReigsterChild.
        /// </summary>
        public void DeleteChild(Action callback, ErrorMessage errorCallback, string childId)
        {
            APIRequestHandler.SendApiCall(new APIRequest()
            {
                type = RequestType.DELETE,
                path = $"child/{childId}",
                apiCallback = (apiResponseBody) => callback(),
                errorCallback = errorCallback
            });
        }
    }
}

/*
 * Holds the signed-in account, its child ids and the OAuth tokens as static state shared by the
 * API layer. SetApiAccount builds the account from a login-style reply, picking Child, Adult or
 * Teacher by the type field, and for non-child accounts outside registration asks AccountEndpoint
 * for the children. SetApiAccountAfterSave does the same typing after an account update without
 * touching tokens or children. APIRequestHandler reads AccessToken for headers and writes both
 * tokens after a login or refresh.
 */
using Calrorio.DataConnection.Model;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace Calrorio.DataConnection.API
{
    class AccountHandler
    {
        static User apiAccount = null;
        static string[] children = new string[0];
        internal static string apiAccountId => apiAccount?.id;
        internal static string AccessToken { get; set; }
        internal static string RefreshToken { get; set; }

        /// <summary>
        /// A child account sees only its own id; others get the stored list, which is empty until
        /// children are set or added.
        /// </summary>
        internal static string[] GetChildrenIds()
        {
            if (apiAccount is Child) return new string[] { apiAccount.id };
            return children;
        }

        internal static void SetChildren(Action<User, Child[]> callback, Child[] childs)
        {
            children = childs.Select((Child child) => child.id).ToArray();
            callback(apiAccount, childs);
        }

        /// <summary>
        /// Deserializes once as User to read the type, then again as the matching subclass;
        /// Teacher's nullable flags default to false, and unknown types keep the plain User.
        /// </summary>
        internal static void SetApiAccountAfterSave(Action<User> callback, string apiResponseBody)
        {
            User user = JsonConvert.DeserializeObject<User>(apiResponseBody);
            switch (user.type?.ToLower())
            {
                case "child":
                    apiAccount = JsonConvert.DeserializeObject<Child>(apiResponseBody);
                    break;
                case "adult":
                case "parent":
                    apiAccount = JsonConvert.DeserializeObject<Adult>(apiResponseBody);
                    break;
                case "teacher":
                    Teacher teacher = JsonConvert.DeserializeObject<Teacher>(apiResponseBody);
                    teacher.trialStarted = teacher.trialStarted ?? false;
                    teacher.hasSchoolSubscription = teacher.hasSchoolSubscription ?? false;
                    apiAccount = teacher;
                    break;
                default:
                    apiAccount = user;
                    break;
            }
            callback(apiAccount);
        }
        internal static void SetApiAccount(Action<User, Child[]> callback, ErrorMessage errorCallback, string apiResponseBody, bool registration = false)
        {
            var tokenUser = JsonConvert.DeserializeObject<AccessTokenUser>(apiResponseBody);

            //Every Account to the right child. But in future Child Endpoint will not Send a token. Better: Always send by Account Update.
            bool fetchChildren = !registration;

            // A reply without accessToken keeps the previous token.
            AccessToken = tokenUser.accessToken ?? AccessToken;
            // Children are cleared before the type check, so even the error branch leaves an empty
            // list.
            children = new string[0];
            switch (tokenUser.type?.ToLower())
            {
                case "child":
                    apiAccount = JsonConvert.DeserializeObject<Child>(apiResponseBody);
                    apiAccount.type = "Child";
                    fetchChildren = false;
                    break;
                case "adult":
                case "parent":
                    apiAccount = JsonConvert.DeserializeObject<Adult>(apiResponseBody);
                    // The stored type is normalized to a capitalized name, e.g. parent becomes
                    // Adult.
                    apiAccount.type = "Adult";
                    break;
                case "teacher":
                    Teacher teacher = JsonConvert.DeserializeObject<Teacher>(apiResponseBody);
                    teacher.trialStarted = teacher.trialStarted ?? false;
                    teacher.hasSchoolSubscription = teacher.hasSchoolSubscription ?? false;
                    apiAccount = teacher;
                    apiAccount.type = "Teacher";
                    break;
                default:
                    errorCallback("Wrong type or Type = null", ErrorCode.wrongdatatype);
                    return;
            }
            if (fetchChildren)
            {
                // On failure the account is still delivered, with no children.
                AccountEndpoint.GetChildren(callback, (message, error) =>
                {
                    children = new string[0];
                    callback(apiAccount, new Child[0]);
                });
            }
            else callback(apiAccount, new Child[0]);
        }

        internal static void AddChild(Child returnedChild)
        {
            // Appends without checking for an existing id.
            children = children.Append(returnedChild.id).ToArray();
        }

        /// <summary>
        /// Reads the token from the same JSON that carries the user fields.
        /// </summary>
        private class AccessTokenUser : User
        {
            public string accessToken;
        }
    }
}

/*
 * Callback-based account contract covering login by name and password or by access code, fetching
 * the current user, registering, saving and deleting adults and children, password recovery, and
 * token handling. Calls that load the account report the user together with a Child array.
 * GetToken and GetRefreshToken return their strings directly, SetTokens takes a pair, and
 * RefreshToken and PasswordRecovery report only success or an error.
 */
using Calrorio.DataConnection.Model;
using System;

namespace Calrorio.DataConnection.API
{
    public interface IAccountEndpoint
    {
        void Login(Action<User, Child[]> callback, ErrorMessage errorCallback, string userName, string password);
        void GetMe(Action<User, Child[]> callback, ErrorMessage errorCallback);
        void LoginWithAccessCode(Action<User, Child[]> callback, ErrorMessage errorCallback, string accessCode);
        void ReigsterChild(Action<Child> callback, ErrorMessage errorCallback, Child child, string password);
        void RegisterAdult(Action<User, Child[]> callback, ErrorMessage errorCallback, User user, string password);
        void SaveMyChild(Action<Child> callback, ErrorMessage errorCallback, Child child, string password, bool usernameChanged = false);
        void SaveMe(Action<User> callback, ErrorMessage errorCallback, User user, string password, string oldPassword);
        void RefreshToken(Action onTokenRecived, ErrorMessage onErrorRecived);
        void SetTokens(string token, string refreshToken);
        void PasswordRecovery(Action callback, ErrorMessage errorCallback, string email);
        string GetToken();
        string GetRefreshToken();
        void DeleteChild(Action callback, ErrorMessage errorCallback, string childId);
    }
}

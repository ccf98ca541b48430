/*
 * Declares the user account contract. It covers looking up the logged-in, active or other users
 * and children, switching users, and saving and registering adults and children. It also covers
 * logging in and out, recovering passwords, checking permissions and deleting children. Most of
 * these operations return nothing and instead report a result enum plus a nullable long through a
 * callback. The inner state is exposed as a property, with an event that carries the new value
 * when it changes.
 */
using Calrorio.DataConnection.Model;
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace Calrorio.DataConnection.LocalDb
{
    public enum LoginState
    {
        LoggedIn,
        Error,
        LoginNeeded
    }
    public enum RegisteredState
    {
        Registered,
        Error
    }
    public enum SavedState
    {
        Saved,
        Error
    }
    public enum UsertableInnerState
    {
        NoInformation,
        NotLoggedIn,
        LogintSent,
        TokenUpdateSent,
        TokenArrived,
        Local_LoggedIn,
        Online_LoggedIn
    }
    public enum RecoveryState
    {
        RecoverySent,
        Error
    }
    public interface IUserProvider : IDatabaseRemote
    {
        IEnumerable<Child> GetMyChildren();
        User GetMe();

        User GetLoggedInUser();
        User GetActiveUser();
        User GetUser(string id);
		
        void SwitchUser(string id);

		void SaveMe(User user, string password, string oldPassword, Action<SavedState, long?> callback);
        /// <summary>
        /// usernameChanged defaults to false, so callers must pass true explicitly when the child's
        /// username differs.
        /// </summary>
        void SaveChild(Child child, string password, Action<SavedState, long?> callback, bool usernameChanged = false);


        void Login(Action<LoginState, long?> callback, string userName, string password);
        void LoginWithAccessToken(Action<LoginState, long?> callback, string accessCode);
        void LogOut();
        void RegisterAdult(User user, string password, Action<RegisteredState, long?> callback);
        void RegisterChild(Child child, string password, Action<RegisteredState, long?> callback);

        DatabaseState GetState();
        LoginState GetLoginState();

        UsertableInnerState InnerState { get; }
        event Action<UsertableInnerState> InnerStateChanged;

        /// <summary>
        /// Unlike the synchronous GetLoginState, this reports through a callback that receives only
        /// a LoginState, with no long value.
        /// </summary>
        void IsLoggedIn(Action<LoginState> callback);
        void PasswordRecovery(Action<RecoveryState, long?> callback, string email);

        bool IsUserHavePermission(string userId);

        void DeleteChild(string childId, Action<DeleteState, long?> callback);
    }
}

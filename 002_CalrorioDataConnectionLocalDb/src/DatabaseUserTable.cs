/*
 * Keeps the signed-in user and their children, saving them with the access and refresh tokens
 * through the base table and talking to an account endpoint for login, registration, saves,
 * refreshes and token renewal. Each remote call records the time it was sent, and its answer is
 * applied only if activeUser accepts that time through IsDataValid. Progress moves through
 * InnerState, whose setter raises InnerStateChanged and answers a pending IsLoggedIn callback.
 * Table refresh callbacks are gathered in OnDataArrived and fired together by
 * SendOneTimeNotification. After user data arrives, the book user table and then the notification
 * table are refreshed in that order before the caller's done callback runs.
 */
using System;
using System.Collections.Generic;
using Calrorio.DataConnection.API;
using Calrorio.DataConnection.Model;
using Newtonsoft.Json;
using UnityEngine;

namespace Calrorio.DataConnection.LocalDb
{

    /// <summary>
    /// User table that also serves as the user provider; its persisted form is the nested
    /// SavableDatabase, reached by the base class through mDatabase.
    /// </summary>
    public class DatabaseUserTable : DatabaseTableBase<User>, IUserProvider, IDatabaseManagable
    {
        /// <summary>
        /// Raised on every assignment to InnerState, even when the new value equals the old one,
        /// because the setter does not compare.
        /// </summary>
        public event Action<UsertableInnerState> InnerStateChanged;

        /// <summary>
        /// Set once in the constructor; every remote call and both tokens go through it.
        /// </summary>
        IAccountEndpoint mEndpoint;

        /// <summary>
        /// Multicast callback that collects every waiting refresh caller; it is emptied after each
        /// notification.
        /// </summary>
        private Action<TableState> OnDataArrived;

        /// <summary>
        /// Both may be null; when set, they are force-refreshed in this order once user data has
        /// arrived.
        /// </summary>
        public IDataProvider<BookUserData> bookUserData;
        public IDatabaseRemote notificationData;

        /// <summary>
        /// Only one pending IsLoggedIn callback is kept; a later call replaces an earlier one that
        /// has not been answered.
        /// </summary>
        private Action<LoginState> loginCheck;

        UsertableInnerState innerState;

        public UsertableInnerState InnerState
        {
            get { return innerState;}
            // InnerStateChanged fires before the pending login check. Only NotLoggedIn
            // (LoginNeeded) and Online_LoggedIn (LoggedIn) answer that check; any other state,
            // such as TokenUpdateSent, leaves it waiting for a later change.
            private set { 
                innerState = value;
                if(InnerStateChanged != null)
                    this.InnerStateChanged(innerState);
                if(loginCheck != null) {
                    switch(innerState) {
                        case UsertableInnerState.NotLoggedIn : CallLoginCheck(LoginState.LoginNeeded); break;
                        case UsertableInnerState.Online_LoggedIn : CallLoginCheck(LoginState.LoggedIn); break;
                        default : break; // no login case
                    };
                }
            }
        }

        /// <summary>
        /// All user and child lookups go through activeUser, which also decides through IsDataValid
        /// whether an answer sent at a given time is still applied.
        /// </summary>
        ActiveUser activeUser = new ActiveUser();

        /// <summary>
        /// Tags each request so an error can be handled according to the kind of request that
        /// failed.
        /// </summary>
        private enum RequestType {Login, Save, Get, PasswordRecovery, Register, RefreshToken, ChildDelete}
        /// <summary>
        /// Decides which request are OK to send and which mean that the user instance is not valud and you need to log out
        /// </summary>
        /// <param name="requestType"></param>
        /// <returns></returns>
        private bool ShouldLogOut(RequestType requestType)
        {
            
            // A failed Login or RefreshToken means the stored user cannot be trusted, so
            // OnErrorRecived logs out. For example, a rejected refresh token leads to LogOut and
            // NotLoggedIn. Failed saves, gets, recoveries, registrations and child deletes keep
            // the user; any unlisted value also logs out.
            switch(requestType)
            {
                case RequestType.RefreshToken:
                case RequestType.Login: {return true;}

                case RequestType.Save:
                case RequestType.Get: 
                case RequestType.PasswordRecovery:
                case RequestType.Register:
                case RequestType.ChildDelete: {return false;}
                default: {return true;}

            };

        }

        #region Save&Load
        /// <summary>
        /// Typed as the derived class so this table can reach lastUserId, the tokens and the other
        /// fields, while the base class sees the same object as SavableDatabaseBase.
        /// </summary>
        DatabaseUserTable.SavableDatabase database = new DatabaseUserTable.SavableDatabase(); // hack to make base class available
        protected override DatabaseTableBase<User>.SavableDatabaseBase mDatabase { get {return database;}}

        [Serializable]
        public class SavableDatabase : DatabaseTableBase<User>.SavableDatabaseBase
        {
            /// <summary>
            /// TypeNameHandling.Auto writes a type name for any element whose runtime type is not
            /// User, so derived elements are restored as their own type.
            /// </summary>
            [JsonProperty(ItemTypeNameHandling=TypeNameHandling.Auto)]
            public List<User> mElements = new List<User>();

            // current user
            public string lastUserId;
            public List<string> lastChildrenIds;
            // a token (access token) is retrived when the user logs in. 
            // However, the web services assumes that the same device client uses this - so we can save it
            public string accessToken; 

            // same thing but used for refreshing tokens
            public string refreshToken; 

            // in case the user has switched profile
            public string lastActiveUserId;

            /// <summary>
            /// The base fields are copied first; then each field here is replaced only when the
            /// JSON gives a non-null value. For example, JSON without a refreshToken key leaves the
            /// current refreshToken as it was.
            /// </summary>
            public override void CopyData(string json)
            {
                base.CopyData(json);
                DatabaseUserTable.SavableDatabase loaded = JsonConvert.DeserializeObject<DatabaseUserTable.SavableDatabase>(json, settings);
                this.mElements = loaded.mElements != null ? loaded.mElements : this.mElements;  
                this.lastUserId = loaded.lastUserId != null ? loaded.lastUserId : this.lastUserId;
                this.lastChildrenIds = loaded.lastChildrenIds != null ? loaded.lastChildrenIds : this.lastChildrenIds;
                this.accessToken = loaded.accessToken != null ? loaded.accessToken : this.accessToken;
                this.refreshToken = loaded.refreshToken != null ? loaded.refreshToken : this.refreshToken;
                this.lastActiveUserId = loaded.lastActiveUserId != null ? loaded.lastActiveUserId : this.lastActiveUserId;
            }

            /// <summary>
            /// Copies from a live snapshot. Only mElements keeps its old value on null; the other
            /// copied fields take the source value even when it is null. refreshToken is not copied
            /// here, and DatabaseSaving sets it from the endpoint right after.
            /// </summary>
            public void CopyData(DatabaseUserTable.SavableDatabase source)
            {
                this.mElements = source.mElements != null ? source.mElements : this.mElements; 
                this.lastUserId = source.lastUserId;
                this.lastChildrenIds = source.lastChildrenIds;
                this.accessToken = source.accessToken;
                this.lastActiveUserId = source.lastActiveUserId;
            }
        }

        /// <summary>
        /// Runs in this order: the activeUser snapshot first, then the update time, then both
        /// tokens read from the endpoint. This means the saved tokens are the ones the endpoint
        /// holds, not the accessToken copied from the snapshot.
        /// </summary>
        protected override void DatabaseSaving()
        {
            base.DatabaseSaving();

            database.CopyData(activeUser.GetSavabaleDatabase());
            database.mUpdateTime = mState.LatestUpdate;
            database.accessToken = mEndpoint.GetToken();
            database.refreshToken = mEndpoint.GetRefreshToken();
        }

        /// <summary>
        /// The user has to be restored and the tokens handed to the endpoint before AutomaticLogin,
        /// because its RefreshToken request depends on the stored refresh token.
        /// </summary>
        protected override void DatabaseLoaded()
        {
            base.DatabaseLoaded ();
            // currentUser, last user and children is set here
            activeUser.SetSavabaleDatabase(database);

            // set a token without calling refresh
            mEndpoint.SetTokens(database.accessToken, database.refreshToken);

            AutomaticLogin();
        }

        /// <summary>
        /// With nothing on disk the table counts as up to date, and setting NotLoggedIn answers a
        /// pending IsLoggedIn with LoginNeeded.
        /// </summary>
        protected override void NoDataLoaded()
        {
            activeUser.NoDataLoaded();
            mState.SetStateToUpToDate();
            InnerState = UsertableInnerState.NotLoggedIn;
        }

        /// <summary>
        /// A stored user first lets waiting refresh callers go on with TableState.Local and the
        /// state Local_LoggedIn. Then the token refresh confirms the user against the server. With
        /// no stored user, the table logs out.
        /// </summary>
        private void AutomaticLogin()
        {
            // yes, we might be logged in with an old user, but non-verified. Start by sending an refreshToken req.
            if(activeUser.IsLoggedIn())
            {
                SendOneTimeNotification(TableState.Local);
                InnerState = UsertableInnerState.Local_LoggedIn;
                RefreshToken();
            }
            else
                LogOut();
        }

        #endregion

        #region CalledExternally
     

        /// <summary>
        /// The name goes to the base table; the endpoint is kept for every later remote call.
        /// </summary>
        public DatabaseUserTable(IAccountEndpoint endpoint, string name="Table")
            : base(name) 
        {
            mEndpoint = endpoint;
        }

        #region IDatabaseRemote
        /// <summary>
        /// Every refresh callback is kept: a second call before a notification joins the first,
        /// and both are called once.
        /// </summary>
        public void RefreshTable(Action<TableState> callback, bool forced)
        {
            // The callback is added before the refresh starts, so an answer that comes back at
            // once still reaches it.
            OnDataArrived += callback;
            if(forced)
                ForceRefresh();
            else
                NotForceRefresh();
        }

        /// <summary>
        /// Defaults to a non-forced refresh, which may answer from local data without a request.
        /// </summary>
        public void RefreshTable(Action<TableState> callback)
        {
            RefreshTable(callback, false);
        }
        #endregion
          
        /// <summary>
        /// When logged in and online, GetMe is sent only if no refresh is running and no token
        /// update is pending. Otherwise the callback waits in OnDataArrived for the answer already
        /// expected. When offline or logged out, waiting callers get the offline state at once.
        /// </summary>
        public void ForceRefresh()
        {
            if(activeUser.IsLoggedIn() && APIRequestHandler.IsOnline)
            {
                if(mState.IsNotRefreshIng() && InnerState != UsertableInnerState.TokenUpdateSent)
                    SendUpdateRequest();
            }
            else
            {
                var state = GetStateAndLoadOfflineIfNeeded();
                SendOneTimeNotification(state);
                return;
            }
        }

        /// <summary>
        /// A logged-in user with local data is answered right away without a request. A logged-in
        /// user online with no local data triggers GetMe. Anything else, including a logged-out
        /// user, gets ConnectionNeeded.
        /// </summary>
        private void NotForceRefresh()
        {
            var state = GetStateAndLoadOfflineIfNeeded();

            if(activeUser.IsLoggedIn() && state == TableState.Local) // fine as it is
            {
                SendOneTimeNotification(state);
                return;
            }
            else if(activeUser.IsLoggedIn() && APIRequestHandler.IsOnline)
            {
                if(mState.IsNotRefreshIng())
                    SendUpdateRequest();
            }
            else
            {
                SendOneTimeNotification(TableState.ConnectionNeeded);
                return;
            }
        }

        /// <summary>
        /// When the offline state is LoadingOffline, LoadFromDisk is called and the state is read
        /// again, so the caller sees the result of the load rather than LoadingOffline.
        /// </summary>
        private TableState GetStateAndLoadOfflineIfNeeded()
        {
            TableState state = mState.GetOfflineState();
            
            if(state == TableState.LoadingOffline)
            {
                this.LoadFromDisk();
                state = mState.GetOfflineState();
            }
            return state;
        }

        /// <summary>
        /// The request is marked as sent before the call, so refreshes made while it runs see that
        /// a refresh is already going on and do not send a second GetMe. The empty done means no
        /// further caller is waiting on this update.
        /// </summary>
        private void SendUpdateRequest()
        {
            mState.UpdateRequestSent();
            var sentTime = DateTime.Now;

            mEndpoint.GetMe(
                (User user, Child[] children) =>
                {
                    this.OnRemoteDataArrived(user, children, sentTime, () => {});
                },
                (string message, ErrorCode code) => 
                {
                    this.OnErrorRecived(message, code, sentTime, RequestType.Get);
                }
            );
        }
            
        /// <summary>
        /// TokenUpdateSent keeps ForceRefresh from sending GetMe until the token answer comes back.
        /// </summary>
        private void RefreshToken()
        {
            if(APIRequestHandler.IsOnline)
            {
                InnerState = UsertableInnerState.TokenUpdateSent;
                var sentTime = DateTime.Now;
                mEndpoint.RefreshToken( 
                    () =>
                    {
                        OnTokenRecived(sentTime);
                    },
                    (string message, ErrorCode code) => 
                    {
                        this.OnErrorRecived(message, code, sentTime, RequestType.RefreshToken);
                    }
                );
            }
            else
            {
                // When offline, the stored tokens are kept and a pending IsLoggedIn is told
                // LoggedIn, while InnerState stays as it was.
                CallLoginCheck(LoginState.LoggedIn);
            }
        }
                       
        // request state
        public void LogOut()
        {
            // The user and tokens are cleared before the state changes, so listeners of
            // InnerStateChanged and the login check already see a logged-out table. The next
            // DatabaseSaving writes the endpoint's null tokens.
            activeUser.LogOut();
            database.accessToken = null;
            mEndpoint.SetTokens(null, null);
            // Logged out there is nothing more to load, so the tables waiting on this one go on.
            mState.SetStateToUpToDate();
            InnerState = UsertableInnerState.NotLoggedIn;
        }
        /// <summary>
        /// TokenArrived counts as logged in because it is only set for a user who is still logged
        /// in. TokenUpdateSent, LogintSent and any other state report LoginNeeded.
        /// </summary>
        public LoginState GetLoginState()
        {
            switch(InnerState)
            {
                case UsertableInnerState.Local_LoggedIn :
                case UsertableInnerState.Online_LoggedIn :
                case UsertableInnerState.TokenArrived :
                    return LoginState.LoggedIn;

                default :
                    return LoginState.LoginNeeded;   
            };
        }


        public DatabaseState GetState()
        {
            return mState;
        }


        /// <summary>
        /// The lookups below all delegate to activeUser. GetMe and GetActiveUser read the same
        /// accessor, while GetLoggedInUser reads a separate one.
        /// </summary>
        public IEnumerable<Child> GetMyChildren()
        {
            return activeUser.GetMyChildren();
        }
        public User GetMe()
        {
            return activeUser.GetActiveUser();
        }
        public User GetLoggedInUser()
        {
            return activeUser.GetLoggedInUser();
        }
        public User GetActiveUser()
        {
            return activeUser.GetActiveUser();
        }
        public User GetUser(string id)
        {
            return activeUser.GetUser(id);
        }


        /// <summary>
        /// Changes the active profile in activeUser only; this method does not itself call
        /// SaveToDisk.
        /// </summary>
        public void SwitchUser(string id)
        {
            activeUser.SwitchUser(id);
        }

        /// <summary>
        /// On success the server's copy is handed to activeUser before the callback, so the caller
        /// reads the saved data. On failure the error handling runs first; a Save error never logs
        /// out, but Unauthorized may drop to Local_LoggedIn. The callback then gets the code as a
        /// long.
        /// </summary>
        public void SaveMe( 
            User user,
            string password,
            string oldPassword,
            Action<SavedState, long?> callback
            )
        {
            var sentTime = DateTime.Now;
            mEndpoint.SaveMe(
                (User saved) => 
                {
                    activeUser.OnSaved(saved);
                    callback(SavedState.Saved, null);
                },
                (string message, ErrorCode code) => 
                {
                    this.OnErrorRecived(message, code, sentTime, RequestType.Save);
                    callback(SavedState.Error, (long)code);
                },
                user,
                password,
                oldPassword
            );
        }
        /// <summary>
        /// Follows the same flow as SaveMe for a child, and passes usernameChanged on to the
        /// endpoint.
        /// </summary>
        public void SaveChild(
            Child child,
            string password,
            Action<SavedState, long?> callback,
            bool usernameChanged = false
            ) 
        {
            var sentTime = DateTime.Now;
            mEndpoint.SaveMyChild(
                (Child saved) => 
                {
                    activeUser.OnSaved(saved);
                    callback(SavedState.Saved, null);
                },
                (string message, ErrorCode code) => 
                {
                    this.OnErrorRecived(message, code, sentTime, RequestType.Save);
                    callback(SavedState.Error, (long)code);
                }, 
                child, 
                password, 
                usernameChanged
            );
        }

            /// <summary>
            /// The callback gets LoggedIn only after the user data and the dependent table
            /// refreshes have finished. If activeUser rejects sentTime, the data is dropped and the
            /// callback is not called. A Login error logs out and then reports Error with the code.
            /// </summary>
            public void Login(
                Action<LoginState, long?> callback, 
                string userName, 
                string password
            ) 
            {
                InnerState = UsertableInnerState.LogintSent;
                var sentTime = DateTime.Now;
                mEndpoint.Login( 
                    (User user, Child[] children) =>
                    {
                        this.OnRemoteDataArrived(user, children, sentTime, () => 
                            {
                                callback(LoginState.LoggedIn, null);
                            }
                        ); 
                    },
                    (string message, ErrorCode code) => 
                    {
                        this.OnErrorRecived(message, code, sentTime, RequestType.Login);
                        callback(LoginState.Error, (long)code);
                    },
                    userName,
                    password
                );
            }

            // Only the tokens are sent to the backend
            public void LoginWithAccessToken(
                Action<LoginState, long?> callback, 
                string accessCode
            ) 
            {
                InnerState = UsertableInnerState.LogintSent;
                var sentTime = DateTime.Now;
                mEndpoint.LoginWithAccessCode( 
                    (User user, Child[] children) =>
                    {
                        this.OnRemoteDataArrived(user, children, sentTime, () => 
                            {
                                callback(LoginState.LoggedIn, null);
                            }
                        ); 
                    },
                    (string message, ErrorCode code) => 
                    {
                        this.OnErrorRecived(message, code, sentTime, RequestType.Login);
                        callback(LoginState.Error, (long)code);
                    },
                    accessCode
                );
            }

            /// <summary>
            /// A Register error never logs out; the caller gets Error with the code, and the stored
            /// user is kept.
            /// </summary>
            public void RegisterAdult(
                User user,
                string password,
                Action<RegisteredState, long?> callback
            )
            {
                
            var sentTime = DateTime.Now;
            mEndpoint.RegisterAdult(
                (User registeredUser, Child[] children) =>
                {
                    OnRegistered(registeredUser, children, sentTime);
                    callback(RegisteredState.Registered, null);
                },
                (string message, ErrorCode code) => 
                {
                    this.OnErrorRecived(message, code, sentTime, RequestType.Register);
                    callback(RegisteredState.Error, (long)code);
                },
                user,
                password
            );

            }
            /// <summary>
            /// The new child is handed to activeUser together with its sent time before the
            /// callback reports Registered.
            /// </summary>
            public void RegisterChild(
                Child child,
                string password,
                Action<RegisteredState,long?> callback
            )
            {
                var sentTime = DateTime.Now;
                mEndpoint.ReigsterChild(
                    (Child registeredChild) =>
                    {
                        this.activeUser.OnChildRegistered(registeredChild, sentTime);
                        callback(RegisteredState.Registered, null);
                    },
                    (string message, ErrorCode code) => 
                    {
                        this.OnErrorRecived(message, code, sentTime, RequestType.Register);
                        callback(RegisteredState.Error, (long)code);
                    },
                    child, 
                    password
                );

            }
            
            /// <summary>
            /// Gives an immediate answer for Online_LoggedIn, for NotLoggedIn, and for
            /// Local_LoggedIn while offline. For example, during TokenUpdateSent the callback is
            /// stored until the token answer and GetMe lead to Online_LoggedIn, which answers
            /// LoggedIn.
            /// </summary>
            public void IsLoggedIn(Action<LoginState> callback)
            {
               if(InnerState == UsertableInnerState.Online_LoggedIn)
               {
                     callback(LoginState.LoggedIn);
                     return;
               }

                else if(InnerState == UsertableInnerState.NotLoggedIn)             
                {
                    callback(LoginState.LoginNeeded);
                     return;
                }
                else if( InnerState == UsertableInnerState.Local_LoggedIn && !APIRequestHandler.IsOnline )
                {
                     callback(LoginState.LoggedIn);
                    return;
                }
                loginCheck = callback;
            } 
            /// <summary>
            /// Cleared after the call, so each stored callback runs at most once.
            /// </summary>
            private void CallLoginCheck(LoginState loginState)
            {
                if(loginCheck != null)
                    loginCheck(loginState);
                loginCheck = null;
            }

            /// <summary>
            /// Success changes no state here; only the caller is told that recovery was sent.
            /// </summary>
            public void PasswordRecovery(
                Action<RecoveryState, long?> callback,
                string email
            )
            {
                var sentTime = DateTime.Now;
                mEndpoint.PasswordRecovery(
                    ()=>
                    {
                        callback(RecoveryState.RecoverySent, null);
                    },
                    (string message, ErrorCode code) => 
                    {
                        this.OnErrorRecived(message, code, sentTime, RequestType.PasswordRecovery);
                        callback(RecoveryState.Error, (long)code);
                    },
                    email
                );
            }

            public bool IsUserHavePermission(string userId)
            {
                return activeUser.IsUserHavePermission(userId);
            }

            /// <summary>
            /// The child is removed locally only after the server confirms the delete, so a failed
            /// delete leaves activeUser unchanged.
            /// </summary>
            public void DeleteChild(
                string childId,
                Action<DeleteState, long?> callback
            ) 
            {
                var sentTime = DateTime.Now;
                mEndpoint.DeleteChild(
                    () =>
                        {
                            activeUser.DeleteChild(childId);
                            callback(DeleteState.Deleted, null);
                        },
                        (string message, ErrorCode code) => 
                        {
                            this.OnErrorRecived(message, code, sentTime, RequestType.ChildDelete);
                            callback(DeleteState.Error, (long)code);
                        },
                        childId
                    );
            }
        #endregion CalledExternally

        private void OnRegistered(User user, Child[] children, DateTime sentTime)
        {

        }
        /// <summary>
        /// Answers whose sentTime activeUser rejects are dropped. Otherwise the work runs in the
        /// callback given to mState.RemoteDataArrived. For example, with both tables set, done runs
        /// after the book user table refresh and then the notification table refresh; with neither
        /// set, it runs at once.
        /// </summary>
        private void OnRemoteDataArrived(User user, Child[] children, DateTime sentTime, Action done)
        {
            if(activeUser.IsDataValid(sentTime))
            {
                mState.RemoteDataArrived( 
                    () => // remote data arrived, start updating
                    {
                        activeUser.SetData(user, children); // save data so the sub-values are assigned to this instance
                        // These run before the refreshes start, so Online_LoggedIn is reached
                        // before done is called, even when a refresh answers at once.
                        SendOneTimeNotification(TableState.Downloaded);
                        InnerState = UsertableInnerState.Online_LoggedIn;
                        if(bookUserData != null) // get information on what the user has and not read yet
                        {
                            bookUserData.RefreshTable(
                                (TableState state) => 
                                {
                                    OnBookUserDataRefresh(done);
                                },
                                forced:true // data arrived, force refresh
                            );
                        }
                        else if(notificationData != null)
                        {
                            notificationData.RefreshTable(
                                (TableState state) => 
                                {
                                    if(done != null) done();
                                },
                                forced:true // data arrived, force refresh
                            );
                        }
                        else
                        {
                            if(done != null) done();
                        }  
                    }
                );                 
            }
        }

        /// <summary>
        /// The book user table's resulting state is ignored; the chain only continues to the
        /// notification table and then to done.
        /// </summary>
        private void OnBookUserDataRefresh(Action done)
        {
            if(notificationData != null) // get updates on what has been published
            {
                notificationData.RefreshTable(
                    (TableState state) => 
                    {
                        if(done != null) done();
                    },
                    forced:true // data arrived, force refresh
                );
            }
            else
            {
                if(done != null)
                    done();
            }
        }
        /// <summary>
        /// Errors are handled only for answers activeUser still accepts. An Unauthorized error on a
        /// request that keeps the user drops Online_LoggedIn or TokenUpdateSent back to
        /// Local_LoggedIn, which keeps the locally stored user. The message and code are always
        /// passed on afterwards.
        /// </summary>
        private void OnErrorRecived(string message, ErrorCode errorCode, DateTime sentTime, RequestType requestType)
        {
            if(activeUser.IsDataValid(sentTime))
            {
                if(ShouldLogOut(requestType)) // if the data being processed 
                {
                    LogOut(); // log out and delete user
                }
                else
                {
                    switch (errorCode)
                    {
                    case ErrorCode.Unauthorized :
                        {
                          
                            switch(InnerState)
                            {
                                case UsertableInnerState.Online_LoggedIn :
                                case UsertableInnerState.TokenUpdateSent : InnerState = UsertableInnerState.Local_LoggedIn; break;
                                default : break; 
                            };
                            break;
                        }
                        default : 
                        {
                            break;
                        }
                    };
                }

                OnErrorRecived(message, errorCode);
            }
        }


        /// <summary>
        /// Waiting refresh callers are told ConnectionNeeded, whatever the error code.
        /// </summary>
        protected override void OnErrorRecived(ErrorCode errorCode)
        {
            SendOneTimeNotification(TableState.ConnectionNeeded);
        }
        /// <summary>
        /// When the user is still logged in, TokenArrived lifts the TokenUpdateSent block, so
        /// ForceRefresh can send GetMe. SaveToDisk runs on both paths, so the new tokens or the
        /// logged-out state are written.
        /// </summary>
        private void OnTokenRecived(DateTime sentTime)
        {
            if(activeUser.IsDataValid(sentTime))
            {
                if(activeUser.IsLoggedIn())
                {
                    InnerState = UsertableInnerState.TokenArrived;
                    ForceRefresh();
                }
                else
                {
                    LogOut();
                }
                SaveToDisk();
            }
            
        }

        /// <summary>
        /// Every gathered callback gets the same state once. Clearing the list afterwards means the
        /// next RefreshTable starts a new group.
        /// </summary>
        private void SendOneTimeNotification(TableState state)
        {
            if(OnDataArrived != null)
                OnDataArrived(state);
            OnDataArrived = null;
        }


    }
}

/*
 * Tracks which user is logged in, which children belong to that login and which user is currently
 * active, over one list of User records that is saved and restored through
 * DatabaseUserTable.SavableDatabase. Lookups of the logged-in and active users are cached, and
 * each cache is dropped whenever the id it depends on changes or a user with that id is saved
 * again. A logout stamps the time so that data sent before it can be rejected through IsDataValid.
 * SwitchUser, GetUser and IsUserHavePermission accept only the logged-in id or one of its children
 * ids.
 */
using System;
using System.Collections.Generic;
using Calrorio.DataConnection.API;
using Calrorio.DataConnection.Model;
using Endpoint = Calrorio.DataConnection.API;
using System.Linq;

namespace Calrorio.DataConnection.LocalDb
{
    class ActiveUser
    {
        /// <summary>
        /// Starts at DateTime.MinValue, so before the first logout IsDataValid accepts every sent
        /// time.
        /// </summary>
        private DateTime lastLogout = DateTime.MinValue;
        private User activeUserCache;
        private User loggedInUserCache;
        private string lastUserLoggedInId;
        private string activeUserId;

        /// <summary>
        /// Ids of the logged-in user's children; these decide what GetUser, SwitchUser and
        /// IsUserHavePermission accept besides the logged-in id.
        /// </summary>
        private List<string> lastChildrenIds=new List<string>();
        /// <summary>
        /// Holds every known user, the logged-in user and children alike; OnSaved and SetData
        /// remove old copies before adding, so each id appears once.
        /// </summary>
        private List<User> elements=new List<User>();

        // when LastUserLoggedInId set new user logged in into the application and its data older than last logout must be discard, so we reset cache ids  
        private string LastUserLoggedInId
        {
            get => lastUserLoggedInId;
            set
            {
                // Assigning the same id again keeps the active user and both caches, so only a
                // real change of login resets them.
                if (lastUserLoggedInId != value)
                {
                    this.lastUserLoggedInId = value;
                    this.activeUserId = value;           
                    loggedInUserCache = null;
                    activeUserCache = null;
                }
            }
        }

        public DatabaseUserTable.SavableDatabase GetSavabaleDatabase()
        {
            return new DatabaseUserTable.SavableDatabase()
            {
                mElements = elements ?? new List<User>(),
                lastUserId = LastUserLoggedInId,
                lastChildrenIds = lastChildrenIds ?? new List<string>(),
                lastActiveUserId = activeUserId
            };
        }

        public void SetSavabaleDatabase(DatabaseUserTable.SavableDatabase savableDatabase)
        {
            elements = savableDatabase.mElements ?? new List<User>();
            // Going through the property also overwrites activeUserId and clears the caches; the
            // next assignment then restores the saved active id, so the two steps must stay in
            // this order.
            LastUserLoggedInId = savableDatabase.lastUserId;
            lastChildrenIds = savableDatabase.lastChildrenIds ?? new List<string>();
            activeUserId = savableDatabase.lastActiveUserId;
        }

        public void NoDataLoaded()
        {
            elements = new List<User>();
            LastUserLoggedInId = null;
            lastChildrenIds = new List<string>();
            loggedInUserCache = null;
            activeUserCache = null;
        }

        /// <summary>
        /// this function have to be called before any Database Call like deleting or creating db rows
        /// after log out last logout time save as filter key and server will provide data after that time 
        /// </summary>
        public void LogOut()
        {
            if (LastUserLoggedInId != null)
            {
                lastLogout = DateTime.Now;
                // this also clears the active user id and the cached users
                LastUserLoggedInId = null;
            }

            lastChildrenIds = new List<string>();
            loggedInUserCache = null;
            activeUserCache = null;
        }
        
        public IEnumerable<Child> GetMyChildren()
        {
            if (lastChildrenIds == null || lastChildrenIds.Count==0)
            {
                return new Child[]{};
            }
            // The query is deferred, so it reads lastChildrenIds and elements when enumerated, not
            // when returned; OfType drops any matching entry that is not a Child.
            return elements
                .Where(child => lastChildrenIds.Contains(child.id))
                .OfType<Child>();
        }

        public User GetLoggedInUser()
        {
            if (LastUserLoggedInId == null)
            {
                return null;
            }

            if (loggedInUserCache != null)
            {
                return loggedInUserCache;
            }

            // A miss stores null, so the next call searches elements again.
            loggedInUserCache = elements.FirstOrDefault(user =>
            {
                return LastUserLoggedInId.Equals(user.id);
            });

            return loggedInUserCache;
        }
        
        public User GetActiveUser()
        {

            if (activeUserId == null)
            {
                return null;
            }

            if (activeUserCache != null)
            {
                return activeUserCache;
            }

            activeUserCache = elements.FirstOrDefault(user =>
            {
                return activeUserId.Equals(user.id);
            });

            return activeUserCache;
        }

       
        internal User GetUser(string id)
        {
            // Ids other than the logged-in user and its children return null even when a record
            // for them is in elements.
            if (LastUserLoggedInId == id)
            {
                return GetLoggedInUser();
            }
            if (lastChildrenIds.Contains(id))
            {   
                return elements.FirstOrDefault(user =>
                {
                    return id == user.id;
                });
            }
            return null;
        }

        public void SwitchUser(string id)
        {
            if (LastUserLoggedInId == id || lastChildrenIds.Contains(id))
            {
                activeUserId = id;
                activeUserCache = null;
            }
        }

        /// <summary>
        ///  Register Child to the local  database without any delay after hanshake is successfull
        /// </summary>
        /// <param name="child"></param>
        public void OnChildRegistered(Child child, DateTime sentTime)
        {
            OnSaved(child);
            // The child is always stored, but it joins the children ids only when sent at or after
            // the last logout, so a request sent before a logout does not attach the child to the
            // next login.
            if (IsDataValid(sentTime))
            {
                if (lastChildrenIds == null)
                {
                    lastChildrenIds = new List<string>();
                }

                lastChildrenIds.Add(child.id);
            }
        }

        public void OnSaved(User user)
        {
            // drop cached users that have been saved again
            if (loggedInUserCache!=null && loggedInUserCache.id == user.id)
            {
                loggedInUserCache = null;
            }

            if (activeUserCache != null && activeUserCache.id == user.id)
            {
                activeUserCache = null;
            }
            // Remove then add replaces any earlier copy, so a resaved user moves to the end of the
            // list.
            elements.RemoveAll(u => u.id == user.id);
            elements.Add(user);
        }

        public void SetData(User user, Child[] children)
        {
            // force to cache loggedinUserCache
            GetLoggedInUser();
            // Because LastUserLoggedInId is assigned afterwards, a new login also resets
            // activeUserId to the user's own id.
            lastChildrenIds = children.Select(child => child.id).ToList();
            LastUserLoggedInId = user.id;
            
            // Drops old copies of the user and its children before adding the fresh ones.
            elements.RemoveAll(u => lastChildrenIds.Contains(u.id) || u.id == LastUserLoggedInId);
            elements.Add(user);
            elements.AddRange(children);

            loggedInUserCache = null;
            activeUserCache = null;
        }

        

        public bool IsDataValid(DateTime sentTime)
        {
            // Equal times count as valid; with lastLogout at 10:00, data sent at 09:59 is rejected
            // and data sent at 10:00 is accepted.
            return lastLogout <= sentTime;
        }

        public bool IsLoggedIn()
        {
            return GetLoggedInUser() != null;
        }

        internal void SetSubscription(Subscription subscription)
        {
            var user = GetLoggedInUser();
            if (user!= null)
            {
                user.subscription = subscription;
            }
        }

        internal bool IsUserHavePermission(string userId)
        {
            return LastUserLoggedInId == userId || lastChildrenIds.Contains(userId);
        }
        

        internal void DeleteChild(string childId)
        {
            lastChildrenIds.Remove(childId);
            // If the removed child was active, activity falls back to the logged-in user; the
            // child's User record stays in elements.
            if (activeUserId== childId)
            {
                activeUserId = lastUserLoggedInId;
                activeUserCache = null;
            }
        }
    }
}

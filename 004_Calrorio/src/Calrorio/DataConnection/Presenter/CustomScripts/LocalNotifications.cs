/*
 * Generates two kinds of notification locally: a no-child notice for an adult or teacher who has
 * no children, and a read-streak reminder for a child. Each kind keeps an array of per-user
 * entries in a static field. That field is reloaded from its PlayerPrefs JSON key at the start of
 * every public operation and written back after changes. The Check methods create or advance
 * entries. The Get methods build a Notification from an unread entry, with an id made of the
 * kind's prefix plus the user id. The Read methods mark the entry read so that Get stops returning
 * it.
 */
using System.Globalization;
using System;
using UnityEngine;
using Calrorio.DataConnection.LocalDb;
using Calrorio.DataConnection.Model;
using System.Linq;

namespace Calrorio.DataConnection.Presenter.CustomScripts
{
    public static class LocalNotifications
    {
        [Serializable]
        public class NoChildEntity
        {
            public string userId = "";
            public bool read = false;
            /// <summary>
            /// Stored as a "yyyy.MM.dd. HH:mm:ss" UTC string; the Get methods parse it back with
            /// the same exact format.
            /// </summary>
            public string createdAt;
        }

        [Serializable]
        public class NoChildList
        {
            public NoChildEntity[] entities = new NoChildEntity[0];
        }

        [Serializable]
        public class ReadStreakEntity
        {
            public string userId = "";
            public bool read = false;
            /// <summary>
            /// 0 means the entry was only created or reset for today; 1 means a reminder has been
            /// armed and may be shown.
            /// </summary>
            public int session = 0;
            public string createdAt;
            /// <summary>
            /// Remaining reading time captured when the reminder was armed; the message divides it
            /// by 60 to show minutes.
            /// </summary>
            public float timeLeft;
        }

        [Serializable]
        public class ReadStreakList
        {
            public ReadStreakEntity[] entities = new ReadStreakEntity[0];
        }

        /// <summary>
        /// Null until the matching load method runs, so the Has and Find helpers must only be
        /// called after loading.
        /// </summary>
        private static NoChildList noChildList;
        private static ReadStreakList readStreakList;
        private const string prefNoChild = "NotificationsNoChild";
        private const string prefReadStreak = "NotificationReadStreak";

        #region No child
        private static void GetNoChildListFromPref()
        {
            if(!PlayerPrefs.HasKey(prefNoChild))
            {
                noChildList = new NoChildList();
            }
            else
            {
                // A null result from FromJson falls back to an empty list, so the field itself is
                // never null after loading.
                noChildList = JsonUtility.FromJson<NoChildList>(PlayerPrefs.GetString(prefNoChild));
            }
            if(noChildList == null)
            {
                noChildList = new NoChildList();
            }
        }

        private static void SaveNoChildPref()
        {
            PlayerPrefs.SetString(prefNoChild, JsonUtility.ToJson(noChildList));
            PlayerPrefs.Save();
        }

        private static bool HasNoChildNotification(string userId)
        {
            if(noChildList.entities.Length == 0)
            {
                return false;
            }
            var getItem = noChildList.entities.Where(e => e.userId == userId).FirstOrDefault();
            if(getItem == null)
            {
                return false;
            }
            return true;
        }

        public static void CheckNoChild()
        {
            var activeUser = DatabaseTables.userProvider.GetActiveUser();
            // Only Adult and Teacher users qualify; a null active user also returns here.
            if(!(activeUser is Adult) && !(activeUser is Teacher))
            {
                return;
            }
            var children = DatabaseTables.userProvider.GetMyChildren();
            if(children != null && children.Count() > 0)
            {
                return;
            }
            GetNoChildListFromPref();
            // At most one entry per user is ever created, and nothing here removes it, so the
            // notice is generated only once per user.
            if(HasNoChildNotification(activeUser.id))
            {
                return;
            }
            noChildList.entities = noChildList.entities.Append(new NoChildEntity(){
                userId = activeUser.id,
                read = false,
                createdAt = DateTime.UtcNow.ToString("yyyy.MM.dd. HH:mm:ss")
            }).ToArray();

            SaveNoChildPref();
        }

        public static Calrorio.DataConnection.Model.Notification GetNoChildNotification(string userId)
        {
            var user = DatabaseTables.userProvider.GetUser(userId);
            if(!(user is Adult) && !(user is Teacher))
            {
                return null;
            }
            GetNoChildListFromPref();
            if(!HasNoChildNotification(user.id))
            {
                return null;
            }
            // First cannot fail here, because HasNoChildNotification has just confirmed that a
            // matching entry exists.
            var readNote = noChildList.entities.Where(e => e.userId == userId).First();
            if(readNote.read)
            {
                return null;
            }
            DateTime createdTime = DateTime.ParseExact(readNote.createdAt, "yyyy.MM.dd. HH:mm:ss", CultureInfo.InvariantCulture);
            // The message is translated at call time rather than stored, so it follows the current
            // language.
            return new Calrorio.DataConnection.Model.Notification(){
                userId = readNote.userId,
                from = appNotificationNCPrefix,
                createdAt = createdTime,
                link = "",
                message = TranslationManager._GetTranslation("notification_no_child_added"),
                id = appNotificationNCPrefix + readNote.userId,
                read = false
            };
        }

        public static void ReadNoChildNotification(string userId)
        {
            var user = DatabaseTables.userProvider.GetUser(userId);
            if(!(user is Adult) && !(user is Teacher))
            {
                return;
            }
            GetNoChildListFromPref();
            if(!HasNoChildNotification(user.id))
            {
                return;
            }
            var readNote = noChildList.entities.Where(e => e.userId == userId).First();
            if(readNote.read)
            {
                return;
            }
            // readNote is an element of the loaded array, so changing it and then saving the whole
            // list persists the flag.
            readNote.read = true;
            SaveNoChildPref();
        }
        #endregion No child

        #region Read streak
        private static void GetReadStreakListFromPref()
        {
            if(!PlayerPrefs.HasKey(prefReadStreak))
            {
                readStreakList = new ReadStreakList();
            }
            else
            {
                readStreakList = JsonUtility.FromJson<ReadStreakList>(PlayerPrefs.GetString(prefReadStreak));
            }
            if(readStreakList == null)
            {
                readStreakList = new ReadStreakList();
            }
        }

        private static void SaveReadStreakPref()
        {
            PlayerPrefs.SetString(prefReadStreak, JsonUtility.ToJson(readStreakList));
            PlayerPrefs.Save();
        }

        private static ReadStreakEntity FindReadStreakNotification(string userId)
        {
            if(readStreakList.entities.Length == 0)
            {
                return null;
            }
            var getItem = readStreakList.entities.Where(e => e.userId == userId).FirstOrDefault();
            return getItem;
        }

        public static void CheckReadStreak()
        {
            var activeUser = DatabaseTables.userProvider.GetActiveUser();
            if(!(activeUser is Child))
            {
                return;
            }
            GetReadStreakListFromPref();
            var readNote = FindReadStreakNotification(activeUser.id);
            // A child's first check only creates a session-0 entry; no reminder can show until a
            // later check on the same UTC day.
            if(readNote == null)
            {
                readStreakList.entities = readStreakList.entities.Append(new ReadStreakEntity(){
                    userId = activeUser.id,
                    read = false,
                    session = 0,
                    createdAt = DateTime.UtcNow.ToString("yyyy.MM.dd. HH:mm:ss")
                }).ToArray();
                SaveReadStreakPref();
                return;
            }
            DateTime createdTime = DateTime.ParseExact(readNote.createdAt, "yyyy.MM.dd. HH:mm:ss", CultureInfo.InvariantCulture);
            var remindDay = createdTime.Date;
            // On a new UTC day the entry returns to session 0 and unread, so the reminder needs
            // another check that day to rearm.
            if(remindDay < DateTime.UtcNow.Date)
            {
                readNote.session = 0;
                readNote.read = false;
                readNote.createdAt = DateTime.UtcNow.ToString("yyyy.MM.dd. HH:mm:ss");
                SaveReadStreakPref();
                return;
            }
            // The second check of the day arms the reminder once; later checks that day leave
            // session, read state and timeLeft unchanged.
            if(readNote.session < 1)
            {
                readNote.session = readNote.session + 1;
                readNote.read = false;
                readNote.createdAt = DateTime.UtcNow.ToString("yyyy.MM.dd. HH:mm:ss");
                // timeLeft goes negative when the child has already read longer than StreakTime
                // today, which suppresses the reminder in GetReadStreakNotification.
                readNote.timeLeft = StatisticProvider.StreakTime - DatabaseTables.statisticsProvider.GetStatistics(activeUser.id).todayReadTime;
            }

            SaveReadStreakPref();
        }

        public static Calrorio.DataConnection.Model.Notification GetReadStreakNotification(string userId)
        {
            var user = DatabaseTables.userProvider.GetUser(userId);
            if(!(user is Child))
            {
                return null;
            }
            GetReadStreakListFromPref();
            var readNote = FindReadStreakNotification(user.id);
            if(readNote == null)
            {
                return null;
            }
            if(readNote.read)
            {
                return null;
            }
            if(readNote.session < 1)
            {
                return null;
            }
            // A timeLeft of exactly 0 still produces a reminder.
            if(readNote.timeLeft < 0)
            {
                return null;
            }
            DateTime createdTime = DateTime.ParseExact(readNote.createdAt, "yyyy.MM.dd. HH:mm:ss", CultureInfo.InvariantCulture);
            // The {min} placeholder gets timeLeft / 60 rounded; for example, a timeLeft of 600
            // shows 10.
            return new Calrorio.DataConnection.Model.Notification(){
                userId = readNote.userId,
                from = appNotificationRSPrefix,
                createdAt = createdTime,
                link = "",
                message = TranslationManager._GetTranslation("notification_read_streak").Replace("{min}", Mathf.RoundToInt(readNote.timeLeft / 60).ToString()),
                id = appNotificationRSPrefix + readNote.userId,
                read = readNote.read
            };
        }

        public static void ReadReadStreakNotification(string userId)
        {
            var user = DatabaseTables.userProvider.GetUser(userId);
            if(!(user is Child))
            {
                return;
            }
            GetReadStreakListFromPref();
            var readNote = FindReadStreakNotification(user.id);
            if(readNote == null)
            {
                return;
            }
            if(readNote.read)
            {
                return;
            }
            readNote.read = true;
            SaveReadStreakPref();
        }
        #endregion Read streak

        /// <summary>
        /// The prefixes fill both the from field and the start of the id; for example, a
        /// read-streak note for user u1 gets the id "APPRSu1".
        /// </summary>
        public const string appNotificationNCPrefix = "APPNC";
        public const string appNotificationRSPrefix = "APPRS";
    }
}

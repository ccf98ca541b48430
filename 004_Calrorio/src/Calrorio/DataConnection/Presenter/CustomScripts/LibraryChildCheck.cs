/*
 * Opens the LibraryChildCheck screen for an active adult or teacher whose hasChildren presenter is
 * false. It opens the first time such a user is seen, and again once their stored time plus one
 * day is earlier than now. Each user's last prompt time is kept in PlayerPrefs under
 * child_check_users as two parallel lists, where dateTime[i] belongs to usersIds[i].
 */
using System.Collections.Generic;
using UnityEngine;
using Calrorio.DataConnection.Model;
using Calrorio.DataConnection.LocalDb;
using Calrorio.App.UI.Screens;
using System;

namespace Calrorio.DataConnection.Presenter.CustomScripts
{
    public class LibraryChildCheck : MonoBehaviour
    {
        [Serializable]
        public class ChildCheck
        {
            public List<string> usersIds = new List<string>();
            public List<string> dateTime = new List<string>();
        }
        /// <summary>
        /// Set from DateTime.Now at the start of each RunCheck, and used for every comparison in
        /// that run.
        /// </summary>
        public DateTime now;
        public BoolPresenter hasChildren;
        public void RunCheck()
        {
            now = DateTime.Now;
            Calrorio.DataConnection.Model.User user = DatabaseTables.userProvider.GetActiveUser();
            string userId = (user == null) ? "-" : user.id;
            if (user is Teacher || user is Adult)
            {
                if (!hasChildren.GetPropertyValue<bool>())
                {
                    // This freshly built object is written only when nothing is stored yet. A
                    // stored value replaces it below.
                    ChildCheck data = new ChildCheck();
                    // Stored as the long time string of now, and that string is what
                    // DateTime.Parse reads back later.
                    string time = now.ToLongTimeString();
                    data.dateTime.Add(time);
                    if (!data.usersIds.Contains(userId))
                        data.usersIds.Add(userId);

                    if (PlayerPrefs.GetString("child_check_users", "") != "")
                    {
                        data = JsonUtility.FromJson<ChildCheck>(PlayerPrefs.GetString("child_check_users"));
                        if (data.usersIds.Contains(userId))
                        {
                            // An overdue entry is moved to the end of both lists with the new
                            // time, which keeps the pair aligned, and the screen opens.
                            if (DateTime.Parse(data.dateTime[data.usersIds.IndexOf(userId)].ToString()).AddDays(1) < now)
                            {
                                PresenterNavigator._OpenScreen("LibraryChildCheck");
                                data.dateTime.Remove(data.dateTime[data.usersIds.IndexOf(userId)]);
                                data.usersIds.Remove(userId);
                                data.usersIds.Add(userId);
                                data.dateTime.Add(time);
                                PlayerPrefs.SetString("child_check_users", JsonUtility.ToJson(data));
                                return;
                            }
                        }
                        if (data.usersIds.Contains(userId))
                        {
                            // When the stored time plus a day equals now exactly, the id list is
                            // cleared in memory and the method returns without writing
                            // PlayerPrefs.
                            if (DateTime.Parse(data.dateTime[data.usersIds.IndexOf(userId)].ToString()).AddDays(1) == now)
                            {
                                data.usersIds.Clear();
                                return;
                            }
                        }
                        // A user who is not yet in the stored lists is appended with the current
                        // time and prompted.
                        if (!data.usersIds.Contains(userId))
                        {
                            data.usersIds.Add(userId);
                            data.dateTime.Add(time);
                            PresenterNavigator._OpenScreen("LibraryChildCheck");
                            PlayerPrefs.SetString("child_check_users", JsonUtility.ToJson(data));
                        }
                    }
                    else
                    {
                        PresenterNavigator._OpenScreen("LibraryChildCheck");
                        PlayerPrefs.SetString("child_check_users", JsonUtility.ToJson(data));
                    }
                }
            }
        }

    }
}

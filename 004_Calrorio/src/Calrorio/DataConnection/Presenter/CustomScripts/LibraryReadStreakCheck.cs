/*
 * Opens the LibraryReadStreak screen for a child whose current reading streak equals one of the
 * configured bonus step keys, with repeats within a day limited by records kept in PlayerPrefs.
 * The users and dates that have already triggered the screen are stored as two separate string
 * lists under one JSON key.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using Calrorio.DataConnection.LocalDb;
using Calrorio.DataConnection.Model;

namespace Calrorio.DataConnection.Presenter.CustomScripts
{
    public class LibraryReadStreakCheck : MonoBehaviour
    {
        [Serializable]
        public class ChildrenReachedToday
        {
            public List<string> usersIds = new List<string>();
            public List<string> dateTime = new List<string>();
        }

        private const string playerPrefKey = "children_reached_daily_streak";

        public void RunCheck()
        {
            var activeUser = DatabaseTables.userProvider.GetActiveUser();
            if(activeUser == null)
            {
                return;
            }
            if(!(activeUser is Child))
            {
                return;
            }
            ChildrenReachedToday childrenReachedToday;
            if(PlayerPrefs.HasKey(playerPrefKey))
            {
                childrenReachedToday = JsonUtility.FromJson<ChildrenReachedToday>(PlayerPrefs.GetString(playerPrefKey));
            }
            else
            {
                childrenReachedToday = new ChildrenReachedToday();
            }
            int streak = DatabaseTables.statisticsProvider.GetActiveStatistics().currentStreak;
            // Each "streak_bonus_steps" entry is split on ':' into an integer key and an integer
            // value, so "7:50" becomes key 7; only the keys are used here, and a repeated key or a
            // non-numeric part throws.
            var streakBonusSteps = DatabaseTables.configDataTable.GetStringArray("streak_bonus_steps").Select((item) => {
                return item.Split(':');
                }).ToDictionary(s => int.Parse(s[0]), s => int.Parse(s[1])
            );
            // A streak of 5 with steps 3, 7 and 14 returns here, so the screen appears only on the
            // exact step counts.
            if(!streakBonusSteps.Keys.ToArray().Contains(streak))
            {
                return;
            }
            // The user id and today's date string are each looked up in their own list, and both
            // must be present to skip.
            if(childrenReachedToday.usersIds.Count > 0 && childrenReachedToday.usersIds.Contains(activeUser.id) && childrenReachedToday.usersIds.Contains(activeUser.id) && childrenReachedToday.dateTime.Contains(DateTime.Now.Date.ToString()))
            {
                return;
            }
            PresenterNavigator._OpenScreen("LibraryReadStreak");
            // Appends rather than replaces, so both lists grow by one entry each time the screen
            // opens.
            childrenReachedToday.usersIds.Add(activeUser.id);
            childrenReachedToday.dateTime.Add(DateTime.Now.Date.ToString());

            PlayerPrefs.SetString(playerPrefKey, JsonUtility.ToJson(childrenReachedToday));
        }
    }
}

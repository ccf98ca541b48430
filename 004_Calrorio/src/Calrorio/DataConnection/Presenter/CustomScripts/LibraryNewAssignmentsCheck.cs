/*
 * Detects assignment notifications that a child user has not yet been shown, and opens the
 * NewBookAssignment screen for them when the component is enabled. GetAssignmentNotifications
 * turns the active child's notifications of type "assign" into NewAssignmentNotificationWatch
 * records. In new-only mode it drops any record that already appears in a list kept as JSON in
 * PlayerPrefs. SetNewAssignmentNotificationsToReceived merges every current assignment record into
 * that stored list, so those records stop counting as new; until it is called, each enable reopens
 * the screen.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Calrorio.DataConnection.LocalDb;
using Calrorio.DataConnection.Model;

namespace Calrorio.DataConnection.Presenter.CustomScripts
{
    public class LibraryNewAssignmentsCheck : MonoBehaviour
    {
        #region Default unity methods
        /// <summary>
        /// Runs on every enable, so the screen reopens each time the object is activated while
        /// unseen assignments remain.
        /// </summary>
        private void OnEnable()
        {
            List<NewAssignmentNotificationWatch> newAssignmentNotifications = GetNewAssignmentNotifications();
            if(newAssignmentNotifications != null && newAssignmentNotifications.Count > 0)
            {
                PresenterNavigator._OpenScreen("NewBookAssignment");
            }
        }
        #endregion Default unity methods

        private static List<NewAssignmentNotificationWatch> GetReceivedAssignmentNotifications()
        {
            List<NewAssignmentNotificationWatch> list = null;
            // A missing key, JSON that deserializes to null, or a null items list all yield an
            // empty list, so callers never receive null.
            if(PlayerPrefs.HasKey(playerPrefKey))
            {
                list = (JsonUtility.FromJson<ChildrenReceivedAssignment>(PlayerPrefs.GetString(playerPrefKey))?.items);
            }
            if(list == null)
            {
                list = new List<NewAssignmentNotificationWatch>();
            }
            return list;
        }

        private static void SaveReceivedAssignmentNotifications(List<NewAssignmentNotificationWatch> toSave)
        {
            if(toSave == null)
            {
                return;
            }
            // Merges into what is already stored instead of overwriting it: an entry is appended
            // only when no stored entry is Equal to it, so saving the same notifications
            // repeatedly keeps one copy of each.
            List<NewAssignmentNotificationWatch> list = GetReceivedAssignmentNotifications();
            foreach(var item in toSave)
            {
                if(!list.Exists(r => r.Equals(item)))
                {
                    list.Add(item);
                }
            }
            ChildrenReceivedAssignment childrenReceivedAssignment = new ChildrenReceivedAssignment(){items = list};
            PlayerPrefs.SetString(playerPrefKey, JsonUtility.ToJson(childrenReceivedAssignment));
            PlayerPrefs.Save();
        }

        public static List<NewAssignmentNotificationWatch> GetNewAssignmentNotifications()
        {
            return GetAssignmentNotifications(true);
        }

        private static List<NewAssignmentNotificationWatch> GetAllAssignmentNotifications()
        {
            return GetAssignmentNotifications(false);
        }

        private static List<NewAssignmentNotificationWatch> GetAssignmentNotifications(bool onlyNew)
        {
            List<NewAssignmentNotificationWatch> result = new List<NewAssignmentNotificationWatch>();
            var activeUser = DatabaseTables.userProvider.GetActiveUser();
            // A missing or non-child user gets an empty list, which makes OnEnable open nothing
            // for adults and teachers.
            if(activeUser == null)
            {
                return result;
            }
            if(!(activeUser is Child))
            {
                return result;
            }
            var notifications = DatabaseTables.notificationTable.GetUserNotifications(activeUser.id, TranslationManager.GetLang());
            if(notifications == null)
            {
                return result;
            }
            List<NewAssignmentNotificationWatch> assignmentNotes = new List<NewAssignmentNotificationWatch>();
            foreach(var note in notifications)
            {
                if(note.type == "assign")
                {
                    assignmentNotes.Add(new NewAssignmentNotificationWatch(){
                        assigner = note.from,
                        childID = note.userId,
                        title = note.message,
                        createdTime = note.createdAt.ToString("yyyy.MM.dd. HH:mm:ss"),
                        link = note.link
                    });
                }
            }
            if(!onlyNew)
            {
                return assignmentNotes;
            }
            List<NewAssignmentNotificationWatch> receivedAssignments = GetReceivedAssignmentNotifications();
            // Keeps only records with no Equal match in storage; for example, three current
            // assignments with two already stored leave a list of one.
            result = assignmentNotes.FindAll(a => !receivedAssignments.Exists(r => r.Equals(a)));
            return result;
        }

        public static void SetNewAssignmentNotificationsToReceived()
        {
            // Passes all assignment records, not just the new ones; the merge in
            // SaveReceivedAssignmentNotifications drops the duplicates.
            SaveReceivedAssignmentNotifications(GetAllAssignmentNotifications());
        }

        /// <summary>
        /// One PlayerPrefs key backs both the read and the save, and its list is not filtered by
        /// user; records differ only by the childID they carry.
        /// </summary>
        private static string playerPrefKey = "children_received_assigns";
    }
}

/*
 * Unity handlers that UI presenters call from the dashboard. They track which child profile is
 * being viewed, mark notifications read for the active user or for that child, follow book links
 * from notifications and handle logout. The static currentChild is shared by every Dashboard
 * instance. OnDeleteNotificationChild fills it with the first of the active user's children when
 * it is empty, and OnLogout clears it. After a notification is marked read, the Notifications or
 * Dashboard screen is reopened.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing.Extension;
using UnityEngine.Purchasing;
using Calrorio.DataConnection.Model;
using Calrorio.DataConnection.LocalDb;
using Calrorio.App.UI.Screens;
using UnityEngine.Networking;

namespace Calrorio.DataConnection.Presenter.CustomScripts
{
    using Book = Calrorio.DataConnection.Model.Book; // a bare Book here would be the reader (Calrorio.Book)
    public class Dashboard : MonoBehaviour
    {
        /// <summary>
        /// Within this class it holds only a Child, or null after OnLogout. The setter is public,
        /// so other code can also change it.
        /// </summary>
        public static DataConnection.Model.User currentChild
        {
            get;
            set;
        }

        public void SetCurrentChild(StringPresenter stringParam)
        {
            string id = stringParam.GetPropertyValue<string>();
            Debug.Log("Setting current child to id: " + id);
            SetCurrentChild(id);
        }

        private void SetCurrentChild(string userId)
        {
            // A null or empty id leaves the previous child in place. An id that is unknown or that
            // belongs to a non-child user is also ignored.
            if (string.IsNullOrEmpty(userId))
            {
                return;
            }

            Calrorio.DataConnection.Model.User user = DatabaseTables.userProvider.GetUser(userId);
            if (user is Child)
            {
                currentChild = user;
            }
        }

        public void OnLogout()
        {
            currentChild = null;
            DatabaseTables.userProvider.LogOut();
        }

        public void OnDeleteNotificationOwn(StringPresenter idPresenter)
        {
            OnDeleteNotification(idPresenter);
        }

        public void OnDeleteNotificationChild(StringPresenter idPresenter)
        {
            // When no child is selected yet but someone is active, the first child from
            // GetMyChildren becomes the target. With no children, nothing is marked read.
            if (currentChild == null && DatabaseTables.userProvider.GetActiveUser() != null)
            {
                IEnumerable<Child> myChildren = DatabaseTables.userProvider.GetMyChildren();
                if (myChildren != null && myChildren.Count() > 0)
                {
                    SetCurrentChild(myChildren.First().id);
                }
            }
            if (currentChild != null)
            {
                OnDeleteNotification(idPresenter, currentChild.id);
            }
        }

        /// <summary>
        /// An empty childId means the notification belongs to the active user. Otherwise the user
        /// is looked up by that child's id.
        /// </summary>
        private void OnDeleteNotification(StringPresenter idPresenter, string childId = "")
        {
            if (idPresenter == null)
                return;
            string id = idPresenter.GetPropertyValue<string>();
            if (id == null || id == "")
                return;


            DataConnection.Model.User user = null;
            if (childId == "")
            {
                user = DatabaseTables.userProvider.GetActiveUser();
            }
            else
            {
                user = DatabaseTables.userProvider.GetUser(childId);
            }
            if (user == null)
            {
                return;
            }

            // Two id prefixes mark notifications that LocalNotifications keeps per user. Any other
            // id is treated as a row in notificationTable.
            if (id.StartsWith(LocalNotifications.appNotificationNCPrefix))
            {
                LocalNotifications.ReadNoChildNotification(user.id);
            }
            else if (id.StartsWith(LocalNotifications.appNotificationRSPrefix))
            {
                LocalNotifications.ReadReadStreakNotification(user.id);
            }
            else
            {
                // Read is used only when the resolved user is the same object that GetLoggedInUser
                // returns. A child's notification goes through ReadChild with the child's id
                // instead.
                if (user == DatabaseTables.userProvider.GetLoggedInUser())
                {
                    DatabaseTables.notificationTable.Read(id);
                }
                else
                {
                    DatabaseTables.notificationTable.ReadChild(id, user.id);
                }
            }

            // On mobile with tab 2 active, the Notifications screen is reopened. Everywhere else
            // the Dashboard screen is reopened.
            int tabIndex = PresenterNavigator.GetActivePresenterScreen().GetActiveTab();
            if (App.UI.Mobile.IsMobile() && tabIndex == 2) //aka notifications tab
            {
                PresenterNavigator._OpenScreen("Notifications");
            }
            else
            {
                PresenterNavigator._OpenScreen("Dashboard");
            }
        }

        public void OpenNotification(StringPresenter linkPresenter)
        {
            if (linkPresenter == null)
                return;
            string link = linkPresenter.GetPropertyValue<string>();
            if (link == null || link == "")
                return;

            if (link.StartsWith("book://"))
            {
                link = link.Replace("book://", "");
                link = link.Trim();

                if (link == "")
                {
                    return;
                }
                Book book = DatabaseTables.bookTable.GetById(link);
                if (book == null)
                {
                    return;
                }

                QueryParamList queryParamList = new QueryParamList();
                queryParamList.AddParam("BookDetails", "bookId", book.id);
                PresenterNavigator._OpenScreen("BookDetails", queryParamList);
            }
        }

        public void OnManageSubscriptionsIos()
        {
            // Acts only when Query.OnIos reports iOS, and then opens a fixed store URL for
            // managing subscriptions.
            if (Query.OnIos())
            {
                Application.OpenURL("itms-apps://buy.itunes.apple.com/WebObjects/MZFinance.woa/wa/DirectAction/manageSubscriptions");
            }
        }
    }
}

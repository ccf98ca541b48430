/*
 * Hooks for the library screen. They choose the start tab when submitting to the dashboard, record
 * which users have been seen today, hold back the welcome screen until lazy loading finishes, and
 * toggle a child's favourite flag on a book. The daily record lives in PlayerPrefs as JSON under
 * welcome_users. Favourites are saved through bookUserDataTable in the current translation
 * language.
 */
using System.Collections.Generic;
using UnityEngine;
using Calrorio.DataConnection.Model;
using Calrorio.DataConnection.LocalDb;
using Calrorio.App.UI.Screens;
using System;
using static Calrorio.DataConnection.Presenter.Helpers;

namespace Calrorio.DataConnection.Presenter.CustomScripts
{
    using Book = Calrorio.DataConnection.Model.Book; // a bare Book here would be the reader (Calrorio.Book)
    public class Library : MonoBehaviour
    {
        /// <summary>
        /// JSON shape stored under welcome_users: the day as yyyy-MM-dd, and the user ids recorded
        /// on that day.
        /// </summary>
        [Serializable]
        public class Welcome
        {
            public List<string> usersIds = new List<string>();
            public string dataTime = "";
        }

        public void OnSubmitToDashboard(SubmitController submitController)
        {
            if (DatabaseTables.userProvider.GetActiveUser() == null)
            {
                submitController.activeTabIndex = 1;
            }
            else
            {
                submitController.activeTabIndex = 0;
            }
        }

        public void CheckTodayWelcome()
        {
            LocalNotifications.CheckNoChild();
            LocalNotifications.CheckReadStreak();
            Calrorio.DataConnection.Model.User user = DatabaseTables.userProvider.GetActiveUser();
            // "-" stands for no active user, so a visit without a profile is recorded too.
            string userId = (user == null) ? "-" : user.id;
            Welcome data = new Welcome();
            if (PlayerPrefs.HasKey("welcome_users"))
            {
                data = JsonUtility.FromJson<Welcome>(PlayerPrefs.GetString("welcome_users"));
            }
            DateTime now = Query.GetNow();
            string today_dateTime = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0, 0).ToString("yyyy-MM-dd");
            // An empty day becomes the date of a default DateTime, which is earlier than any real
            // day, so the list is reset just below.
            if (data.dataTime == "")
                data.dataTime = new DateTime().ToString("yyyy-MM-dd");
            // yyyy-MM-dd strings sort in the same order as the days they name. A negative
            // comparison therefore means the stored day is before today, and the id list starts
            // again. Within the same day, ids build up without duplicates.
            if (String.Compare(data.dataTime, today_dateTime, StringComparison.OrdinalIgnoreCase) < 0)
            {
                data.dataTime = today_dateTime;
                data.usersIds.Clear();
            }
            if (!data.usersIds.Contains(userId))
                data.usersIds.Add(userId);
            PlayerPrefs.SetString("welcome_users", JsonUtility.ToJson(data));
            PlayerPrefs.Save();
        }

        private void OpenWelcomeScreen()
        {
            // Without a LazyLoader, the welcome screen opens at once. While lazy items are still
            // pending, the method re-invokes itself by name every 0.2 seconds until the queue is
            // empty.
            if (LazyLoader.Instance == null)
            {
                PresenterNavigator._OpenScreen("Welcome");
                return;
            }
            if (LazyLoader.Instance.lazyLoadItems.Count > 0)
            {
                Invoke("OpenWelcomeScreen", 0.2f);
                return;
            }
            PresenterNavigator._OpenScreen("Welcome");
        }

        public void SwapFavourite(GameObject bookIdPresenterGo)
        {
            // The null-conditional skips GetComponent when no GameObject is passed. The presenter
            // on the GameObject supplies the book id.
            StringPresenter bookIdPresenter = bookIdPresenterGo?.GetComponent<StringPresenter>();
            if (bookIdPresenter == null)
                return;
            string bookId = bookIdPresenter.GetPropertyValue<string>();
            if (bookId == null || bookId == "")
                return;

            Book mBook = DatabaseTables.bookTable.GetById(bookId, TranslationManager.GetLang());

            if (mBook == null)
                return;

            User user = DatabaseTables.userProvider.GetActiveUser();
            Child child = user as Child;

            // Only an active Child gets a favourite. Adults, teachers and the no-user case do
            // nothing.
            if (child != null)
            {
                BookUserData budInstance = DatabaseTables.bookUserDataTable.SelectItem(d => d.bookId == mBook.id && d.userId == child.id);

                if (budInstance == null)
                {
                    budInstance = new BookUserData();
                    budInstance.bookId = mBook.id;
                    budInstance.userId = user.id;
                }
                else
                {
                    // An existing record is edited through the object returned by Copy, and the
                    // change reaches the table only through Save.
                    budInstance = budInstance.Copy();
                }
                // A null favourite counts as false, so the first toggle on a new record sets it to
                // true.
                budInstance.favourite = !(budInstance.favourite ?? false);

                DatabaseTables.bookUserDataTable.Save(budInstance, TranslationManager.GetLang());
            }
        }
    }
}

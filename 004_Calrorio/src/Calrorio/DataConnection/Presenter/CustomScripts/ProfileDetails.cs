/*
 * Holds the child profile being viewed and the screen and tab to return to, in static properties
 * shared across screens, and sets them through public instance methods.
 */
using Calrorio.DataConnection.LocalDb;
using Calrorio.DataConnection.Model;
using UnityEngine;

namespace Calrorio.DataConnection.Presenter.CustomScripts
{
    public class ProfileDetails : MonoBehaviour
    {
        public static User currentChild { get; private set; } = null;
        public static string returnScreen { get; private set; } = "";
        public static int returnTab { get; private set; } = -1;

        public void SetCurrentChild(StringPresenter stringParam)
        {
            string userId = stringParam.GetPropertyValue<string>();
            // An id that does not resolve to a Child leaves the previously selected child in
            // place.
            if(userId != null)
            {
                var user = DatabaseTables.userProvider.GetUser(userId);
                if(user is Child child)
                {
                    currentChild = user;
                }
            }
        }

        public void SetReturnScreen(string screen)
        {
            returnScreen = screen;
        }

        public void SetReturnTab(int tab)
        {
            returnTab = tab;
        }

        public void ShowWhenActiveUserIsChild(GameObject target)
        {
            var activeUser = DatabaseTables.userProvider.GetActiveUser();
            // Only ever activates the target; it never hides it for other users.
            if(activeUser is Child && target != null)
            {
                target.SetActive(true);
            }
        }
    }
}

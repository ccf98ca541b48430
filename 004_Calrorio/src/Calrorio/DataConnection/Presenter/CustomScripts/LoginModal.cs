/*
 * Rewrites one entry of a StateRedirectPresenter's redirect list so that a child who logs in goes
 * to ProfileSelector when the profile is incomplete, and to Library otherwise.
 */
using UnityEngine;
using Calrorio.DataConnection.LocalDb;
using Calrorio.DataConnection.Model;

namespace Calrorio.DataConnection.Presenter.CustomScripts
{
    public class LoginModal : MonoBehaviour
    {
        /// <summary>
        /// Index of the redirectScreens entry to overwrite.
        /// </summary>
        public int childState = 0;

        public void ApplyReturnChild(StateRedirectPresenter stateRedirectPresenter)
        {
            if(stateRedirectPresenter == null)
            {
                return;
            }
            if(stateRedirectPresenter.redirectScreens == null)
            {
                return;
            }
            // Guards the index: with childState 2, the list needs at least 3 entries.
            if(stateRedirectPresenter.redirectScreens.Count < childState + 1)
            {
                return;
            }
            // For a non-child active user, the redirect list is left as it was.
            if(DatabaseTables.userProvider.GetActiveUser() is Child child)
            {
                string toScreen = "";
                // A missing avatar, an avatar with an empty id, a null topic list or an empty
                // topic list each send the child to ProfileSelector.
                if(child.avatar == null)
                {
                    toScreen = "ProfileSelector";
                }
                else if(child.avatar.id == "")
                {
                    toScreen = "ProfileSelector";
                }
                if(child.interestedTopics == null)
                {
                    toScreen = "ProfileSelector";
                }
                else if(child.interestedTopics.Length == 0)
                {
                    toScreen = "ProfileSelector";
                }
                if(toScreen == "")
                {
                    toScreen = "Library";
                }
                Debug.Log("LoginModal toScreen:" + toScreen);
                stateRedirectPresenter.redirectScreens[childState] = toScreen;
            }
        }
    }
}

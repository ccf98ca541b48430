/*
 * Switches the active profile from a dropdown, with a parental gate in front of any move away from
 * a child profile. In the gated case the target id is stored, and the switch finishes in
 * OnParentalFinished once the gate reports success. In the ungated case the switch happens at
 * once. In both cases a child goes to ProfileSelector's first screen, and any other user goes to
 * tab 0 of Library or Dashboard.
 */
using UnityEngine;
using Calrorio.DataConnection.Model;
using Calrorio.DataConnection.LocalDb;
using Calrorio.App.UI.Screens;

namespace Calrorio.DataConnection.Presenter.CustomScripts
{
    public class DropdownProfile : MonoBehaviour
    {
        /// <summary>
        /// Target of a pending gated switch; empty means none. It keeps its value after use.
        /// </summary>
        private string parentalTargetUserId = "";
        public void SwitchUser(StringPresenter idPresenter)
        {
            if (idPresenter == null)
                return;
            string id = idPresenter.GetPropertyValue<string>();
            if (id == null || id == "")
                return;

            DataConnection.Model.User nextUser = DatabaseTables.userProvider.GetUser(id);
            DataConnection.Model.User activeUser = DatabaseTables.userProvider.GetActiveUser();
            if (nextUser == null)
                return;

            // Reselecting the same child skips the gate, as does switching away from an adult or
            // teacher.
            if ((activeUser is Child) && nextUser.id != activeUser.id)
            {
                //Parent gating for leaving a child profile
                ParentalGate.ClearEventFinished();
                // Finish handlers registered earlier are cleared, then this component's callback
                // is added.
                ParentalGate.AddEventFinished(OnParentalFinished);
                parentalTargetUserId = nextUser.id;
                PresenterNavigator._OpenScreen("ParentalGate", null);
                return;
            }

            SwitchUser(nextUser.id);

            if (nextUser is Child)
            {
                ProfileSelector.ProcessLoggedInFirstScreen();
            }
            else
            {
                PresenterNavigator._OpenScreen("Library", null, 0);
            }
        }

        private void OnParentalFinished(bool success)
        {
            // A failed gate leaves the child profile active. On success the stored id is switched
            // to, and the new active user decides which screen opens.
            if (!success)
                return;

            if (parentalTargetUserId != "")
            {
                SwitchUser(parentalTargetUserId);
                if (DatabaseTables.userProvider.GetActiveUser() is Child)
                {
                    ProfileSelector.ProcessLoggedInFirstScreen();
                }
                else
                {
                    PresenterNavigator._OpenScreen("Dashboard", null, 0);
                }
            }
        }

        private void SwitchUser(string id)
        {
            DatabaseTables.userProvider.SwitchUser(id);
        }

        /// <summary>
        /// Deactivates the ancestor named parentName, as found by Helpers.FindParentWithName. An
        /// empty name, or no match, does nothing.
        /// </summary>
        public void HideParent(string parentName)
        {
            if (parentName == "" || parentName == null)
                return;
            GameObject foundParent = Helpers.FindParentWithName(parentName, transform);
            if (foundParent != null)
                foundParent.SetActive(false);
        }
    }
}

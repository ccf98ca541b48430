/*
 * Keeps a static record of a chosen child profile, separate from Dashboard.currentChild. A UI
 * presenter supplies the user id.
 */
using UnityEngine;
using Calrorio.DataConnection.Model;
using Calrorio.DataConnection.LocalDb;
using Calrorio.App.UI.Screens;

namespace Calrorio.DataConnection.Presenter.CustomScripts
{
    public class DeleteChild : MonoBehaviour
    {

        public static DataConnection.Model.User currentChild {
            get;
            private set;
        }

        public void SetCurrentChild(StringPresenter stringParam){
            string id = stringParam.GetPropertyValue<string>();
            if(id == null)
                return;
            
            Calrorio.DataConnection.Model.User nextChild = DatabaseTables.userProvider.GetUser(id);
            
            // The id of a non-child user, or an unknown id, leaves the previous selection
            // untouched.
            if (nextChild is Child)
            {
                currentChild = nextChild;
            }
        }
    }
}

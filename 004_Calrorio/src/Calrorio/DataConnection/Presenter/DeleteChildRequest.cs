/*
 * Runs the deletion of a child profile as an IProcess. OnDelete converts the delete result into a
 * success or error ProcessResponseCode and passes it to the processEnded callback. OnSuccess then
 * clears the dashboard's current child and reopens the Dashboard screen.
 */
using Calrorio.DataConnection.LocalDb;
using Calrorio.DataConnection.Presenter.CustomScripts;
using System;

namespace Calrorio.DataConnection.Presenter {
    public class DeleteChildRequest : UIModel, IProcess {

        public Action<UIModel, ProcessResponseCode> processEnded {
            get { return GetBinding<Action<UIModel, ProcessResponseCode>>("processEnded"); }
            set { SetBinding<Action<UIModel, ProcessResponseCode>>("processEnded", value); }
        }

        public void OnSuccess(ProcessResponseCode responseCode) {
            // The current child is cleared before navigating, so the Dashboard opens with no child
            // selected.
            Dashboard.currentChild = null;
            PresenterNavigator._OpenScreen("Dashboard");
        }

        public void OnError(ProcessResponseCode responseCode) {
        }

        public void OnDelete(Calrorio.DataConnection.LocalDb.DeleteState deleteState, long? errorCode) {
            // Any DeleteState except Error is reported as success.
            if (deleteState !=  Calrorio.DataConnection.LocalDb.DeleteState.Error)
            {
                processEnded?.Invoke(this, ProcessResponses.GetCode(EProcessResponseCode.SuccessDeleteChild));
            }
            else
            {
                // The server errorCode is attached to the error response; nothing happens when
                // processEnded is unset.
                processEnded?.Invoke(this, ProcessResponses.GetCode(EProcessResponseCode.ErrorDeleteChild).ApplyServerErrorCode(errorCode));
            }
        }
    }
}

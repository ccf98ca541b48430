/*
 * Reports the outcome of saving a child's details. OnSave maps the saved state and server code to
 * a response code for processEnded, and OnSuccess opens the Dashboard. Unlike the adult save, the
 * success code has a single variant.
 */
using Calrorio.DataConnection.LocalDb;
using System;
using static Calrorio.DataConnection.LocalDb.DatabaseTables;

namespace Calrorio.DataConnection.Presenter
{
    public class SaveChildRequest : UIModel, IProcess
    {
        public Action<UIModel, ProcessResponseCode> processEnded
        {
            get => this.GetBinding<Action<UIModel, ProcessResponseCode>>("processEnded");
            set => this.SetBinding("processEnded", value);
        }
        
        public void OnSuccess(ProcessResponseCode responseCode)
        {
            PresenterNavigator._OpenScreen("Dashboard");
        }

        public void OnError(ProcessResponseCode responseCode)
        {
        }

        public void OnSave(SavedState savedState, long? errorCode)
        {
            // Any state other than Error counts as success.
            if (savedState != SavedState.Error)
            {
                processEnded?.Invoke(this, ProcessResponses.GetCode(EProcessResponseCode.SuccessSaveChild));
                return;
            }

            // 409 maps to the birth-year field code and 422 to the name field code. Any other
            // value, null included, gives ErrorSaveChild, so a 400 yields ErrorSaveChild.
            switch (errorCode)
            {
                case 409:
                    processEnded?.Invoke(this, ProcessResponses.GetCode(EProcessResponseCode.ErrorSaveChildFieldBirthYear).ApplyServerErrorCode(errorCode));
                    break;

                case 422:
                    processEnded?.Invoke(this, ProcessResponses.GetCode(EProcessResponseCode.ErrorSaveChildFieldName).ApplyServerErrorCode(errorCode));
                    break;
                
                default:
                    processEnded?.Invoke(this, ProcessResponses.GetCode(EProcessResponseCode.ErrorSaveChild).ApplyServerErrorCode(errorCode));
                    break;
            }
        }
    }
}

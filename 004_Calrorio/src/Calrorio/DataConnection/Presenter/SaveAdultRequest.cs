/*
 * Reports the outcome of saving an adult's details. OnSave picks a success code by the isPassword
 * field, or an error code by server code, and passes it to processEnded. OnSuccess opens the
 * Dashboard.
 */
using Calrorio.DataConnection.LocalDb;
using System;
using static Calrorio.DataConnection.LocalDb.DatabaseTables;

namespace Calrorio.DataConnection.Presenter
{
    public class SaveAdultRequest : UIModel, IProcess
    {
        /// <summary>
        /// Must be set before OnSave runs, since it picks SuccessSaveAdultPassword over
        /// SuccessSaveAdult; it does not affect error codes.
        /// </summary>
        public bool isPassword;
        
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
            if (savedState != SavedState.Error)
            {
                if (isPassword)
                {
                    processEnded?.Invoke(this, ProcessResponses.GetCode(EProcessResponseCode.SuccessSaveAdultPassword));
                }
                else
                {
                    processEnded?.Invoke(this, ProcessResponses.GetCode(EProcessResponseCode.SuccessSaveAdult));
                }
                
                return;
            }

            // 400 maps to the password-mismatch code and 422 to the field-name code; any other
            // value, including null, gives ErrorSaveAdult. For example, a 409 yields
            // ErrorSaveAdult.
            switch (errorCode)
            {
                case 400:
                    processEnded?.Invoke(this, ProcessResponses.GetCode(EProcessResponseCode.ErrorSaveAdultPasswordMismatch).ApplyServerErrorCode(errorCode));
                    break;
                case 422:
                    processEnded?.Invoke(this, ProcessResponses.GetCode(EProcessResponseCode.ErrorSaveAdultFieldName).ApplyServerErrorCode(errorCode));
                    break;
                default:
                    processEnded?.Invoke(this, ProcessResponses.GetCode(EProcessResponseCode.ErrorSaveAdult).ApplyServerErrorCode(errorCode));
                    break;
            }
        }
    }
}

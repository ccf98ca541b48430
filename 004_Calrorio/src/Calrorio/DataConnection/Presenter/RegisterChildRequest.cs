/*
 * Reports the outcome of registering a child. OnRegister maps the state and server code to a
 * response code for processEnded. OnSuccess reopens the AddChild screen, and OnError shows a
 * translated message only for code 409.
 */
using Calrorio.DataConnection.LocalDb;
using System;
using static Calrorio.DataConnection.LocalDb.DatabaseTables;

namespace Calrorio.DataConnection.Presenter
{
    public class RegisterChildRequest : UIModel, IProcess
    {
        public Action<UIModel, ProcessResponseCode> processEnded
        {
            get => this.GetBinding<Action<UIModel, ProcessResponseCode>>("processEnded");
            set => this.SetBinding("processEnded", value);
        }
        
        public void OnSuccess(ProcessResponseCode responseCode)
        {
            PresenterNavigator._OpenScreen("AddChild");
        }

        public void OnError(ProcessResponseCode responseCode)
        {
            switch (responseCode.ServerErrorCode)
            {
                case 409:
                    ServerError.Set(TranslationManager._GetTranslation("reg_child_already_exists"), ServerError.ErrorType.RegistrationChild);
                    break;
            }
        }

        public void OnRegister(RegisteredState registeredState, long? errorCode)
        {
            // Any state other than Error counts as success.
            if (registeredState != RegisteredState.Error)
            {
                processEnded?.Invoke(this, ProcessResponses.GetCode(EProcessResponseCode.SuccessRegChild));
                return;
            }

            // Only 422 gets its own field-name code; every other code, including a null errorCode,
            // gives ErrorRegChild. For example, a 409 maps to ErrorRegChild here.
            switch (errorCode)
            {
                case 422:
                    processEnded?.Invoke(this, ProcessResponses.GetCode(EProcessResponseCode.ErrorRegChildFieldName).ApplyServerErrorCode(errorCode));
                    break;

                default:
                    processEnded?.Invoke(this, ProcessResponses.GetCode(EProcessResponseCode.ErrorRegChild).ApplyServerErrorCode(errorCode));
                    break;
            }
        }
    }
}

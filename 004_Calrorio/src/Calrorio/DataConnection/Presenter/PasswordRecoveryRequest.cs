/*
 * Reports the outcome of a password recovery request. OnRecovery turns the recovery state into a
 * success or error response code for processEnded. OnSuccess sends the user to the Login screen,
 * and OnError picks a translated message by server error code.
 */
using Calrorio.DataConnection.LocalDb;
using System;
using static Calrorio.DataConnection.LocalDb.DatabaseTables;

namespace Calrorio.DataConnection.Presenter
{
    public class PasswordRecoveryRequest : UIModel, IProcess
    {
        public Action<UIModel, ProcessResponseCode> processEnded
        {
            get => this.GetBinding<Action<UIModel, ProcessResponseCode>>("processEnded");
            set => this.SetBinding("processEnded", value);
        }
        
        public void OnSuccess(ProcessResponseCode responseCode)
        {
            PresenterNavigator._OpenScreen("Login");
        }

        public void OnError(ProcessResponseCode responseCode)
        {
            // Only codes 405 and 429 set a message, using pwd_recovery_failed and
            // too_many_requests; any other code leaves ServerError untouched.
            switch (responseCode.ServerErrorCode)
            {
                case 405:
                    ServerError.Set(TranslationManager._GetTranslation("pwd_recovery_failed"), ServerError.ErrorType.ResetPassword);
                    break;
                case 429:
                    ServerError.Set(TranslationManager._GetTranslation("too_many_requests"), ServerError.ErrorType.ResetPassword);
                    break;
            }
        }

        public void OnRecovery(RecoveryState recoveryState, long? errorCode)
        {
            // Any state other than Error counts as success.
            if (recoveryState != RecoveryState.Error)
            {
                processEnded?.Invoke(this, ProcessResponses.GetCode(EProcessResponseCode.SuccessPasswordRecovery));
                return;
            }

            processEnded?.Invoke(this, ProcessResponses.GetCode(EProcessResponseCode.ErrorPasswordRecovery).ApplyServerErrorCode(errorCode));
        }
    }
}

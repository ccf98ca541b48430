/*
 * Carries the outcome of a login by code back to the screen. OnLogin turns the login state into a
 * success or error response code and hands it to the processEnded callback if one is bound.
 * OnSuccess and OnError react to those codes by opening the profile selector or by setting a
 * translated server error.
 */
using Calrorio.DataConnection.LocalDb;
using Calrorio.DataConnection.Model;
using System;
using static Calrorio.DataConnection.LocalDb.DatabaseTables;

namespace Calrorio.DataConnection.Presenter
{
    public class LoginCodeRequest : UIModel, IProcess
    {
        public Action<UIModel, ProcessResponseCode> processEnded
        {
            get => this.GetBinding<Action<UIModel, ProcessResponseCode>>("processEnded");
            set => this.SetBinding("processEnded", value);
        }
        
        public void OnSuccess(ProcessResponseCode responseCode)
        {
            User u = userProvider.GetLoggedInUser();
            if (u == null)
                return;

            // Only a Child, Teacher or Adult user is sent to ProfileSelector; any other user type
            // stays on the current screen.
            if (u is Child || u is Teacher || u is Adult)
            {
                    PresenterNavigator._OpenScreen("ProfileSelector");
            }
        }

        public void OnError(ProcessResponseCode responseCode)
        {
            ServerError.Set(TranslationManager._GetTranslation("student_code_not_correct"), ServerError.ErrorType.LoginCode);
        }

        public void OnLogin(LoginState loginState, long? errorCode)
        {
            // Any state other than Error counts as success.
            if (loginState != LoginState.Error)
            {
                processEnded?.Invoke(this, ProcessResponses.GetCode(EProcessResponseCode.SuccessLoginCode));
                return;
            }

            processEnded?.Invoke(this, ProcessResponses.GetCode(EProcessResponseCode.ErrorLoginCode).ApplyServerErrorCode(errorCode));
        }
    }
}

/*
 * OnLogin maps the login state to SuccessLogin or to ErrorLogin, which carries the server error
 * code, and passes the result to processEnded if a callback is bound. OnSuccess and OnError then
 * navigate or set the login_error message.
 */
using Calrorio.DataConnection.LocalDb;
using Calrorio.DataConnection.Model;
using System;
using static Calrorio.DataConnection.LocalDb.DatabaseTables;

namespace Calrorio.DataConnection.Presenter
{
    /// <summary>
    /// Handles the result of a login request, in the same way as <see cref="LoginCodeRequest"/>
    /// but with its own message and outcome codes.
    /// </summary>
    public class LoginRequest : UIModel, IProcess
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

            // Only Child, Teacher and Adult users reach ProfileSelector; a null logged-in user
            // ends the method before any navigation.
            if (u is Child || u is Teacher || u is Adult)
            {
                PresenterNavigator._OpenScreen("ProfileSelector");
            }
        }

        public void OnError(ProcessResponseCode responseCode)
        {
            // The message ignores responseCode, so every error code shows the same text.
            ServerError.Set(TranslationManager._GetTranslation("login_error"), ServerError.ErrorType.Login);
        }

        public void OnLogin(LoginState loginState, long? errorCode)
        {
            if (loginState != LoginState.Error)
            {
                processEnded?.Invoke(this, ProcessResponses.GetCode(EProcessResponseCode.SuccessLogin));
                return;
            }

            processEnded?.Invoke(this, ProcessResponses.GetCode(EProcessResponseCode.ErrorLogin).ApplyServerErrorCode(errorCode));
        }
    }
}

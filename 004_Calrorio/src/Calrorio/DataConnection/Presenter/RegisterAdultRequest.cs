/*
 * Registers an adult and then logs them in. On success, OnRegister starts a login with the sent
 * username and password, and OnLogin turns the login result into the response code for
 * processEnded. OnSuccess opens AddChild for a logged-in Child, Teacher or Adult, and OnError
 * shows a message only for code 409.
 */
using Calrorio.DataConnection.LocalDb;
using Calrorio.DataConnection.Model;
using System;
using static Calrorio.DataConnection.LocalDb.DatabaseTables;

namespace Calrorio.DataConnection.Presenter
{
    public class RegisterAdultRequest : UIModel, IProcess
    {
        public Action<UIModel, ProcessResponseCode> processEnded
        {
            get => this.GetBinding<Action<UIModel, ProcessResponseCode>>("processEnded");
            set => this.SetBinding("processEnded", value);
        }
        
        /// <summary>
        /// sentUser and sentPassword must be set before OnRegister reports success, since that
        /// branch reads sentUser.username and sentPassword for the login call.
        /// </summary>
        public User sentUser;
        public string sentPassword;
        
        public void OnSuccess(ProcessResponseCode responseCode)
        {
            User u = userProvider.GetLoggedInUser();
            if (u == null)
                return;

            if (u is Child || u is Teacher || u is Adult)
            {
                PresenterNavigator._OpenScreen("AddChild");
            }
        }

        public void OnError(ProcessResponseCode responseCode)
        {
            switch (responseCode.ServerErrorCode)
            {
                case 409:
                    ServerError.Set(TranslationManager._GetTranslation("registration_email_error"), ServerError.ErrorType.RegistrationAdult);
                    break;
            }
        }

        public void OnRegister(RegisteredState registeredState, long? errorCode)
        {
            if (registeredState != RegisteredState.Error)
            {
                userProvider.Login(OnLogin, sentUser.username, sentPassword);
                return;
            }

            // A failed registration skips the login step and reports ErrorRegAdult with the server
            // code.
            processEnded?.Invoke(this, ProcessResponses.GetCode(EProcessResponseCode.ErrorRegAdult).ApplyServerErrorCode(errorCode));
        }
        
        public void OnLogin(LoginState loginState, long? errorCode)
        {
            if (loginState != LoginState.Error)
            {
                processEnded?.Invoke(this, ProcessResponses.GetCode(EProcessResponseCode.SuccessRegAdult));
                return;
            }

            // A null errorCode matches no case and falls to the default. For example, 422 gives
            // ErrorRegAdultFieldName, while 500 or null gives ErrorRegAdult.
            switch (errorCode)
            {
                case 422:
                    processEnded?.Invoke(this, ProcessResponses.GetCode(EProcessResponseCode.ErrorRegAdultFieldName).ApplyServerErrorCode(errorCode));
                    break;

                default:
                    processEnded?.Invoke(this, ProcessResponses.GetCode(EProcessResponseCode.ErrorRegAdult).ApplyServerErrorCode(errorCode));
                    break;
            }
        }
    }
}

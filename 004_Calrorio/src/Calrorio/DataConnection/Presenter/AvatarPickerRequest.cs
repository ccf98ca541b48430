/*
 * Runs the avatar picking step as an IProcess whose outcome goes out through the processEnded
 * callback binding. OnAvatarPick turns the save result into a success or error ProcessResponseCode
 * and invokes the callback. OnSuccess then navigates according to pickerType.
 */
using Calrorio.DataConnection.LocalDb;
using Calrorio.DataConnection.Presenter.CustomScripts;
using System;

namespace Calrorio.DataConnection.Presenter
{
    public class AvatarPickerRequest : UIModel, IProcess
    {
        public Action<UIModel, ProcessResponseCode> processEnded {
            get { return GetBinding<Action<UIModel, ProcessResponseCode>>("processEnded"); }
            set { SetBinding<Action<UIModel, ProcessResponseCode>>("processEnded", value); }
        }

        /// <summary>
        /// This is a plain field, not a binding; when never assigned it holds Onboarding, the
        /// enum's first value.
        /// </summary>
        public AvatarPickerRequest.PickerType pickerType;
        public enum PickerType
        {
            Onboarding,
            Dashboard,
        }

        /// <summary>
        /// Dashboard reopens the Dashboard screen, while Onboarding moves ProfileSelector on from
        /// the AvatarPickerReg step.
        /// </summary>
        public void OnSuccess(ProcessResponseCode responseCode)
        {
            if (pickerType == PickerType.Dashboard)
            {
                PresenterNavigator._OpenScreen("Dashboard");
            }
            else if (pickerType == PickerType.Onboarding)
            {
                ProfileSelector.ProcessNextScreen(ProfileSelector.ScreenOrder.AvatarPickerReg);
            }
        }

        public void OnError(ProcessResponseCode responseCode)
        {
        }

        public void OnAvatarPick(Calrorio.DataConnection.LocalDb.SavedState savedState, long? errorCode)
        {
            // Every state other than SavedState.Error counts as a successful pick.
            if (savedState != Calrorio.DataConnection.LocalDb.SavedState.Error)
            {
                processEnded?.Invoke(this, ProcessResponses.GetCode(EProcessResponseCode.SuccessAvatarPick));
            }
            else
            {
                // The error response also carries errorCode through ApplyServerErrorCode, and
                // nothing is invoked when processEnded is unset.
                processEnded?.Invoke(this, ProcessResponses.GetCode(EProcessResponseCode.ErrorAvatarPick).ApplyServerErrorCode(errorCode));
            }
        }
    }
}

/*
 * Turns the result of a trial-start call into a process response code for the UI and, on success,
 * reopens the screen that is currently active.
 */
using System;
using static Calrorio.DataConnection.Presenter.ProcessResponses;
using Calrorio.DataConnection.Model;
using Calrorio.DataConnection.Presenter.CustomScripts;
using Calrorio.DataConnection.LocalDb;

namespace Calrorio.DataConnection.Presenter {
    public class StartTrialRequest : UIModel, IProcess {

        public Action<UIModel, ProcessResponseCode> processEnded {
            get => GetBinding<Action<UIModel, ProcessResponseCode>>("processEnded");
            set => SetBinding("processEnded", value);
        }
                
        public void OnSuccess(ProcessResponseCode responseCode) {
            // Reopens the active screen by its GameObject name, so a screen must be active when
            // this runs.
            PresenterNavigator._OpenScreen(PresenterNavigator.GetActivePresenterScreen().gameObject.name);
        }

        public void OnError(ProcessResponseCode responseCode) {
        }

        public void OnStartTrial(TrialStartState trialStartState, ErrorCode? errorCode) {
            // Every state other than TrialStartState.Error is reported as success, and errorCode
            // is not passed on in either case.
            if (trialStartState == TrialStartState.Error) {        // If TrialStartState.Error, error message is shown
                this.processEnded?.Invoke(this, ProcessResponses.GetCode(EProcessResponseCode.ErrorStartTrial));
            } else {                                // If TrialStartState.Succeeded, screen changes
                this.processEnded?.Invoke(this, ProcessResponses.GetCode(EProcessResponseCode.SuccessStartTrial));
            }
        }
    }

}

/*
 * Reports the outcome of sending lexile results. OnSaveLexile maps any state other than Error to
 * SuccessSendLexileResults, and an error to ErrorSendLexileResults carrying the server code, then
 * passes it to processEnded if a callback is bound.
 */
using Calrorio.DataConnection.LocalDb;
using System;

namespace Calrorio.DataConnection.Presenter
{
    public class SendLexileResultsRequest : UIModel, IProcess
    {
        public Action<UIModel, ProcessResponseCode> processEnded
        {
            get => this.GetBinding<Action<UIModel, ProcessResponseCode>>("processEnded");
            set => this.SetBinding("processEnded", value);
        }
        
        public void OnSuccess(ProcessResponseCode responseCode)
        {
        }

        public void OnError(ProcessResponseCode responseCode)
        {
        }

        public void OnSaveLexile(SavedState savedState, long? errorCode)
        {
            if (savedState != SavedState.Error)
            {
                processEnded?.Invoke(this, ProcessResponses.GetCode(EProcessResponseCode.SuccessSendLexileResults));
                return;
            }

            // The errorCode is applied whatever its value; no code gets a special response here.
            processEnded?.Invoke(this, ProcessResponses.GetCode(EProcessResponseCode.ErrorSendLexileResults).ApplyServerErrorCode(errorCode));
        }
    }
}

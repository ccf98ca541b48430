/*
 * Holds preset replies for process result codes and hands out translated copies of them. A
 * ProcessResponses asset registers itself as the static instance when it is constructed. GetCode
 * looks a code up in the asset's serialized list and returns a new ProcessResponseCode whose texts
 * pass through TranslationManager. A caller can therefore adjust the copy, for example with
 * ApplyServerErrorCode, without touching the asset. The copy's resultModalName and flags decide
 * which result modal ProcessSubmit opens and which of its buttons show.
 */
using System.Linq;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.UI;


namespace Calrorio.DataConnection.Presenter
{
    [System.Serializable]
    public class ProcessResponseCode
    {
        public EProcessResponseCode responseCode;
        public string resultModalName = "";
        public string header = "";
        public string message = "";
        public string closeButtonText = "close";
        public string notNowText = "";
        public string tryAgainText = "";
        public bool showResultModal = true;
        public bool showResultCloseButton = true;
        public bool showResultCloseIcon = true;
        public bool showResultTryAgain = false;
        public long[] skipResultModalOnServerErrorCodes = new long[] { };

        public bool IsSuccess
        {
            get
            {
                // Compares the numeric enum value, so anything from 200 up to 399 counts as
                // success: 200 and 399 do, 400 does not.
                return (int)responseCode >= 200 && (int)responseCode < 400;
            }
        }
        public bool IsError
        {
            get
            {
                return responseCode >= EProcessResponseCode.Error;
            }
        }

        public long? ServerErrorCode { get; set; }

        /// <summary>
        /// Records the server code and hides the result modal when that code is in the skip list.
        /// With a list of {42}, passing 42 sets showResultModal to false, while 41 or null leaves
        /// it unchanged. It returns the same object so the call can be chained onto GetCode.
        /// </summary>
        public ProcessResponseCode ApplyServerErrorCode(long? serverErrorCode)
        {
            this.ServerErrorCode = serverErrorCode;

            if (skipResultModalOnServerErrorCodes != null &&
                    serverErrorCode.HasValue && skipResultModalOnServerErrorCodes.Contains(serverErrorCode.Value))
            {
                showResultModal = false;
            }

            return this;
        }
    }

    /// <summary>
    /// A Scriptable Object for storing preset responses to commonly used codes.
    /// These are consumed by <see cref="PresenterProcess"/>.
    /// </summary>
    [CreateAssetMenu(fileName = "ProcessResponses", menuName = "CalroRio/Process Responses", order = 3)]
    public class ProcessResponses : ScriptableObject
    {
        private static ProcessResponses instance;

        [ReorderableList]
        [SerializeField]
        private ProcessResponseCode[] codes = new ProcessResponseCode[] { };

        public ProcessResponses()
        {
            if (instance == null)
            {
                instance = this;
                return;
            }
        }

        public void Init()
        {
        }


        public static ProcessResponseCode GetCode(EProcessResponseCode responseCode)
        {
            ProcessResponseCode c = null;

            if(instance == null)
            {
                return c;
            }

            // The first preset with a matching code wins, so any duplicates later in the list are
            // ignored.
            ProcessResponseCode c2 = instance.codes.Where(code => code.responseCode == responseCode).FirstOrDefault();

            if(c2 != null)
            {
                // The text fields are translated here. The resultModalName is copied as is, and
                // the skip array is shared with the preset rather than copied.
                c = new ProcessResponseCode()
                {
                    responseCode = c2.responseCode,
                    resultModalName = c2.resultModalName,
                    header = TranslationManager._GetTranslation(c2.header),
                    message = TranslationManager._GetTranslation(c2.message),
                    closeButtonText = TranslationManager._GetTranslation(c2.closeButtonText),
                    showResultModal = c2.showResultModal,
                    showResultCloseButton = c2.showResultCloseButton,
                    showResultCloseIcon = c2.showResultCloseIcon,
                    tryAgainText = TranslationManager._GetTranslation(c2.tryAgainText),
                    notNowText = TranslationManager._GetTranslation(c2.notNowText),
                    showResultTryAgain = c2.showResultTryAgain,
                    skipResultModalOnServerErrorCodes = c2.skipResultModalOnServerErrorCodes,
                    ServerErrorCode = c2.ServerErrorCode
                };
            }
            else
            {
                // Without a preset, the copy keeps the field defaults: empty texts, an
                // untranslated close label, and an empty resultModalName, which PresenterProcess
                // resolves to its main result modal.
                c = new ProcessResponseCode()
                {
                    responseCode = responseCode,
                };
            }

            return c;
        }
    }
}

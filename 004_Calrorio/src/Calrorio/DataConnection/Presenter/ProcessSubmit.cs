/*
 * Runs a named query when its button is clicked or OnSubmit is called, and routes the outcome to
 * modals and events. OnSubmit gathers parameters from components on paramSources that implement
 * IPresenterParamSource. It then opens the process modal, adds OnProcessEnded as the processEnded
 * parameter and hands everything to PresenterSourceManager. When the query reports back,
 * OnProcessEnded closes the process modal. It then either shows a result modal whose buttons fire
 * processSuccess or processError, or fires those events at once.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using NaughtyAttributes;
using System;
using System.Collections.Generic;

namespace Calrorio.DataConnection.Presenter
{
    /// <summary>
    /// A process entry point.  This ties a <see cref="ProcessModal"/> and <see cref="ProcessResultModal"/> together with a
    /// <see cref="PresenterQueryProperty"/>.
    /// </summary>
    public class ProcessSubmit : MonoBehaviour
    {
        [Header("Leave this field empty to use default process modal")]
        public string processModalName = "";

        [Space()]
        [Header("Only the selected query will run. Param sources will be ignored if it contains other queries.")]
        public PresenterQueryProperty requestQuery;

        [ReorderableList]
        public List<GameObject> paramSources = new List<GameObject>();
        /// <summary>
        /// Rebuilt from paramSources on every OnSubmit.
        /// </summary>
        private List<Presenter> presenterParamSources = new List<Presenter>();
        private List<PresenterController> presenterControllerParamSources = new List<PresenterController>();

        [Space()]
        public UnityEvent<UIModel> processSuccess;
        [Space()]
        public UnityEvent<UIModel> processError;

        private Button button;

        private void Start()
        {
            button = GetComponent<Button>();
            if (button != null)
            {
                // Only a Button on this same object is wired. Without one, OnSubmit must be called
                // from elsewhere, such as the result modal's try-again button.
                button.onClick.AddListener(OnSubmit);
            }
        }

        public void OnSubmit()
        {
            // Without a query or a method name, nothing runs and no modal opens.
            if (requestQuery == null) { return; }
            if (string.IsNullOrEmpty(requestQuery.method)) { return; }

            QueryParamList qList = new QueryParamList();

            // Clearing stops repeated submits, such as a try-again, from adding the same sources
            // twice.
            presenterParamSources.Clear();
            presenterControllerParamSources.Clear();

            foreach (GameObject paramSource in paramSources)
            {
                Presenter[] presenterSources = paramSource.GetComponents<Presenter>();
                foreach(Presenter p in presenterSources)
                {
                    // The interface is matched by name through reflection, and only matching
                    // components are cast and asked for parameters below.
                    if(p.GetType().GetInterface(typeof(IPresenterParamSource).Name) != null)
                    {
                        presenterParamSources.Add(p);
                    }
                }

                PresenterController[] presenterControllerSources = paramSource.GetComponents<PresenterController>();
                foreach (PresenterController p in presenterControllerSources)
                {
                    if (p.GetType().GetInterface(typeof(IPresenterParamSource).Name) != null)
                    {
                        presenterControllerParamSources.Add(p);
                    }
                }

            }

            foreach(Presenter source in presenterParamSources)
            {
                Debug.Log("Trying Presenter: " + source);
                if (source != null)
                {
                    qList.AddParam((IPresenterParamSource)source);
                    Debug.Log("Presenter OK: " + source);
                }
            }

            foreach (PresenterController source in presenterControllerParamSources)
            {
                Debug.Log("Trying Presenter: " + source);
                if (source != null)
                {
                    qList.AddParam((IPresenterParamSource)source);
                    Debug.Log("Presenter OK: " + source);
                }
            }

            // The process modal opens before the query starts and stays open until OnProcessEnded
            // closes it.
            ProcessModal pModal = PresenterProcess.GetProcessModalByName(processModalName);
            if (pModal != null)
            {
                pModal.Open();
            }

            Action<UIModel, ProcessResponseCode> onProcessEnded = OnProcessEnded;
            // Registers the callback under the key processEnded for this method, so the query can
            // report its model and response code back to OnProcessEnded.
            qList.AddParam(requestQuery.method, "processEnded", onProcessEnded);

            PresenterSourceManager.RunQuery(requestQuery.method, qList.GetParams(requestQuery.method));
        }

        public void OnProcessEnded(UIModel model, ProcessResponseCode code)
        {
            ProcessModal pModal = PresenterProcess.GetProcessModalByName(processModalName);
            ProcessResultModal rModal = PresenterProcess.GetProcessResultModalByName(code.resultModalName);
            // Collects the handlers to run once the outcome is acknowledged. It is handed to the
            // result modal, or invoked directly when no modal is shown.
            UnityEvent<UIModel> eventToInvokeBeforeModalClosed = new UnityEvent<UIModel>();
            IProcess p;

            if (code.IsSuccess)
            {
                eventToInvokeBeforeModalClosed.AddListener((UIModel m) => {
                    processSuccess?.Invoke(m);
                    // A model that implements IProcess is also told of the outcome, after the
                    // inspector event has run.
                    p = m as IProcess;
                    if(p != null)
                    {
                        p.OnSuccess(code);
                    }
                });
            }
            if (code.IsError)
            {
                eventToInvokeBeforeModalClosed.AddListener((UIModel m) => { 
                    processError?.Invoke(m);
                    p = m as IProcess;
                    if (p != null)
                    {
                        p.OnError(code);
                    }
                });
            }

            // A code that is neither success nor error leaves the process modal open and runs no
            // handler.
            if (code.IsSuccess || code.IsError)
            {
                if (pModal != null)
                {
                    pModal.Close();
                }

                if (code.showResultModal)
                {
                    rModal.ApplyCode(model, code, this, eventToInvokeBeforeModalClosed);
                    // The result modal is opened as a screen under its game object's name, after
                    // its texts and buttons are set.
                    PresenterNavigator._OpenScreen(rModal.gameObject.name, null, -1);
                    return;
                }
                else
                {
                    eventToInvokeBeforeModalClosed?.Invoke(model);
                    return;
                }
            }
            
        }
    }
}

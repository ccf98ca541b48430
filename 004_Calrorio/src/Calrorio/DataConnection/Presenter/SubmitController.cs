/*
 * Button component that gathers query parameters from the objects it lists and opens a target
 * screen with them. Awake hooks Submit to a Button on the same object. Submit runs beforeSend
 * first, then collects each Presenter and PresenterController on the listed objects that
 * implements IPresenterParamSource, adds their parameters to one QueryParamList and passes that
 * list, with the screen and tab index, to PresenterNavigator.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using NaughtyAttributes;
using UnityEngine.Events;

namespace Calrorio.DataConnection.Presenter
{
    [AddComponentMenu("Presenter Controllers/Submit Button")]
    public class SubmitController : MonoBehaviour
    {
        [ReorderableList]
        public List<GameObject> paramSources = new List<GameObject>();

        /// <summary>
        /// These lists are cleared and refilled on every Submit, so changes to paramSources since
        /// the last press are picked up.
        /// </summary>
        private List<Presenter> presenterParamSources = new List<Presenter>();
        private List<PresenterController> presenterControllerParamSources = new List<PresenterController>();

        public string screen;
        public int activeTabIndex;

        public UnityEvent beforeSend;

        private Button button;

        // make button in scene load default button component
        public void Awake()
        {
            button = GetComponent<Button>();
            // If this object has no Button, nothing is wired up, and Submit runs only when it is
            // called from elsewhere.
            if (button != null)
            {
                button.onClick.AddListener(Submit);
            }
        }

        public void Submit()
        {
            // This runs before the screen check, so a listener can still set screen and
            // activeTabIndex, as DashboardBack.ApplyBackScreen can.
            beforeSend?.Invoke();

            if (screen == null || screen == "")
            {

                return;
            }
            QueryParamList queryParamList = new QueryParamList();

            presenterParamSources.Clear();
            presenterControllerParamSources.Clear();
            foreach ( var go in paramSources)
            {
                var presenterSources = go.GetComponents<Presenter>();
                foreach( var presenterSource in presenterSources )
                {
                    // Only components that implement the parameter-source interface are kept; the
                    // other components on the same object are ignored.
                    if(presenterSource.GetType().GetInterface(typeof(IPresenterParamSource).Name) != null)
                    {
                        presenterParamSources.Add(presenterSource);
                    }
                }
                var presenterControllerSources = go.GetComponents<PresenterController>();
                foreach (var presenterControllerSource in presenterControllerSources)
                {
                    if (presenterControllerSource.GetType().GetInterface(typeof(IPresenterParamSource).Name) != null)
                    {
                        presenterControllerParamSources.Add(presenterControllerSource);
                    }
                }

            }
            // Presenters are added before controllers, so QueryParamList receives them in that
            // order.
            foreach ( var presenter in presenterParamSources)
            {
                Debug.Log("Trying Presenter: " + presenter);
                if ( presenter != null)
                {
                    queryParamList.AddParam((IPresenterParamSource)presenter);
                    Debug.Log("Presenter OK: " + presenter);
                }
            }
            foreach (var presenter in presenterControllerParamSources)
            {
                Debug.Log("Trying Presenter: " + presenter);
                if (presenter != null)
                {
                    queryParamList.AddParam((IPresenterParamSource)presenter);
                    Debug.Log("Presenter OK: " + presenter);
                }
            }

            PresenterNavigator._OpenScreen(screen, queryParamList, activeTabIndex);
        }

    }
}

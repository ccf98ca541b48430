using UnityEngine;
using UnityEngine.UI;

using Calrorio.DataConnection.Model;
using Calrorio.DataConnection.Presenter;

namespace Calrorio.App.UI
{
    public class SearchTypeFilterItem : MonoBehaviour
    {
        public SubmitController submit;
        public string type;

        /// <summary>
        /// Sets the search type from this toggle's state and reruns the search; turning the toggle
        /// off clears the type filter.
        /// </summary>
        public void SetSearchFilterType()
        {
            // Check if this is the active presenter screen, other
            // We are going to try to select the toggle when it's selectively unselected for the "all" option.
            if (PresenterNavigator.GetActivePresenterScreen().name != "Search")
            {
                return;
            }

            if (GetComponent<Toggle>().isOn == true)
            {
                Search.selectedType = type;
            }
            else
            {
                Search.selectedType = null;
            }

            if (submit != null)
            {
                submit.Submit();
            }
        }
    }
}

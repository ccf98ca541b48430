/*
 * Presenter controller that turns the selected toggles under it into a list of ids and supplies
 * that list as a query parameter. GetSelectedIds reads the string value of the ToggleIdPresenter
 * on each selected toggle, and GetParams wraps the result under the configured method and
 * parameter name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio.DataConnection.Presenter
{
    public class ToggleGroupController : PresenterController, IPresenterParamSource
    {
        //parameter to query
        public PresenterParamProperty param;

        /// <summary>
        /// If this object has a ToggleGroup, only the group's active toggles are read; otherwise
        /// each Toggle on this object or its children is checked. Toggles without a
        /// ToggleIdPresenter are skipped.
        /// </summary>
        public List<string> GetSelectedIds()
        {
            ToggleGroup group = GetComponent<ToggleGroup>();
            List<string> list = new List<string>();
            if (group != null)
            {
                foreach (Toggle toggle in group.ActiveToggles())
                {
                    if (toggle.isOn)
                    {
                        ToggleIdPresenter toggleId = toggle.GetComponent<ToggleIdPresenter>();
                        if (toggleId != null)
                            list.Add(toggleId.GetPropertyValue<string>());
                    }
                }
            }
            else
            {
                Toggle[] toggles = base.GetComponentsInChildren<Toggle>();
                // Finding no toggles at all gives null, while toggles that are all off give an
                // empty list; the group branch never returns null.
                if (toggles.Length == 0)
                {
                    return null;
                }
                foreach (Toggle toggle in toggles)
                {
                    if (toggle.isOn)
                    {
                        ToggleIdPresenter toggleId = toggle.GetComponent<ToggleIdPresenter>();
                        if (toggleId != null)
                            list.Add(toggleId.GetPropertyValue<string>());
                    }
                }
            }

            return list;

        }
        public KeyValuePair<string, Dictionary<string, object>> GetParams()
        {
            if (param.queryMethodName == "")
            {
                return default(KeyValuePair<string, Dictionary<string, object>>);
            }
            if (param.paramName == "")
            {
                return default(KeyValuePair<string, Dictionary<string, object>>);
            }

            // This can be null, and a null is passed on unchanged as the parameter value.
            List<string> selectedIds = GetSelectedIds();


            string key = param.queryMethodName;
            Dictionary<string, object> value = new Dictionary<string, object>
            {
                { param.paramName, selectedIds }
            };
            KeyValuePair<string, Dictionary<string, object>> result = new KeyValuePair<string, Dictionary<string, object>>(key, value);
            Debug.Log("Added Param: " + result.Key + " - " + param.paramName + " : " + result.Value[param.paramName]);
            return result;
        }

    }
}

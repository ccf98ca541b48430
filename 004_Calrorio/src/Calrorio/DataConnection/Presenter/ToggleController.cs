/*
 * Presenter controller that supplies whether a Toggle on its own object is on, as a boxed bool
 * query parameter keyed by the configured method and parameter name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio.DataConnection.Presenter
{
    public class ToggleController : PresenterController, IPresenterParamSource
    {
        //parameter to query
        public PresenterParamProperty param;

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
            // The state is read when parameters are gathered. Example: method filter, parameter
            // onlyNew and a toggle that is on give key filter with {onlyNew: true}. If the object
            // has no Toggle, the default pair is returned.
            Toggle toggle = GetComponent<Toggle>();
            if (toggle == null)
            {
                return default(KeyValuePair<string, Dictionary<string, object>>);
            }

            string key = param.queryMethodName;
            Dictionary<string, object> value = new Dictionary<string, object>
            {
                { param.paramName, toggle.isOn }
            };
            KeyValuePair<string, Dictionary<string, object>> result = new KeyValuePair<string, Dictionary<string, object>>(key, value);
            Debug.Log("Added Param: " + result.Key + " - " + param.paramName + " : " + result.Value[param.paramName]);
            return result;
        }

    }
}

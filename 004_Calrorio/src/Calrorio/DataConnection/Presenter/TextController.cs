/*
 * Presenter controller that supplies the current text of a Text component on its own object as a
 * query parameter, keyed by the configured query method and parameter name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio.DataConnection.Presenter
{
    public class TextController : PresenterController, IPresenterParamSource
    {
        //parameter to query
        public PresenterParamProperty param;

        public KeyValuePair<string, Dictionary<string, object>> GetParams()
        {
            // An empty method name or parameter name means there is no parameter: the default pair
            // has a null key and a null dictionary.
            if (param.queryMethodName == "")
            {
                return default(KeyValuePair<string, Dictionary<string, object>>);
            }
            if (param.paramName == "")
            {
                return default(KeyValuePair<string, Dictionary<string, object>>);
            }

            // The text is read when the method is called, so the parameter carries whatever the
            // label shows at that moment; if the object has no Text component, the default pair is
            // returned.
            Text text = GetComponent<Text>();
            if (text == null)
            {
                return default(KeyValuePair<string, Dictionary<string, object>>);
            }

            string key = param.queryMethodName;
            Dictionary<string, object> value = new Dictionary<string, object>
            {
                { param.paramName, text.text }
            };
            KeyValuePair<string, Dictionary<string, object>> result = new KeyValuePair<string, Dictionary<string, object>>(key, value);
            Debug.Log("Added Param: " + result.Key + " - " + param.paramName + " : " + result.Value[param.paramName]);
            return result;
        }
    }
}

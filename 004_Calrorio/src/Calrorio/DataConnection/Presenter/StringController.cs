/*
 * Presenter controller that supplies its serialized string value as a query parameter, keyed by
 * the configured query method and parameter name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Calrorio.DataConnection.Presenter
{
    public class StringController : PresenterController, IPresenterParamSource
    {
        public string value = "";

        //parameter to query
        public PresenterParamProperty param;

        /// <summary>
        /// If either name is empty, the method returns the default pair, with a null key and a null
        /// dictionary. Example: method search, parameter q and value abc give key search with {q:
        /// abc}.
        /// </summary>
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
            string key = param.queryMethodName;
            Dictionary<string, object> value = new Dictionary<string, object>
            {
                { param.paramName, this.value }
            };
            KeyValuePair<string, Dictionary<string, object>> result = new KeyValuePair<string, Dictionary<string, object>>(key, value);
            Debug.Log("Added Param: " + result.Key + " - " + param.paramName + " : " + result.Value[param.paramName]);
            return result;
        }
    }
}

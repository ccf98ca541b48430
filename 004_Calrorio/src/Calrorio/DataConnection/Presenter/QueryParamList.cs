/*
 * Collects parameters per query method name. An outer dictionary keyed by method name holds an
 * inner dictionary that maps parameter names to values. Values are added one at a time or taken
 * from an IPresenterParamSource, and read back by method name or by method and parameter name.
 */
using System.Collections.Generic;

namespace Calrorio.DataConnection.Presenter {

    public class QueryParamList {

        public Dictionary<string, Dictionary<string, object>> parametersByQuery { get; private set; } = new Dictionary<string, Dictionary<string, object>>();

        public void Clear() {
            parametersByQuery.Clear();
        }

        public void AddParam(string queryMethodName, string paramName, System.Object paramValue) {

            if (!parametersByQuery.ContainsKey(queryMethodName)) {
                parametersByQuery.Add(queryMethodName, new Dictionary<string, object>());
            }

            if (!parametersByQuery[queryMethodName].ContainsKey(paramName)) {
                parametersByQuery[queryMethodName].Add(paramName, null);
            }
            // Setting a name that already exists overwrites it, so the last value wins.
            parametersByQuery[queryMethodName][paramName] = paramValue;
        }

        public void AddParam(IPresenterParamSource paramSource) {

            var param = paramSource.GetParams();

            // A default pair, with a null key and a null value, means the source has nothing to
            // add.
            if (param.Equals(default(KeyValuePair<string, Dictionary<string, object>>))) {
                return;
            }

            if (param.Value != null) {
                foreach (var p in param.Value) {
                    AddParam(param.Key, p.Key, p.Value);
                }
            }
        }

        public Dictionary<string, object> GetParams(string queryMethodName) {
            if (parametersByQuery.ContainsKey(queryMethodName)) {
                // Returns the stored inner dictionary itself, so changes made to it show up here
                // too.
                return parametersByQuery[queryMethodName];
            }
            return null;
        }

        /// <summary>
        /// Null is returned for a missing entry and also for a stored null value, and callers
        /// cannot tell the two apart.
        /// </summary>
        public System.Object GetParam(string queryMethodName, string paramName) {
            if (parametersByQuery.ContainsKey(queryMethodName)) {
                if (parametersByQuery[queryMethodName].ContainsKey(paramName)) {
                    return parametersByQuery[queryMethodName][paramName];
                }

                return null;
            }
            return null;
        }
    }
}

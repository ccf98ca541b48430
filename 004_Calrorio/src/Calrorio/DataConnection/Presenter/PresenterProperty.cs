/*
 * Serializable settings records: one names the query method and parameter that a controller feeds,
 * and the other describes a bound field with its list depth and state.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Calrorio.DataConnection.Presenter
{
    [Serializable]
    public class PresenterParamProperty
    {
        public string queryMethodName;
        public string paramName;
    }

    [Serializable]
    public class PresenterPropertyProperty
    {
        public string queryMethodName = "";

        public string fieldName = "";

        public int listDepth;

        public int state;

        /// <summary>
        /// Example: method GetBooks, depth 1, field title and state 2 give
        /// "[PresenterPropertyProperty] [GetBooks] ListDepth:1 Field:title State:2".
        /// </summary>
        public override string ToString()
        {
            return string.Concat(new object[]
            {
                "[PresenterPropertyProperty] [",
                this.queryMethodName,
                "] ListDepth:",
                this.listDepth,
                " Field:",
                this.fieldName,
                " State:",
                this.state.ToString()
            });
        }
    }
}

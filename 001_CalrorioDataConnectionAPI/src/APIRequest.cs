/*
 * Describes one call to the backend: verb, path, body, callbacks and a priority that orders it in
 * the handler's queue. Requests sort by priority, lower first, and ties are broken by hash code.
 */
using Calrorio.DataConnection.Model;
using System;
using System.Collections.Generic;

namespace Calrorio.DataConnection.API
{
    class APIRequest : IComparer<APIRequest>, IComparable
    {
        public RequestType type;
        /// <summary>
        /// Lower priority sorts first, e.g. 1 before 5; equal priorities, the usual case with the
        /// int.MaxValue default, are ordered by hash code.
        /// </summary>
        public int Compare(APIRequest one, APIRequest other)
        {
            if (one.priority == other.priority)
            {
                return one.GetHashCode().CompareTo(other.GetHashCode());
            }
            else
            {
                return one.priority.CompareTo(other.priority);
            }
        }

        public int CompareTo(object obj)
        {
            if (obj is APIRequest other)
            {
                return Compare(this, other);
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Defaults to the literal text null, which is what a POST or PUT sent without setting a
        /// body uploads.
        /// </summary>
        public string body = "null";
        public int priority = int.MaxValue; // For now we do not need to actually use this but in future if needed this should work properly


        public string path = "";
        public string query = "";

        public ApiCallback apiCallback = (response) => { };

        public ErrorMessage errorCallback = (string message, ErrorCode code) => { };

        public static readonly string LANGUEGEQUERY = "locale";
        public static readonly string LATESTUPDATEQUERY = "latestupdate";
    }
}

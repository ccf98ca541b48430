/*
 * Wraps a list of NewAssignmentNotificationWatch entries in a serializable container.
 */
using System;
using System.Collections.Generic;

namespace Calrorio.DataConnection.Presenter.CustomScripts
{
    [Serializable()]
    public class ChildrenReceivedAssignment
    {
        /// <summary>
        /// Initialized empty, so a new instance starts with no items.
        /// </summary>
        public List<NewAssignmentNotificationWatch> items = new List<NewAssignmentNotificationWatch>();
    }
}

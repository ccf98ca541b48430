/*
 * Serializable record of one assignment notification, with equality over four of its five fields.
 */
using System;
using UnityEngine;
using Calrorio.DataConnection.Model;
using Calrorio.DataConnection.LocalDb;
using Calrorio.App.UI.Screens;

namespace Calrorio.DataConnection.Presenter.CustomScripts
{
    [Serializable]
    public class NewAssignmentNotificationWatch : IEquatable<NewAssignmentNotificationWatch>
    {
        public string assigner;
        public string createdTime;
        public string title;
        public string childID;
        public string link;

        /// <summary>
        /// link is left out, so watches that differ only in link count as equal. This also governs
        /// List.Contains and IndexOf, which use IEquatable.
        /// </summary>
        public bool Equals(NewAssignmentNotificationWatch other)
        {
            return assigner == other.assigner && createdTime == other.createdTime && title == other.title && childID == other.childID;
        }

    }
}

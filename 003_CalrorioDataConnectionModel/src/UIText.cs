/*
 * Database item carrying one string value for interface text.
 */
using System;
using UnityEngine;
namespace Calrorio.DataConnection.Model
{
    [Serializable]
    public class UIText : DatabaseItem
    {
        public string value;
    }
}

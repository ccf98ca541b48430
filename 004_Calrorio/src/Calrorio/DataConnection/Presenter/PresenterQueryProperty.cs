/*
 * Serializable pair of strings naming a query method and a model.
 */
using System;
using UnityEngine;

namespace Calrorio.DataConnection.Presenter
{
    [Serializable]
    public class PresenterQueryProperty
    {
        public string method;
        public string model;
    }
}

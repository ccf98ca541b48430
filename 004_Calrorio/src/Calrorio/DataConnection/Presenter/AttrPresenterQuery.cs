/*
 * Marks a method as a presenter query and lists the parameter names it accepts, none by default.
 */
using System;

namespace Calrorio.DataConnection.Presenter
{
    [AttributeUsage(AttributeTargets.Method)]
    public class AttrPresenterQuery : Attribute
    {
        public string[] acceptedParams = new string[] { };
    }
}

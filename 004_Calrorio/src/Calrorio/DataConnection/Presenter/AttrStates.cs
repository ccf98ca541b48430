/*
 * Property attribute that holds a list of state names and prints them as a numbered list; the
 * names can be set directly or filled in from an enum type.
 */
using System;
using System.Linq;

namespace Calrorio.DataConnection.Presenter
{
    [AttributeUsage(AttributeTargets.Property)]
    public class AttrStates : Attribute
    {
        public string[] states = new string[] { };
        private Type _enumType;
        public Type enumType 
        { 
            get 
            {
                return _enumType;
            } 
            set 
            { 
                _enumType = value;
                // Setting the enum type replaces any states set earlier with that enum's member
                // names.
                states = Enum.GetNames(_enumType);
            }
        }

        public override string ToString()
        {
            // Example: states Off and On print as a header line followed by "0: Off" and "1: On";
            // the number is the position in the list, not the enum value.
            return "Available states:\n" + String.Join("\n", states.Select((d, i) => i + ": " + d));
        }
    }
}

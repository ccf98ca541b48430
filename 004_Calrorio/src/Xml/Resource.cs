/*
 * Describes an asset by name, path, numeric type and size, with a list of named settings stored as
 * Variable entries. Every lookup and setter goes through GetVariable, which adds an empty setting
 * when no name matches. Typed access converts through Variable.Get and Variable.Set.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Calrorio;

namespace Xml
{
    [System.Serializable]
    [XmlRoot("resource")]
    public class Resource
    {
		public string guid = "";    
        public string name = "";
        public string path = "";
        public int type = 0;
        public float size = 0;
        public List<Variable> settings = new List<Variable>();

        public ResourceType Type { get { return (ResourceType)type; } }

        public Resource()
        {
			guid = System.Guid.NewGuid().ToString();
        }

        public bool HasVariable(string aName)
        {
            foreach (Variable setting in settings)
            {
                if (setting.name == aName)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the first setting with that name; otherwise it creates, adds and returns an
        /// empty one, so a read can grow settings and never yields null.
        /// </summary>
        public Variable GetVariable(string aName)
        {
            foreach (Variable setting in settings)
            {
                if (setting.name == aName)
                {
                    return setting;
                }
            }

            Variable var = CreateVariable(aName);
            var.name = aName;
            return var;
        }

        public Variable CreateVariable(string aName)
        {
            Variable var = new Variable();
            var.name = aName;
            settings.Add(var);
            return var;
        }

        public T GetVariable<T>(string aName)
        {            
            Variable var = GetVariable(aName);
            if (var == null)
            {
                return default(T);
            }
            return var.Get<T>();
        }

        /// <summary>
        /// Writes aValue straight into the field, without the tab escaping that Variable.Set
        /// applies.
        /// </summary>
        public void SetVariable(string aName, string aValue)
        {
            Variable var = GetVariable(aName);
            if (var == null)
            {
                var = CreateVariable(aName);
            }
            var.value = aValue;
        }

        /// <summary>
        /// Stores aValue through Variable.Set, as invariant-culture text or as #RRGGBBAA for a
        /// Color.
        /// </summary>
        public void SetVariable<T>(string aName, T aValue) where T : struct
        {
            Variable var = GetVariable(aName);
            if (var == null)
            {
                var = CreateVariable(aName);
            }
            var.Set(aValue);
        }

    }
}

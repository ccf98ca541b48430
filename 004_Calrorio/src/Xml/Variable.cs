/*
 * Stores one named setting as text in two XML attributes and converts it to and from typed values.
 * Set writes colors as #RRGGBBAA hex and other values in invariant culture, and it escapes tab
 * characters as <[TAB]>. Get reverses these steps and returns default(T) when conversion fails.
 */
using System;
using System.Linq;
using System.Xml.Serialization;

using UnityEngine;
using System.Globalization;
using Calrorio;

namespace Xml
{
    [System.Serializable]
    public class Variable
    {

        [XmlAttribute("name")]
        public string name = "";

        [XmlAttribute("value")]
        public string value = "";

        public void Copy(Variable aVar)
        {
            name = aVar.name;
            value = aVar.value;
        }

        /// <summary>
        /// Tabs become the &lt;[TAB]&gt; marker so they survive inside the attribute, and
        /// Get&lt;string&gt; turns them back.
        /// </summary>
        public void Set(string aValue)
        {
            string converted = aValue.ToString();
            char tab = Convert.ToChar(9);
            converted = converted.Replace(tab.ToString(), "<[TAB]>");
            value = converted;
        }

        public void Set<T>(T aValue)
        {
            try
            {
                if (typeof(T) == typeof(Color))
                {
                    Color c = (Color)Convert.ChangeType(aValue, typeof(T));
                    value = "#" + ColorUtility.ToHtmlStringRGBA(c);
                }
                else
                {
                    if (typeof(T) == typeof(string))
                    {
                        string converted = Convert.ToString(aValue, CultureInfo.InvariantCulture);
                        char tab = Convert.ToChar(9);
                        converted = converted.Replace(tab.ToString(), "<[TAB]>");
                        value = converted;
                    }
                    else
                    {
                        value = Convert.ToString(aValue, CultureInfo.InvariantCulture);
                    }
                }
            }
            catch
            {
                // The failure is reported to the Log when one exists and always to the Unity
                // console, and value keeps its previous text.
                if (Log.Instance != null)
                {
                    Log.Instance.AddEntry("Can't set variable value with type: " + typeof(T), name);
                }
                Debug.LogError("Can't set value with type: " + typeof(T));
            }
        }

        public T Get<T>()
        {
			try {				
				if (typeof(T) == typeof(float)) {
					// Commas become dots so text written with a comma decimal separator still
					// parses; this also rewrites the stored value.
					if (value.Contains(',')) {
						value = value.Replace(',', '.');
					}					
				}
				if (typeof(T) == typeof(Color)) {
					Color c;
					ColorUtility.TryParseHtmlString(value, out c);
					return (T)Convert.ChangeType(c, typeof(T), CultureInfo.InvariantCulture);
				} else {
                    if (typeof(T) == typeof(string))
                    {
                        char tab = Convert.ToChar(9);
                        string converted = value.Replace("<[TAB]>", tab.ToString());
                        return (T)Convert.ChangeType(converted, typeof(T), CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
                    }
				}
			} catch {
				// Any parse or cast failure yields default(T), for example 0 for a float, instead
				// of an exception.
				return default(T);
			}
        }
    }
}

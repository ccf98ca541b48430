/*
 * Field attribute that tags a presenter field with the kind of UI binding it drives and reports
 * which field types that kind accepts. The kind is fixed by the constructor and can only be read
 * afterwards. GetAllowedTypes builds a new array on every call, so a caller may keep or change the
 * array it gets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Calrorio.DataConnection.Presenter
{
    [AttributeUsage(AttributeTargets.Field)]
    public class PresenterPropertyAttribute : PropertyAttribute
    {
        public enum PropertyType
        {
            Text,
            TextState,
            Float,
            Image,
            Visibility,
            Interactable,
            VisibilityState,
            Toggle,
            Enabled,
            List,
            ListItem,
            Action,
            RedirectState,
            Empty,
            SelectCategories,
            Color,
        }
        public PropertyType PType { get; private set; }

        public PresenterPropertyAttribute(PropertyType fieldType)
        {
            PType = fieldType;
        }


        /// <summary>
        /// List, ListItem and Empty have no case here, so they return an empty array, as would any
        /// kind added later without a case.
        /// </summary>
        public Type[] GetAllowedTypes()
        {
            List<Type> result = new List<Type>();
            switch(PType)
            {
                // Text is the only kind that accepts more than one type; for example, an int field
                // passes and a bool field does not.
                case PropertyType.Text:
                    result.Add(typeof(string));
                    result.Add(typeof(int));
                    result.Add(typeof(float));
                    break;
                case PropertyType.Float:
                    result.Add(typeof(float));
                    break;
                // The three state kinds fall through to one shared case, so each of them accepts
                // only int.
                case PropertyType.TextState:
                case PropertyType.VisibilityState:
                case PropertyType.RedirectState:
                    result.Add(typeof(int));
                    break;
                case PropertyType.Visibility:
                case PropertyType.Interactable:
                case PropertyType.Toggle:
                case PropertyType.Enabled:
                    result.Add(typeof(bool));
                    break;
                case PropertyType.Image:
                    result.Add(typeof(DynamicImage));
                    break;
                case PropertyType.Action:
                    result.Add(typeof(Action));
                    break;
                case PropertyType.SelectCategories:
                    result.Add(typeof(SelectSourceCategories));
                    break;
                case PropertyType.Color:
                    result.Add(typeof(Color));
                    break;
            }
            return result.ToArray();
        }
    }
}

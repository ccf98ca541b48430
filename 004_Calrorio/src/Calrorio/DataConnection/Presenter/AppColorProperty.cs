/*
 * Serializable color setting: an empty name yields the default color, opaque white unless changed
 * in the inspector, and any other name is looked up in ColorPalette.
 */
using Calrorio.DataConnection;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio.DataConnection.Presenter
{
    [Serializable]
    public class AppColorProperty
    {
        public string name = "";
        public Color defaultColor = new Color(1, 1, 1, 1);

        public Color GetColor()
        {
            if(name == "")
            {
                return defaultColor;
            }
            return ColorPalette.GetColor(name);
        }
    }
}

/*
 * UnityEvent carrying a Color; marked Serializable so listeners can be assigned in the Inspector.
 */
using System;
using UnityEngine.Events;

namespace HSVPicker
{
    [Serializable]
    public class ColorChangedEvent : UnityEvent<UnityEngine.Color> { }
}

/*
 * UnityEvent that passes three float arguments to its listeners.
 */
using UnityEngine.Events;

namespace HSVPicker
{
    public class HSVChangedEvent : UnityEvent<float, float, float> { };
}

/*
 * On Awake, scales the EventSystem's pixel drag threshold by Screen.dpi relative to 160 without
 * ever lowering it; for example, 5 at 480 dpi becomes 15.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Calrorio.App.UI
{
    public class DragThresholdUtil : MonoBehaviour
    {
        int mDefaultValue = 5;

        void Awake()
        {
            mDefaultValue = EventSystem.current.pixelDragThreshold;
            EventSystem.current.pixelDragThreshold = Mathf.Max(mDefaultValue, (int)(mDefaultValue * Screen.dpi / 160f));
        }
    }

} // namespace

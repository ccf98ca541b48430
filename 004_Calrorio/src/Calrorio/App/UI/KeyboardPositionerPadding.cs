/*
 * Supplies a fixed, inspector-set top padding to KeyboardPositioner through
 * IKeyboardPositionerPadding.
 */
using UnityEngine;

namespace Calrorio.App.UI { 
    public class KeyboardPositionerPadding : MonoBehaviour, IKeyboardPositionerPadding
    {
        public float PaddingTop;

        public float PaddingTopGenerated
        {
            get
            {
                return PaddingTop;
            }
        }
    }
}

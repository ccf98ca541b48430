/*
 * Supplies KeyboardPositioner's top padding: PaddingTopMobile when Mobile.IsMobile() returns true,
 * PaddingTopTablet otherwise. The choice is made on every read, not cached.
 */
using UnityEngine;

namespace Calrorio.App.UI {
    public class KeyboardPositionerPaddingMobile : MonoBehaviour, IKeyboardPositionerPadding {

        public float PaddingTopTablet = 45f;

        public float PaddingTopMobile = 45f;

        public float PaddingTopGenerated
        {
            get
            {
                if (!Mobile.IsMobile())
                {
                    return PaddingTopTablet;
                }
                else
                {
                    return PaddingTopMobile;
                }
            }
        }
    }
}

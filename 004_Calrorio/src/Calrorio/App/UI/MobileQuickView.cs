/*
 * Applies one view to every MobileOverride on this object and below it, including inactive ones,
 * without checking the screen size.
 */
namespace Calrorio.App.UI
{
    using UnityEngine;

    [AddComponentMenu("Mobile Layout/Quick View")]
    public class MobileQuickView : MonoBehaviour
    {
        public QuickViewButton quickViewButton;

        [System.Serializable]
        public class QuickViewButton
        {
        }

        /// <summary>
        /// Unlike MobileLayoutMain, this does not notify IMobileRefreshEvent listeners afterwards.
        /// </summary>
        public void ApplyTabletView()
        {
            var comps = transform.GetComponentsInChildren<MobileOverride>(true);
            foreach(var c in comps)
            {
                c.ApplyTabletView();
            }
        }

        public void ApplyMobileView()
        {
            var comps = transform.GetComponentsInChildren<MobileOverride>(true);
            foreach (var c in comps)
            {
                c.ApplyMobileView();
            }
        }
    }
}

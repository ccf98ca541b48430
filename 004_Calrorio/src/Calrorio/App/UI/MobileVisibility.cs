/*
 * Turns the object on or off for each view from two flags. Capturing a view records whether the
 * object itself is active.
 */
namespace Calrorio.App.UI
{
    using UnityEngine;

    [AddComponentMenu("Mobile Layout/Mobile Visibility")]
    public class MobileVisibility : MobileOverride
    {
        public bool tabletVisibility = true;
        public bool mobileVisibility = true;
        public override void ApplyMobileViewDerived()
        {
            // Deactivating the object also hides its children. MobileLayoutMain and
            // MobileQuickView also search inactive objects, so this component is still reached and
            // can show the object again on the next view switch.
            gameObject.SetActive(mobileVisibility);
        }

        public override void ApplyTabletViewDerived()
        {
            gameObject.SetActive(tabletVisibility);
        }

        public override void CopyToMobileViewDerived()
        {
            // activeSelf is the object's own flag and ignores whether a parent is inactive.
            mobileVisibility = gameObject.activeSelf;
        }

        public override void CopyToTabletViewDerived()
        {
            tabletVisibility = gameObject.activeSelf;
        }
    }
}

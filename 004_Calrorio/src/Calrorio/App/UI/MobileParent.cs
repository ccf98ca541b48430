/*
 * Moves the object under a different parent, and optionally to a given sibling position, depending
 * on the view. Capturing a view records only the current parent, so the order fields are set by
 * hand.
 */
namespace Calrorio.App.UI
{
    using UnityEngine;

    [AddComponentMenu("Mobile Layout/Mobile Parent")]
    public class MobileParent : MobileOverride
    {
        public Transform tabletParent;
        public Transform mobileParent;

        /// <summary>
        /// Any negative value leaves the sibling index as it is after reparenting.
        /// </summary>
        public int tabletOrder = -1;
        public int mobileOrder = -1;

        public override void CopyToTabletViewDerived()
        {
            tabletParent = transform.parent;
        }

        public override void CopyToMobileViewDerived()
        {
            mobileParent = transform.parent;
        }

        public override void ApplyTabletViewDerived()
        {
            if (tabletParent != null)
            {
                // Setting parent keeps the world position, rotation and scale. A null stored
                // parent leaves the object where it is.
                transform.parent = tabletParent;
            }
            if (tabletOrder >= 0)
            {
                transform.SetSiblingIndex(tabletOrder);
            }
        }

        public override void ApplyMobileViewDerived()
        {
            if (mobileParent != null)
            {
                transform.parent = mobileParent;
            }
            if (mobileOrder >= 0)
            {
                transform.SetSiblingIndex(mobileOrder);
            }
        }

    }
}

/*
 * Base class for components that keep a tablet and a mobile version of some settings. Derived
 * classes implement the four Derived methods, which capture current values into a view or apply a
 * stored view. The public wrappers call them and then SetDirty.
 */
namespace Calrorio.App.UI
{
    using UnityEngine;

    public abstract class MobileOverride : MonoBehaviour
    {
        [System.Serializable]
        public class OverrideButton
        {
        }

        public OverrideButton overrideButton;

        public void CopyToTabletView()
        {
            CopyToTabletViewDerived();
            SetDirty();
        }

        public void CopyToMobileView()
        {
            CopyToMobileViewDerived();
            SetDirty();
        }

        public void ApplyTabletView()
        {
            ApplyTabletViewDerived();
            SetDirty();
        }

        public void ApplyMobileView()
        {
            ApplyMobileViewDerived();
            SetDirty();
        }

        /// <summary>
        /// The view is chosen only through Mobile.IsMobile.
        /// </summary>
        public void ApplyByScreenSize()
        {
            if (Mobile.IsMobile())
                ApplyMobileView();
            else
                ApplyTabletView();
        }
        /// <summary>
        /// Unity calls Reset when the component is added or reset in the editor, so a new component
        /// starts with both views equal to the object's current state. The mobile view is captured
        /// first.
        /// </summary>
        public void Reset()
        {
            CopyToMobileView();
            CopyToTabletView();
        }
        protected void SetDirty()
        {
        }

        public abstract void CopyToTabletViewDerived();
        public abstract void CopyToMobileViewDerived();


        public abstract void ApplyTabletViewDerived();
        public abstract void ApplyMobileViewDerived();
    }
}

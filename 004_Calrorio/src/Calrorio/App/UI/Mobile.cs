/*
 * IsMobile always returns false, so ApplyByScreenSize always applies the tablet view.
 */
namespace Calrorio.App.UI
{
    using UnityEngine.EventSystems;
    using UnityEngine;
    public static class Mobile
    {
        public static bool IsMobile()
        {
            return false;
        }
    }
}

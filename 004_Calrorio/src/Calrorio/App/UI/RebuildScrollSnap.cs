/*
 * On a mobile refresh event, resets the assigned SimpleScrollSnap, or skips the call when none is
 * assigned.
 */
using DanielLochner.Assets.SimpleScrollSnap;
using UnityEngine;

namespace Calrorio.App.UI
{
    public class RebuildScrollSnap: MonoBehaviour, IMobileRefreshEvent
    {
        public SimpleScrollSnap thisSlideshow;

        public void OnMobileRefresh()
        {
            thisSlideshow?.ResetSimpleScrollSnap();
        }
    }
}

/*
 * Logs the GameObject's name each time MobileLayoutMain reports that the mobile layout was
 * refreshed.
 */
namespace Calrorio.App.UI
{
    using UnityEngine;

    public class TestDebug : MonoBehaviour, IMobileRefreshEvent
    {
        public void OnMobileRefresh()
        {
            Debug.Log("Mobile Layout refreshed:" + gameObject.name);
        }
    }
}

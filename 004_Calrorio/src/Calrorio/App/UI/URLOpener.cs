/*
 * Passes a mailto: link for the given address to Application.OpenURL.
 */
using UnityEngine;

namespace Calrorio.App.UI
{
    public class URLOpener : MonoBehaviour
    {
        public void OpenEmail(string email)
        {
            Application.OpenURL("mailto:" + email);
        }
    }
}

/*
 * Shows the application version in this object's Text component whenever it is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio.App.UI
{
    public class DisplayVersion : MonoBehaviour
    {
        void OnEnable()
        {
            GetComponent<Text>().text = Application.version;
        }
    }
}

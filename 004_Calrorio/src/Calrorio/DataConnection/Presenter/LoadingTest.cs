/*
 * Spins this UI object around its Z axis every frame, using the RectTransform cached in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

namespace Calrorio.DataConnection.Presenter
{
    public class LoadingTest : MonoBehaviour
    {
        public float speed = 10f;
        RectTransform rectTransform;
        void Start()
        {
            rectTransform = this.transform.GetComponent<RectTransform>();
        }

        void Update()
        {
            if (rectTransform == null)
            {
                return;
            }
            // Multiplying by deltaTime makes speed degrees per second; 10 at 60 fps turns about
            // 0.17 degrees a frame.
            rectTransform.Rotate(new Vector3(0, 0, speed * Time.deltaTime));
        }
    }
}

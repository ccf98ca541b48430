/*
 * Shows selectImage while a pointer is held down on this object and hides it when the pointer is
 * released.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Calrorio.App.UI {
    public class ProfileSelectorSelectButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

        public GameObject selectImage;

        public void OnPointerDown(PointerEventData ped) {
            selectImage.SetActive(true);
        }

        public void OnPointerUp(PointerEventData ped) {
            selectImage.SetActive(false);
        }
    }
}

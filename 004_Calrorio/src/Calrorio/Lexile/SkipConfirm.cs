/*
 * Confirmation dialog for moving past an unanswered question. Its yes button raises the static
 * closedEvent, which FormManager uses to advance.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Calrorio.Lexile
{
    public class SkipConfirm : MonoBehaviour
    {
        [SerializeField] Button yesButton;

        public static UnityEvent closedEvent = new UnityEvent();

        void Start()
        {
            yesButton.onClick.AddListener(delegate
            {
                closedEvent.Invoke();
            });
        }
    }
}

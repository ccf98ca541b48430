/*
 * Maps the space key to the book's pause and resume buttons, checked once per frame.
 */
namespace Calrorio.App.UI
{
    using UnityEngine;
    using UnityEngine.UI;

    public class BookKeyboardControls : MonoBehaviour
    {
        [SerializeField]
        Button mButtonPause;
        [SerializeField]
        Button mButtonResume;

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Space))
            {
                // Only the pause button's state is checked, so the resume button's click handlers
                // run whenever the pause button is hidden or disabled, whatever the resume
                // button's own state.
                if (mButtonPause.isActiveAndEnabled)
                    mButtonPause.onClick.Invoke();
                else
                    mButtonResume.onClick.Invoke();
            }
        }
    }
}

/*
 * Shows one of two child roots depending on the selection. When a Button on the same object is
 * clicked, it raises EventClicked and then marks itself selected. It never deselects itself, so
 * clearing the selection is left to other code through IsSelected.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio.App
{
    public class SelectableButton : MonoBehaviour
    {
        public GameObject mRootDeselected;
        public GameObject mRootSelected;

        public bool IsSelected
        {
            // The selection is read from whether the selected root is active, so a missing
            // selected root always reads as not selected.
            get { return mRootSelected != null && mRootSelected.activeSelf; }
            set
            {
                if (mRootSelected != null)
                    mRootSelected.SetActive(value);
                if (mRootDeselected != null)
                    mRootDeselected.SetActive(!value);
            }
        }

        private Button mButton;
        public event Callback EventClicked;

        public delegate void Callback(SelectableButton aButton);

        void Start()
        {
            mButton = GetComponent<Button>();
            if (mButton != null)
            {
                mButton.onClick.AddListener(OnButtonPressed);
            }
        }

        public void OnButtonPressed()
        {
            // Raised before selecting, so listeners still see the previous selection state.
            EventClicked?.Invoke(this);

            if (!IsSelected)
                IsSelected = true;
        }
    }
}

/*
 * Shows one child user as a selectable tab with separate active and inactive visuals. Load accepts
 * only Child users and writes the name into both labels. The select button, wired in Start, marks
 * the tab selected and raises EventSelected with the user's id. Select only ever sets IsSelected
 * to true; clearing it is done by assigning the property from outside.
 */
using Calrorio.DataConnection.Model;
using Calrorio.DataConnection.Presenter;
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio.App.UI
{
    public class ChildTab : MonoBehaviour
    {
        private bool mIsSelected;

        public GameObject mRootActive;
        public Text mTextNameActive;

        public GameObject mRootInactive;
        public Button mButtonSelect;
        public Text mTextNameInactive;

        public User User { get; private set; }

        public delegate void SelectCallback(string aUserId);
        public event SelectCallback EventSelected;

        /// <summary>
        /// Assigning the property switches the visuals: mRootActive shows when true and
        /// mRootInactive when false. Either root may be unset.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return mIsSelected;
            }
            set
            {
                mIsSelected = value;

                mRootActive?.SetActive(value);
                mRootInactive?.SetActive(!value);
            }
        }

        // Start is called before the first frame update
        void Start()
        {
            mButtonSelect?.onClick.AddListener(Select);
        }

        public void Load(User aUser)
        {
            // Any other User type is ignored, so a previously loaded user and its labels stay in
            // place.
            if (aUser is Child)
            {
                User = aUser;

                if (mTextNameActive != null)
                {
                    mTextNameActive.text = User.GetName();
                }

                if (mTextNameInactive != null)
                {
                    mTextNameInactive.text = User.GetName();
                }
            }
        }

        private void Select()
        {
            // A click on a tab that is already selected, or before Load has accepted a child,
            // raises no event.
            if (IsSelected || User == null)
            {
                return;
            }

            IsSelected = true;
            EventSelected?.Invoke(User.id);
        }
    }
}

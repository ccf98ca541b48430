using UnityEngine;
using UnityEngine.UI;

namespace Calrorio
{

    /// <summary>
    /// Color swatch backed by a Toggle on the same object. Selecting it raises EventColorSelected.
    /// </summary>
    public class ColorSelector : MonoBehaviour
    {

        // Event triggered when color swatch is selected by the user.
        public event Callback EventColorSelected;

        protected Toggle mToggle;
        public Image mImage;

        Color mColor = Color.white;

        /// <summary>
        /// If this swatch can be selected by the user.
        /// </summary>
        public virtual bool Interactable
        {
            // Reports false until a Toggle has been found, either in Start or when this setter is
            // first used.
            get
            {
                if (mToggle != null)
                {
                    return mToggle.interactable;
                }
                return false;
            }
            set
            {
                // Looks the Toggle up here too, so the setter works even before Start has run.
                if (mToggle == null)
                {
                    mToggle = GetComponent<Toggle>();
                }
                if (mToggle != null)
                {
                    mToggle.interactable = value;
                }
            }
        }
        /// <summary>
        /// The color of the swatch.
        /// </summary>
        public virtual Color Color
        {
            get
            {
                return mColor;
            }
            set
            {
                mColor = value;
                // The Image is optional. The color is still stored when there is none.
                if (mImage != null)
                {
                    mImage.color = value;
                }
            }
        }
        /// <summary>
        /// Returns the toggle component of the color swatch.
        /// </summary>
        public virtual Toggle Toggle
        {
            get
            {
                return mToggle;
            }
        }

        protected virtual void Start()
        {
            mToggle = GetComponent<Toggle>();
            if (mToggle != null)
            {
                mToggle.onValueChanged.AddListener(OnToggleClicked);
            }
        }

        /// <summary>
        /// Function called when the Toggle component is clicked.
        /// </summary>
        public virtual void OnToggleClicked(bool aValue)
        {
            // Only the switch to on raises the event, so turning a swatch off in a toggle group
            // gives no selection.
            if (aValue)
            {
                if (EventColorSelected != null)
                {
                    EventColorSelected(this);
                }
            }
        }

        public delegate void Callback(ColorSelector aItem);
    }
}

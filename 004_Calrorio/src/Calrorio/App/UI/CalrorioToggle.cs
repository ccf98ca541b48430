/*
 * A button-driven toggle that shows one of two child roots depending on Value and dims both
 * through their CanvasGroups when it is not interactable. A click flips the value through
 * SetValue, which swaps the roots and raises both the C# event and the serialized UnityEvent.
 * Awake must run before the roots can be dimmed, because it looks up the CanvasGroups.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Calrorio.App.UI
{
    [RequireComponent(typeof(Button))]
    public class CalrorioToggle : MonoBehaviour
    {
        [System.Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public delegate void Callback(CalrorioToggle aToogle, bool aValue);
        public event Callback EventValueChanged;

        Button mButton;

        [SerializeField] protected GameObject mRootNormal;
        protected CanvasGroup mCanvasNormal;
        [SerializeField] protected GameObject mRootActive;
        protected CanvasGroup mCanvasActive;

        [SerializeField] protected bool mStartActive = false;
        public bool mCanToggleOff = false;

        [Range(0, 1)] public float mDisabledAlpha = 0.5f;
        public ToggleEvent onValueChanged;

        // Props

        public bool Value { get; set; }

        public bool Interactable
        {
            get
            {
                if (this.mButton != null)
                {
                    return this.mButton.interactable;
                }
                // Reports false until Awake or the setter has found the Button.
                return false;
            }
            set
            {
                if(mButton == null)
                {
                    mButton = GetComponent<Button>();
                }

                if (this.mButton != null)
                {
                    this.mButton.interactable = value;
                }
                if(this.mCanvasNormal != null)
                {
                    // Both roots get the same alpha, so the hidden one is already dimmed when it
                    // is shown.
                    this.mCanvasNormal.alpha = value ? 1 : this.mDisabledAlpha;
                }
                if(this.mCanvasActive != null)
                {
                    this.mCanvasActive.alpha = value ? 1 : this.mDisabledAlpha;
                }
            }
        }

        void Awake()
        {
            this.mButton = GetComponent<Button>();
            if (this.mButton != null)
            {
                this.mButton.onClick.AddListener(OnClick);
            }

            if(this.mRootNormal != null)
            {
                this.mCanvasNormal = this.mRootNormal.GetComponent<CanvasGroup>();
            }
            if(this.mRootActive)
            {
                this.mCanvasActive = this.mRootActive.GetComponent<CanvasGroup>();
            }
        }

        void Start()
        {
            // The initial state is applied without raising events, so listeners are not told about
            // it.
            if (this.mStartActive == true)
            {
                this.SetValue(true, false);
            }
        }

        void OnClick()
        {
            // An active toggle ignores clicks unless mCanToggleOff is set, so by default it
            // behaves like a radio option.
            if (this.Value && this.mCanToggleOff == false)
            {
                return;
            }

            this.SetValue(!this.Value);
        }

        public void SetValue(bool aValue, bool aSendEvent = true)
        {
            // Setting the current value again does nothing and raises no events.
            if (aValue == this.Value)
            {
                return;
            }

            this.Value = aValue;
            // Both roots are expected to be assigned here; unlike Awake, these lines do not check
            // them for null.
            this.mRootNormal.SetActive(!this.Value);
            this.mRootActive.SetActive(this.Value);

            if (aSendEvent == true)
            {
                // The C# event fires before the UnityEvent.
                this.EventValueChanged?.Invoke(this, this.Value);
                this.onValueChanged.Invoke(this.Value);
            }
        }
    }

} // namespace

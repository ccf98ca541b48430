/*
 * Drives a form of input fields, toggles and dropdowns, keeping the submit button interactable
 * only while its field validators pass. Start collects the fields, taking them from the children
 * if none are listed, and subscribes to each field's InputValidator. Reset runs on enable and
 * again at the end of Start. On non-touch, non-mobile platforms, Tab and Shift+Tab cycle focus
 * through the fields, and Enter presses submit while a field has focus.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Calrorio.App.UI
{
    public class FormController : MonoBehaviour
    {
        public Button mButtonSubmit = null;
        public bool mSubmitOnEnter = false;
        public bool mClearOnReset = false;
        public bool mCommonErrorDisplay = false;
        public GameObject mErrorRoot = null;
        public Text mTextError = null;

        public List<Selectable> mSelectables = new List<Selectable>();
        public List<InputValidator> mValidators = new List<InputValidator>();


        protected virtual void Start()
        {
            // Discovery runs only when no fields were assigned in the Inspector; the
            // GetComponentsInChildren order becomes the Tab order.
            if (this.mSelectables.Count == 0)
            {
                var sels = GetComponentsInChildren<Selectable>().ToList();
                foreach (var s in sels)
                {
                    if(s is InputField || s is Toggle || s is Dropdown)
                    {
                        this.mSelectables.Add(s);
                    }
                }
            }

            if(this.mSelectables.Count > 0)
            {
                // The validator list is rebuilt from the fields, so any list set in the Inspector
                // is replaced, and fields without an InputValidator are left unvalidated.
                this.mValidators.Clear();
                foreach(var s in this.mSelectables)
                {
                    var validator = s.GetComponent<InputValidator>();
                    if(validator != null)
                    {
                        validator.EventValidated += this.OnFieldValidated;
                        this.mValidators.Add(validator);
                    }
                }
            }

            // OnEnable ran Reset before the validators were gathered, so this call is what first
            // disables submit.
            Reset();
        }

        protected virtual void Update()
        {
            if(this.mSelectables.Count == 0)
            {
                return;
            }

            // InLoop ends true only when the selected object is one of the form's fields; it gates
            // the Enter key below.
            var InLoop = false;
            GameObject InFocus = EventSystem.current.currentSelectedGameObject;
            foreach (var sel in this.mSelectables)
            {
                if (sel.gameObject != InFocus)
                {
                    InLoop = false;
                    continue;
                }

                InLoop = true;
                break;
            }


            if (Input.touchSupported == true)
            {
                return;
            }
            if (Application.platform == RuntimePlatform.Android ||
               Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return;
            }

            // Tab takes precedence, so Enter is checked only in frames where Tab was not pressed.
            if (Input.GetKeyDown(KeyCode.Tab) == true)
            {
                if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                {
                    SelectPrevious();
                }
                else 
                {
                    SelectNext();
                }
            }
            else
            {
                if (InLoop == true)
                {
                    if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
                    {
                        OnSubmit();
                    }
                }
            }
        }

        protected virtual void OnEnable()
        {
            Reset();
        }

        public virtual void Reset()
        {
            // With validators present, submit starts disabled until OnFieldValidated enables it;
            // without validators, the button keeps its state.
            if(this.mValidators.Count > 0 && this.mButtonSubmit != null)
            {
                this.mButtonSubmit.interactable = false;
            }

            if (this.mClearOnReset == true)
            {
                foreach (var sel in this.mSelectables)
                {
                    if (sel is InputField)
                    {
                        InputField input = (InputField)sel;
                        if (input != null)
                        {
                            input.text = "";
                        }

                    }
                    else if (sel is Toggle)
                    {
                        Toggle toggle = (Toggle)sel;
                        if (toggle != null)
                        {
                            toggle.isOn = false;
                        }
                    }
                    else if (sel is Dropdown)
                    {
                        Dropdown drop = (Dropdown)sel;
                        if (drop != null)
                        {
                            drop.value = 0;
                        }
                    }
                }
            }
        }

        public virtual void SelectPrevious()
        {
            // Navigation needs at least two fields to move between.
            if (this.mSelectables.Count <= 1)
            {
                return;
            }
            if (EventSystem.current == null)
            {
                return;
            }

            GameObject selected = EventSystem.current.currentSelectedGameObject;
            // With nothing selected, focus goes to the first field.
            if (selected == null)
            {
                Select(0);
                return;
            }

            // byIndex stays -1 when focus is outside the form, so nothing moves; from the first of
            // 4 fields it wraps to index 3.
            int byIndex = -1;
            for (int i = 0; i < this.mSelectables.Count; i++)
            {
                if (this.mSelectables[i].gameObject.Equals(selected) == false)
                {
                    continue;
                }

                byIndex = i - 1;
                if (byIndex < 0)
                {
                    byIndex = this.mSelectables.Count - 1;
                }
                break;
            }

            if (byIndex >= 0)
            {
                Select(byIndex);
            }
        }

        public virtual void SelectNext()
        {
            if (this.mSelectables.Count <= 1)
            {
                return;
            }
            if (EventSystem.current == null)
            {
                return;
            }

            GameObject selected = EventSystem.current.currentSelectedGameObject;
            if (selected == null)
            {
                Select(0);
                return;
            }

            int byIndex = -1;
            for (int i = 0; i < this.mSelectables.Count; i++)
            {
                if (this.mSelectables[i].gameObject.Equals(selected) == false)
                {
                    continue;
                }

                // Wraps past the end, so with 4 fields, index 3 goes to 0.
                byIndex = i + 1;
                if (byIndex >= this.mSelectables.Count)
                {
                    byIndex = 0;
                }
                break;
            }

            if (byIndex >= 0)
            {
                Select(byIndex);
            }
        }

        public virtual void Select(int aIndex)
        {
            if (this.mSelectables.Count == 0)
            {
                return;
            }
            // Out-of-range indexes are clamped rather than rejected, so -2 selects the first field
            // and 10 the last.
            var index = Mathf.Clamp(aIndex, 0, this.mSelectables.Count - 1);
            this.mSelectables[index].Select();

            // Input fields are also activated so that typing starts at once.
            if(this.mSelectables[index] is InputField)
            {
                InputField input = (InputField)this.mSelectables[index];
                if(input != null)
                {
                    input.ActivateInputField();
                }
            }
        }

        public virtual void OnFieldValidated(bool aResult)
        {
            if(this.mButtonSubmit == null)
            {
                return;
            }

            // One failing field disables submit without checking the others.
            if(aResult == false)
            {
                this.mButtonSubmit.interactable = false;
                return;
            }

            // With a single validator, its passing result is enough; otherwise every validator on
            // an active object must report IsValid, and inactive ones are ignored.
            if(this.mValidators.Count > 1)
            {
                foreach(var validator in this.mValidators)
                {
                    if (validator.gameObject.activeInHierarchy && validator.IsValid == false)
                    {
                        this.mButtonSubmit.interactable = false;
                        return;
                    }
                }
            }

            this.mButtonSubmit.interactable = true;
        }

        protected virtual void OnSubmit()
        {
            // Enter goes through the button's onClick, so it runs the same listeners as a click.
            if (this.mButtonSubmit == null || this.mSubmitOnEnter == false)
            {
                return;
            }
            if (this.mButtonSubmit.interactable == false)
            {
                return;
            }
            this.mButtonSubmit.onClick.Invoke();
        }
    }

} // namespace

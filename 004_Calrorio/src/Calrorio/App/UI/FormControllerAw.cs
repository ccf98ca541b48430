/*
 * Extends the base form controller with a second submit button that mirrors the first one's
 * interactable state, with fields that may stay empty, and with a rule that a dropdown field fails
 * while index 0 is chosen. Selecting fields and submitting are ignored unless this form's
 * PresenterScreen is the navigator's active screen.
 */
using Calrorio.DataConnection.Presenter;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Calrorio.App.UI
{
    public class FormControllerAw : FormController
    {
        public PresenterScreen mScreen;
        public Button mButtonSubmitAlt;

        protected override void Start()
        {
            if (mScreen == null)
                mScreen = GetComponentInParent<PresenterScreen>();

            base.Start();
        }

        protected void Awake()
        {
            if (mScreen == null)
                mScreen = GetComponentInParent<PresenterScreen>();

            // Any validator that allows an empty field makes the submit button interactable from
            // the start.
            foreach (InputValidator f in mValidators)
            {
                if (f is InputValidatorAw && (f as InputValidatorAw).mAllowEmptyField)
                    mButtonSubmit.interactable = true;
            }
        }

        public override void Reset()
        {
            base.Reset();
            if (mButtonSubmit != null && mButtonSubmitAlt != null)
                mButtonSubmitAlt.interactable = mButtonSubmit.interactable;
            // Revalidates after the base reset so both buttons reflect the fields' current state.
            Validate();
        }

        /// <summary>
        /// The first failing field ends the walk with false, and an empty validator list changes
        /// nothing. For example, a valid text field followed by a dropdown on index 0 yields false,
        /// even though the dropdown validator reports valid.
        /// </summary>
        public void Validate()
        {
            if (mValidators.Count <= 0)
                return;

            bool result = false;
            foreach (InputValidator val in mValidators)
            {
                if (val.IsValid)
                {
                    if(val is DropdownValueValidator)
                    {
                        if(val.GetComponent<Dropdown>().value > 0)
                        {
                            result = true;
                        }
                        else
                        {
                            result = false;
                            break;
                        }
                    }
                    else
                        result = true;
                }
                else
                {
                    // An invalid InputValidatorAw that allows an empty field counts as passing.
                    if (val is InputValidatorAw && (val as InputValidatorAw).mAllowEmptyField)
                        result = true;
                    else
                    {
                        result = false;
                        break;
                    }
                }
            }

            OnFieldValidated(result);
        }

        public override void Select(int aIndex)
        {
            if (PresenterNavigator.Instance == null || !PresenterNavigator.Instance.IsActiveScreen(mScreen))
                return;
            base.Select(aIndex);
        }

        public override void OnFieldValidated(bool aResult)
        {
            // The base call updates mButtonSubmit first, and the alternate button then copies its
            // state.
            base.OnFieldValidated(aResult);
            if (mButtonSubmit != null && mButtonSubmitAlt != null)
                mButtonSubmitAlt.interactable = mButtonSubmit.interactable;
        }

        protected override void OnSubmit()
        {
            if (PresenterNavigator.Instance == null || !PresenterNavigator.Instance.IsActiveScreen(mScreen))
                return;
            base.OnSubmit();
        }
    }
}

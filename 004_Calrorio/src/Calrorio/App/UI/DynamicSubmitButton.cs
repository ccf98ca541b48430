/*
 * Each time it is enabled, picks the teacher or parent submit button as the form's submit button,
 * reading a freshly refreshed presenter, and makes that button start non-interactable.
 */
using Calrorio.DataConnection.Presenter;
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio.App.UI
{
    public class DynamicSubmitButton : MonoBehaviour
    {
        public FormControllerAw m_FormController;
        public BoolPresenter isTeacherPresenter;
        public Button parentSubmit, teacherSubmit;

        void OnEnable()
        {
            isTeacherPresenter.UIRefresh();
            if (isTeacherPresenter.GetPropertyValue<bool>())
                m_FormController.mButtonSubmit = teacherSubmit;
            else
                m_FormController.mButtonSubmit = parentSubmit;

            m_FormController.mButtonSubmit.interactable = false;

        }
    }

}

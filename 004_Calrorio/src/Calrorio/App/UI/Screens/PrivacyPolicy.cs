/*
 * Consent screen that requires both the policy toggle and the terms toggle. Each enable unticks
 * both. Submit either opens the error modal named after mModalError or raises the static
 * EventFinished event.
 */
using UnityEngine;
using UnityEngine.UI;
using Calrorio.DataConnection.Presenter;
using Calrorio.DataConnection.Model;

namespace Calrorio.App.UI.Screens
{
	public class PrivacyPolicy : MonoBehaviour
    {
		public delegate void Callback(bool aSuccess);
		public static event Callback EventFinished;

		public Text mTextContent;
		public Toggle mToggleAcceptPolicy;
		public Toggle mToggleAcceptTerms;

		protected bool mAccepted;
		public Button mButtonSubmit;
		public GameObject mModalError;
		public GameObject mWindowNotifications;

		// Start is called before the first frame update
		void Start()
		{
			mButtonSubmit?.onClick.AddListener(OnSubmit);
		}

		void OnEnable()
        {
			mAccepted = false;
			mToggleAcceptPolicy.isOn = false;
			mToggleAcceptTerms.isOn = false;
		}

		void OnSubmit()
        {
			mAccepted = mToggleAcceptPolicy.isOn && mToggleAcceptTerms.isOn;

			if (!mAccepted)
			{
				PresenterNavigator._OpenScreen(mModalError.transform.name, null);
				return;
			}

			// This is reached only after both toggles are on, so listeners always receive true.
			if (EventFinished != null)
				EventFinished.Invoke(mAccepted);
		}
	}
}

/*
 * Drives the start flow: a passed parental gate opens the PrivacyPolicy screen, and an accepted
 * policy opens the UserType screen. The policy handler is attached in Start, while the gate
 * handler is attached only when RegisterParentalEventFinished is called.
 */
using UnityEngine;
using Calrorio.DataConnection.Presenter;

namespace Calrorio.App.UI.Screens
{
    public class Login : MonoBehaviour
    {
		
		void Start()
        {
			// Subscribes to a static event; the handler is removed again in OnDestroy.
			PrivacyPolicy.EventFinished += OnPrivacyPolicyClosed;
		}

		void OnDestroy()
        {
			PrivacyPolicy.EventFinished -= OnPrivacyPolicyClosed;
		}

		public void RegisterParentalEventFinished()
        {
			// Drops every other subscriber, so the gate reports only to this handler.
			ParentalGate.ClearEventFinished();
			ParentalGate.EventFinished += OnParentalGateClosed;
		}
		
		void OnEnable()
        {
        }

		private void OnParentalGateClosed(bool aResult)
        {
			if (!aResult)
				return;

			PresenterNavigator._OpenScreen("PrivacyPolicy", null);
		}

		private void OnPrivacyPolicyClosed(bool aResult)
        {
			if (!aResult)
				return;

			PresenterNavigator._OpenScreen("UserType", null);
		}

		private void OnNotificationClosed()
		{
			PresenterNavigator._OpenScreen("UserType", null);
		}
	}
}

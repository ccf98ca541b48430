/*
 * Keeps three toggles in step with the static BookSettings values. OnEnable copies the settings
 * into the toggles. Each toggle change writes its setting back and re-syncs all toggles; for
 * narration and highlight it also asks the current book to refresh.
 */
using UnityEngine;
using Calrorio.DataConnection.Presenter;

namespace Calrorio.App.UI
{
	public class BookSettingsWindow : MonoBehaviour
	{
		public CalrorioToggle mToggleNarration;
		public CalrorioToggle mToggleHighlight;
		public CalrorioToggle mPageTurn;

		void Start()
		{
			mToggleNarration?.onValueChanged.AddListener(OnNarrationToggled);
			mToggleHighlight?.onValueChanged.AddListener(OnHighlightToggled);
			mPageTurn?.onValueChanged.AddListener(OnPageTurnToggled);
		}

		void OnEnable()
		{
			UpdateToggles();
		}

		private void UpdateToggles()
		{
			if (mToggleNarration != null)
				mToggleNarration.SetValue(BookSettings.Narration, false);

			if (mToggleHighlight != null)
			{
				mToggleHighlight.SetValue(BookSettings.TextHighlight, false);
				// Highlight can only be changed while narration is on; its stored value is kept
				// while narration is off.
				mToggleHighlight.Interactable = BookSettings.Narration;
			}

			if (mPageTurn != null)
				mPageTurn.SetValue(BookSettings.TurnPage, false);
		}

		private void OnNarrationToggled(bool aValue)
		{
			BookSettings.Narration = aValue;
			UpdateToggles();

			Book.Instance?.RefreshNarrationAndHighlight();
		}

		private void OnHighlightToggled(bool aValue)
		{
			BookSettings.TextHighlight = aValue;
			UpdateToggles();

			Book.Instance?.RefreshNarrationAndHighlight();
		}

		private void OnPageTurnToggled(bool aValue)
		{
			BookSettings.TurnPage = aValue;
			// The book is not refreshed here; the result screens read TurnPage on every frame.
			UpdateToggles();
		}
	}

}

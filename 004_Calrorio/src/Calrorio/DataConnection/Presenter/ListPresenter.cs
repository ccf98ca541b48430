using UnityEngine;

namespace Calrorio.DataConnection.Presenter {

	/// <summary>
	/// Fires EventUIRefreshed after each refresh. FlexList and the batch loaders hook onto it.
	/// </summary>
	[AddComponentMenu("Presenter/List Presenter")]
	/// <summary>
	/// Alapvetően egy Layout komponens, amibe bele lehet rakni a Lista egy elemét rajzoló prefabot, és feltölti a benne levő listát a megfelelő számú elemmel
	/// </summary>
	public class ListPresenter : Presenter {
		[PresenterProperty(PresenterProperty.PropertyType.List)]
		public PresenterProperty field;

		public GameObject listItemPrefab;
		public Callback EventUIRefreshed;

		public delegate void Callback();

		public override PresenterProperty GetSourceProperty() {
			return field;
		}
		public override void AddStateChangedAction() { }

		protected override void UIRefreshDerived() {
			// Delayed by one frame's duration, so child layout has run before listeners measure
			// it.
			Invoke("InvokeEventUIRefreshed", Time.deltaTime);
		}

		private void InvokeEventUIRefreshed() {
			if (EventUIRefreshed != null) EventUIRefreshed();
		}
	}
}

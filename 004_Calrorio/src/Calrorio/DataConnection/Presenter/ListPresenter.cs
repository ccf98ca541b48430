using System.Collections.Generic;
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
		[PresenterProperty(PresenterPropertyAttribute.PropertyType.List)]
		public PresenterPropertyProperty field;

		public GameObject listItemPrefab;
		[HideInInspector] public List<ListItemPresenter> childPresenters = new List<ListItemPresenter>();
		[HideInInspector] public List<IUIModel> listItems;
		public Callback EventUIRefreshed;

		public delegate void Callback();

		public override PresenterPropertyProperty GetSourceProperty() {
			return field;
		}
		public override void AddStateChangedAction() { }

		/// <summary>
		/// The items of this list: the query's list at this presenter's list position.
		/// </summary>
		public void GetListItems() {
			listItems = PresenterSourceManager.GetSourceList(field.queryMethodName, listIndexes);
		}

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

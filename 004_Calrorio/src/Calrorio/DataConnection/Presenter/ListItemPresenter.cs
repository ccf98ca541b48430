namespace Calrorio.DataConnection.Presenter {
	/// <summary>
	/// Marks the root of one list item. Its listIndexes at the list depth tell which element it
	/// shows.
	/// </summary>
	[UnityEngine.AddComponentMenu("Presenter/List Item Presenter")]
	
	public class ListItemPresenter : Presenter {
		[PresenterProperty(PresenterProperty.PropertyType.ListItem)]
		public PresenterProperty field;

		public override PresenterProperty GetSourceProperty() {
			return field;
		}
		public override void AddStateChangedAction() { }

		protected override void UIRefreshDerived() {

		}
	}
}

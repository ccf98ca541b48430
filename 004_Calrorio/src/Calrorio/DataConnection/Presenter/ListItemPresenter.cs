/*
 * Marks a list item's root with a ListItem-typed source; its refresh does nothing, while list
 * presenters read its listIndexes to place, show or reuse the item.
 */
namespace Calrorio.DataConnection.Presenter {
	[UnityEngine.AddComponentMenu("Presenter/List Item Presenter")]
	
	public class ListItemPresenter : Presenter {
		[PresenterProperty(PresenterPropertyAttribute.PropertyType.ListItem)]
		public PresenterPropertyProperty field;

		public override PresenterPropertyProperty GetSourceProperty() {
			return field;
		}
		public override void AddStateChangedAction() { }

		protected override void UIRefreshDerived() {

		}
	}
}

/*
 * A list model over Shelf entries with no bindings of its own.
 */
namespace Calrorio.DataConnection.Presenter
{
    public class ScreenShelves : UIModel, IUIModelList<Shelf>
    {
	
    }
}

/*
 * A list model over SearchFilterType entries, adding no bindings.
 */
namespace Calrorio.DataConnection.Presenter
{
    public class SearchFilterTypes : UIModel, IUIModelList<SearchFilterType> { }
}

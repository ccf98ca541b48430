/*
 * A list model over SelectCategory entries that also binds a SelectSourceCategories value as
 * sourceCategories.
 */
namespace Calrorio.DataConnection.Presenter
{
    public class SelectCategories : UIModel, IUIModelList<SelectCategory>
    {
        public SelectSourceCategories sourceCategories
        {
            get => this.GetBinding<SelectSourceCategories>("sourceCategories");
            set => this.SetBinding("sourceCategories", value);
        }
    }
}

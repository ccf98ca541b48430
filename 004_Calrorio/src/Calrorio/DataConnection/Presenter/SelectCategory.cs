/*
 * A category that is itself a list model over SelectItem entries, with its own displayTitle and id
 * bindings.
 */
namespace Calrorio.DataConnection.Presenter
{
    public class SelectCategory : UIModel, IUIModelList<SelectItem>
    {
        public string displayTitle
        {
            get => this.GetBinding<string>("displayTitle");
            set => this.SetBinding("displayTitle", value);
        }

        public string id
        {
            get => this.GetBinding<string>("id");
            set => this.SetBinding("id", value);
        }
    }
}

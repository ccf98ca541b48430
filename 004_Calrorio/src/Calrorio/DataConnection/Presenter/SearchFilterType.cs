/*
 * One search filter type, bound as an id and a title under keys equal to the property names.
 */
namespace Calrorio.DataConnection.Presenter
{
    public class SearchFilterType : UIModel
    {
        public string id
        {
            get => this.GetBinding<string>("id");
            set => this.SetBinding("id", value);
        }

        public string title
        {
            get => this.GetBinding<string>("title");
            set => this.SetBinding("title", value);
        }
    }
}

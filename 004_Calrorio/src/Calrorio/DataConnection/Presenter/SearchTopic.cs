/*
 * One search topic, bound as a title and an id under keys equal to the property names.
 */
namespace Calrorio.DataConnection.Presenter
{
    public class SearchTopic : UIModel
    {
        public string title
        {
            get => this.GetBinding<string>("title");
            set => this.SetBinding("title", value);
        }


        public string id
        {
            get => this.GetBinding<string>("id");
            set => this.SetBinding("id", value);
        }
    }
}

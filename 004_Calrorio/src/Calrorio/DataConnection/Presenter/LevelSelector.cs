/*
 * Holds one selectable level as an id and a title, each bound under a key matching its property
 * name.
 */
namespace Calrorio.DataConnection.Presenter
{
    public class LevelSelector : UIModel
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

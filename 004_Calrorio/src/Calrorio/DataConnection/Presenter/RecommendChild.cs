/*
 * One child that a book can be recommended to, with an id, a name and a selected flag, each bound
 * under a key equal to its property name.
 */
namespace Calrorio.DataConnection.Presenter
{
    public class RecommendChild : UIModel
    {
        public string id
        {
            get => this.GetBinding<string>("id");
            set => this.SetBinding("id", value);
        }

        public string name
        {
            get => this.GetBinding<string>("name");
            set => this.SetBinding("name", value);
        }

        public bool selected
        {
            get => this.GetBinding<bool>("selected");
            set => this.SetBinding("selected", value);
        }
    }
}

/*
 * A shelf of books: a list model over ShelfBook entries with a title, plus noBookText and a
 * hasNoBookText flag that are bound separately rather than derived from the list.
 */
namespace Calrorio.DataConnection.Presenter
{
    public class Shelf : UIModel, IUIModelList<ShelfBook>
    {
        public string title
        {
            get => this.GetBinding<string>("title");
            set => this.SetBinding("title", value);
        }
        
        public bool hasNoBookText
        {
            get => this.GetBinding<bool>("hasNoBookText");
            set => this.SetBinding("hasNoBookText", value);
        }
        
        public string noBookText
        {
            get => this.GetBinding<string>("noBookText");
            set => this.SetBinding("noBookText", value);
        }
    }
}

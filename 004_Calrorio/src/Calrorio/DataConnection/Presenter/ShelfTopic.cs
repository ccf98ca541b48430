/*
 * A Shelf with its book list and texts, plus a tabVisible flag and a topicImage bound under those
 * key names.
 */
namespace Calrorio.DataConnection.Presenter
{
    public class ShelfTopic : Shelf
    {
        public bool tabVisible
        {
            get => this.GetBinding<bool>("tabVisible");
            set => this.SetBinding("tabVisible", value);
        }

        public DynamicImage topicImage
        {
            get => this.GetBinding<DynamicImage>("topicImage");
            set => this.SetBinding("topicImage", value);
        }
    }
}

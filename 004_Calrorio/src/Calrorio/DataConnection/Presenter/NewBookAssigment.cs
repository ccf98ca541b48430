/*
 * A list model over ShelfBook entries with an assignMessage text and a hasMore flag, each bound
 * under its own property name.
 */
namespace Calrorio.DataConnection.Presenter
{
    public class NewBookAssigment : UIModel, IUIModelList<ShelfBook>
    {
        public string assignMessage
        {
            get => this.GetBinding<string>("assignMessage");
            set => this.SetBinding("assignMessage", value);
        }

        public bool hasMore
        {
            get => this.GetBinding<bool>("hasMore");
            set => this.SetBinding("hasMore", value);
        }
    }
}

/*
 * A list model over RecommendChild entries, bound to the id of the book being recommended.
 */
namespace Calrorio.DataConnection.Presenter
{
    public class Recommend : UIModel, IUIModelList<RecommendChild>
    {
        public string bookId
        {
            get => this.GetBinding<string>("bookId");
            set => this.SetBinding("bookId", value);
        }
    }
}

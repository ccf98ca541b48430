/*
 * A list model over SearchTopic entries that holds the search text and the selected topic's title
 * and id; nothing here keeps the selected pair matching a list entry.
 */
namespace Calrorio.DataConnection.Presenter
{
    public class SearchInput : UIModel, IUIModelList<SearchTopic>
    {
        public string searchText
        {
            get => this.GetBinding<string>("searchText");
            set => this.SetBinding("searchText", value);
        }
        
        public string searchSelectedTopicTitle
        {
            get => this.GetBinding<string>("searchSelectedTopicTitle");
            set => this.SetBinding("searchSelectedTopicTitle", value);
        }

        public string searchSelectedTopicId
        {
            get => this.GetBinding<string>("searchSelectedTopicId");
            set => this.SetBinding("searchSelectedTopicId", value);
        }
    }
}

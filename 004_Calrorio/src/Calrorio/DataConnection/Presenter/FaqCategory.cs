/*
 * A category model with a single title binding; it implements IUIModelList<FaqItem>.
 */
namespace Calrorio.DataConnection.Presenter {
    public class FaqCategory : UIModel, IUIModelList<FaqItem> {

        public string title {
            get { return GetBinding<string> ("title"); }
            set { SetBinding<string> ("title", value); }
        }
    }
}

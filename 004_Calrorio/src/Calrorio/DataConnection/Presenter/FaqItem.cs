/*
 * One question and its answer, each text stored as a UIModel binding under its property name.
 */
namespace Calrorio.DataConnection.Presenter {
    public class FaqItem : UIModel {
        public string question {
            get { return GetBinding<string> ("question"); }
            set { SetBinding<string> ("question", value); }
        }

        public string answer {
            get { return GetBinding<string> ("answer"); }
            set { SetBinding<string> ("answer", value); }
        }
    }
}

/*
 * Faq implements IUIModelList<FaqCategory> and adds no members.
 */
namespace Calrorio.DataConnection.Presenter {

    public class Faq : UIModel, IUIModelList<FaqCategory> {

    }

}

/*
 * Badges is a UIModel that implements IUIModelList<Badge> and adds no members.
 */
namespace Calrorio.DataConnection.Presenter {
    public class Badges : UIModel, IUIModelList<Badge> {
    }
}

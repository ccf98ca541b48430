/*
 * DashboardChildren implements IUIModelList<Profile> and adds no members.
 */
namespace Calrorio.DataConnection.Presenter {
    public class DashboardChildren : UIModel, IUIModelList<Profile> {

    }

}

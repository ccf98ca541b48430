/*
 * A list model over Notification entries; hasNotifications is bound separately and not derived
 * from the list here.
 */
namespace Calrorio.DataConnection.Presenter
{
    public class Notifications : UIModel, IUIModelList<Notification>
    {
        public bool hasNotifications
        {
            get => this.GetBinding<bool>("hasNotifications");
            set => this.SetBinding("hasNotifications", value);
        }
    }
}

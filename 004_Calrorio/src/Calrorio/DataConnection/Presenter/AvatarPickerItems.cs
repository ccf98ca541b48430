/*
 * The avatar picker list model implements IUIModelList<AvatarPickerItem>. It adds three string
 * bindings: the target user id and two prompt texts, each read and written by key through
 * GetBinding and SetBinding.
 */
namespace Calrorio.DataConnection.Presenter {
    public class AvatarPickerItems : UIModel, IUIModelList<AvatarPickerItem> {

        public string targetUserId {
            get { return GetBinding<string>("targetUserId"); }
            set { SetBinding<string>("targetUserId", value); }
        }
        
        public string pleaseSelect {
            get { return GetBinding<string>("pleaseSelect"); }
            set { SetBinding<string>("pleaseSelect", value); }
        }

        public string pleaseSelectReg {
            get { return GetBinding<string>("pleaseSelectReg"); }
            set { SetBinding<string>("pleaseSelectReg", value); }
        }
    }
}

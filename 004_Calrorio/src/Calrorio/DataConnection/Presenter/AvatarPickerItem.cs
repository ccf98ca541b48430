/*
 * A single avatar choice, made of a selected flag, an id and a DynamicImage, each stored as a
 * UIModel binding keyed by its property name. Defaults is overridden to return one static, empty
 * dictionary that all instances share.
 */
using System.Collections.Generic;

namespace Calrorio.DataConnection.Presenter {

    public class AvatarPickerItem : UIModel {
        static Dictionary<string, object> defaults = new Dictionary<string, object>
        {
        };

        protected override Dictionary<string, object> Defaults {
            get { return defaults; }
        }

        public bool selected {
            get { return GetBinding<bool> ("selected"); }
            set { SetBinding<bool> ("selected", value); }
        }

        public string id {
            get { return GetBinding<string> ("id"); }
            set { SetBinding<string> ("id", value); }
        }

        public DynamicImage image {
            get { return GetBinding<DynamicImage> ("image"); }
            set { SetBinding<DynamicImage> ("image", value); }
        }
    }
}

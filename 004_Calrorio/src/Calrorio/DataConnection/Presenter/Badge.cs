/*
 * A badge view model whose text, claim state, linked book id, icon and order live as UIModel
 * bindings keyed by property name. It implements IUIModelList<ShelfBook>.
 */
using System.Collections.Generic;

namespace Calrorio.DataConnection.Presenter {

    public class Badge : UIModel, IUIModelList<ShelfBook> {
        /// <summary>
        /// Because this is static, every Badge returns this same empty dictionary from Defaults.
        /// </summary>
        static Dictionary<string, object> defaults = new Dictionary<string, object>
        {
        };

        protected override Dictionary<string, object> Defaults {
            get { return defaults; }
        }

        public string title {
            get { return GetBinding<string> ("title"); }
            set { SetBinding<string> ("title", value); }
        }

        public string id {
            get { return GetBinding<string>("id"); }
            set { SetBinding<string>("id", value); }
        }

        public string description {
            get { return GetBinding<string>("description"); }
            set { SetBinding<string>("description", value); }
        }

        public bool claimed {
            get { return GetBinding<bool>("claimed"); }
            set { SetBinding<bool>("claimed", value); }
        }

        public string bookId {
            get { return GetBinding<string>("bookId"); }
            set { SetBinding<string>("bookId", value); }
        }

        public DynamicImage icon {
            get { return GetBinding<DynamicImage>("icon"); }
            set { SetBinding<DynamicImage>("icon", value); }
        }

        /// <summary>
        /// This is kept as an int binding, the only numeric member in this class.
        /// </summary>
        public int order {
            get { return GetBinding<int>("order"); }
            set { SetBinding<int>("order", value); }
        }
    }
}

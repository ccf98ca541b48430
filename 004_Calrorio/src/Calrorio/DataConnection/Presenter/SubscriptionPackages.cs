/*
 * View models for a list of subscription packages. SubscriptionPackages holds the list-level flags
 * and, through IUIModelList, its package items. Each SubscriptionPackageItem carries the text,
 * image, store identifiers and availability of one package. Every property reads and writes
 * through UIModel's binding dictionary, so a property that was never set reads as its type's
 * default (null or false) unless UIModel's defaults supply a value.
 */
using Calrorio.DataConnection.LocalDb;
using Calrorio.DataConnection.Model;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.Networking;
using static UnityEngine.UI.GridLayoutGroup;

namespace Calrorio.DataConnection.Presenter {
    public class SubscriptionPackages : UIModel, IUIModelList<SubscriptionPackageItem> {
        /// <summary>
        /// Reads false until a value is bound, as does hasAppSubscription.
        /// </summary>
        public bool canStartSchoolTrial {
            get => GetBinding<bool>("canStartSchoolTrial");
            set => SetBinding("canStartSchoolTrial", value);
        }
        public bool hasAppSubscription {
            get => GetBinding<bool>("hasAppSubscription");
            set => SetBinding("hasAppSubscription", value);
        }
    }

    public class SubscriptionPackageItem : UIModel {
        public string id {
            get => GetBinding<string>("id");
            set => SetBinding("id", value);
        }
        public string title {
            get => GetBinding<string>("title");
            set => SetBinding("title", value);
        }
        public string duration {
            get => GetBinding<string>("duration");
            set => SetBinding("duration", value);
        }
        public string description {
            get => GetBinding<string>("description");
            set => SetBinding("description", value);
        }
        public DynamicImage image {
            get => GetBinding<DynamicImage>("image");
            set => SetBinding("image", value);
        }
        public string appStoreId {
            get => GetBinding<string>("appStoreId");
            set => SetBinding("appStoreId", value);
        }
        public string googlePlayId {
            get => GetBinding<string>("googlePlayId");
            set => SetBinding("googlePlayId", value);
        }
        /// <summary>
        /// Reads false until set, so a package shows as not startable until a value is bound.
        /// </summary>
        public bool canStart {
            get => GetBinding<bool>("canStart");
            set => SetBinding("canStart", value);
        }
    }
}

/*
 * Holds a user's subscription data for the view as UIModel bindings. Each property reads and
 * writes through GetBinding and SetBinding under a string key spelled like the property name. The
 * key literals are written separately, so renaming a property without changing its string leaves
 * the binding key as it was.
 */
namespace Calrorio.DataConnection.Presenter
{
    public class ActiveUserSubscription : UIModel {
        public string title {
            get { return GetBinding<string> ("title"); }
            set { SetBinding<string> ("title", value); }
        }

        public string subscriptionPackageId {
            get { return GetBinding<string> ("subscriptionPackageId"); }
            set { SetBinding<string> ("subscriptionPackageId", value); }
        }

        public string expirationText {
            get { return GetBinding<string> ("expirationText"); }
            set { SetBinding<string> ("expirationText", value); }
        }

        public string expirationValue {
            get { return GetBinding<string> ("expirationValue"); }
            set { SetBinding<string> ("expirationValue", value); }
        }

        /// <summary>
        /// This is the only bool binding here; every other member is a string.
        /// </summary>
        public bool schoolTrialStartable {
            get { return GetBinding<bool> ("schoolTrialStartable"); }
            set { SetBinding<bool> ("schoolTrialStartable", value); }
        }

        public string schoolTrialDetails {
            get { return GetBinding<string>("schoolTrialDetails"); }
            set { SetBinding<string>("schoolTrialDetails", value); }
        }
    }
}

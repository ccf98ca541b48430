/*
 * Holds the reward data for a book as UIModel bindings: badge title and image, total book count,
 * earned tokens, and two state flags. It implements IUIModelList<Shelf>.
 */
namespace Calrorio.DataConnection.Presenter {
    public class BookRewards : UIModel, IUIModelList<Shelf> {

        public string badgeTitle
        {
            get { return GetBinding<string>("badgeTitle"); }
            set { SetBinding<string>("badgeTitle", value); }
        }

        /// <summary>
        /// Both bookTotalCount and earnedTokens are held as strings, not numbers.
        /// </summary>
        public string bookTotalCount
        {
            get { return GetBinding<string>("bookTotalCount"); }
            set { SetBinding<string>("bookTotalCount", value); }
        }

        public DynamicImage badgeImage
        {
            get { return GetBinding<DynamicImage>("badgeImage"); }
            set { SetBinding<DynamicImage>("badgeImage", value); }
        }

        public string earnedTokens
        {
            get { return GetBinding<string>("earnedTokens"); }
            set { SetBinding<string>("earnedTokens", value); }
        }

        public bool alreadyClaimed
        {
            get { return GetBinding<bool>("alreadyClaimed"); }
            set { SetBinding<bool>("alreadyClaimed", value); }
        }

        /// <summary>
        /// alreadyClaimed and rewardsShown are independent bool bindings under separate keys;
        /// setting one leaves the other as it was.
        /// </summary>
        public bool rewardsShown
        {
            get { return GetBinding<bool>("rewardsShown"); }
            set { SetBinding<bool>("rewardsShown", value); }
        }
    }
}

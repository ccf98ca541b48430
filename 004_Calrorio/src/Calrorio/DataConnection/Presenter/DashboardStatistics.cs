/*
 * Reading statistics for the dashboard, each exposed as a UIModel binding keyed by its property
 * name. Token counts, read times, the streak length and the badge total are strings, so any number
 * formatting happens before they are set. The four streak milestones are separate bools.
 */
namespace Calrorio.DataConnection.Presenter {
    public class DashboardStatistics : UIModel {

        /// <summary>
        /// The weekly and total token counts are three separate keys, and this class derives none
        /// of them from the others.
        /// </summary>
        public string thisWeekTokenCount
        {
            get { return GetBinding<string>("thisWeekTokenCount"); }
            set { SetBinding<string>("thisWeekTokenCount", value); }
        }

        public string lastWeekTokenCount
        {
            get { return GetBinding<string>("lastWeekTokenCount"); }
            set { SetBinding<string>("lastWeekTokenCount", value); }
        }
        
        public string totalTokenCount
        {
            get { return GetBinding<string>("totalTokenCount"); }
            set { SetBinding<string>("totalTokenCount", value); }
        }

        public string todayReadTime
        {
            get { return GetBinding<string>("todayReadTime"); }
            set { SetBinding<string>("todayReadTime", value); }
        }

        /// <summary>
        /// currentStreak is text; the milestone flags below are set independently, and nothing here
        /// derives them from it.
        /// </summary>
        public string currentStreak
        {
            get { return GetBinding<string>("currentStreak"); }
            set { SetBinding<string>("currentStreak", value); }
        }

        /// <summary>
        /// There is one flag for each milestone of two, five, ten and twenty days; being separate
        /// keys, several can be true at once.
        /// </summary>
        public bool twoDayStreak
        {
            get { return GetBinding<bool>("twoDayStreak"); }
            set { SetBinding<bool>("twoDayStreak", value); }
        }

        public bool fiveDayStreak
        {
            get { return GetBinding<bool>("fiveDayStreak"); }
            set { SetBinding<bool>("fiveDayStreak", value); }
        }

        public bool tenDayStreak
        {
            get { return GetBinding<bool>("tenDayStreak"); }
            set { SetBinding<bool>("tenDayStreak", value); }
        }

        public bool twentyDayStreak
        {
            get { return GetBinding<bool>("twentyDayStreak"); }
            set { SetBinding<bool>("twentyDayStreak", value); }
        }
        
        /// <summary>
        /// totalReadTime sits beside todayReadTime as its own string binding.
        /// </summary>
        public string totalReadTime
        {
            get { return GetBinding<string>("totalReadTime"); }
            set { SetBinding<string>("totalReadTime", value); }
        }

        public string totalBadges
        {
            get { return GetBinding<string>("totalBadges"); }
            set { SetBinding<string>("totalBadges", value); }
        }
    }
}

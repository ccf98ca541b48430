/*
 * Token, read-time and streak counters for a user. Every field that Copy copies is a value type or
 * a string, so changing the copy's counters leaves the source as it was.
 */
using System;

namespace Calrorio.DataConnection.Model
{
    public class UserStatistic : DatabaseItem
    {
        public string userId;
        public int totalTokenCount;
        public int lastWeekTokenCount;
        public int thisWeekTokenCount;
        public int rewardTokens;
		public float todayReadTime;
		public float thisWeekReadTime;
		public float totalReadTime;
		public int currentStreak;
        public int lastMonthStreak;
        public int longesStreak;
        public DateTime date;

		/// <summary>
		/// Builds a new object with the listed fields set, id included; rewardTokens is not in the list.
		/// </summary>
		public UserStatistic Copy()
		{
			// rewardTokens stays at int's default, so a source holding 5 reward tokens yields a
			// copy holding 0.
			var copy = new UserStatistic
			{
				id = id,
				userId = userId,
				totalTokenCount = totalTokenCount,
				lastWeekTokenCount = lastWeekTokenCount,
				thisWeekTokenCount = thisWeekTokenCount,
				todayReadTime = todayReadTime,
				thisWeekReadTime = thisWeekReadTime,
				totalReadTime = totalReadTime,
				currentStreak = currentStreak,
				lastMonthStreak = lastMonthStreak,
				longesStreak = longesStreak,
				date = date
			};

			return copy;
		}
    }
}

using System.Linq;
using Calrorio.DataConnection.Model;

namespace Calrorio.DataConnection.LocalDb
{
    /// <summary>
    /// This represents a system that calculates statistics for a user.
    /// </summary>
    public interface IStatisticsProvider
    {
        /// <summary>
        /// The user statistic of the user currently logged in.
        /// </summary>
        /// <returns></returns>
        UserStatistic GetActiveStatistics();
        /// <summary>
        /// This gets the user statistic of a user.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <returns></returns>
        UserStatistic GetStatistics(string userId);

        /// <summary>
        /// This gets the progress towards "Todays daily reading goal" of the current active user.
        /// </summary>
        /// <returns>This gives a float value between 0-1 where 0 is 0% reading of the the goal and 1 means that goal is reaced.</returns>
        float TodayStreakProgress();
        /// <summary>
        /// This gets the progress towards "Todays daily reading goal" of a user.
        /// </summary>
        /// <param name="userId">the user id</param>
        /// <returns>This gives a float value between 0-1 where 0 is 0% reading of the the goal and 1 means that goal is reaced.</returns>
        float TodayStreakProgress(string userId);
        /// <summary>
        /// This gets a progress towards reading te book based on the book and user data.
        /// </summary>
        /// <param name="book">The book.</param>
        /// <param name="data">The userdata.</param>
        /// <returns>This gives a float value between 0-1 where 0 is 0% reading of the the book and 1 means that all pages have been read.</returns>
        float GetBookReadingProgres(Book book, BookUserData data);
        /// <summary>
        /// This gets a progress towards reading te book based on the book id and user data.
        /// </summary>
        /// <param name="bookId">The book id.</param>
        /// <param name="data">The userdata.</param>
        /// <returns>This gives a float value between 0-1 where 0 is 0% reading of the the book and 1 means that all pages have been read.</returns>
        float GetBookReadingProgres(string bookId, BookUserData data);

        /// <summary>
        /// This adds reading data towards userdata.
        /// </summary>
        /// <param name="data">the userdata.</param>
        /// <param name="readingData">The reading session data.</param>
        /// <returns>the new userdata.</returns>
        BookUserData AddReadingData(BookUserData data, BookReadingData readingData);

        /// <summary>
        /// Gets a streak badge based on a user id and their reading statistics.
        /// </summary>
        /// <param name="userId">a user id.</param>
        /// <returns>a badge incased in the streak badge area.</returns>
        Badge GetStreakBadge(string userId);

        /// <summary>
        /// Gets the current streak based on a user id.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <returns>a streak length.</returns>
        int GetCurrentStreak(string userId);
        /// <summary>
        /// Gets the last page a user was reading from. For "Continue where you left off"
        /// </summary>
        /// <param name="mBookId"></param>
        /// <returns></returns>
        int GetLastPageVisited(string mBookId);
    }
}

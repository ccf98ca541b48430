/*
 * Computes reading statistics, day streaks, earned tokens and per-book progress for users by
 * combining the statistics stored on Child users with reading sessions not yet sent. The public
 * fields are injected providers, but some methods read through the static DatabaseTables instead.
 * The private GetStatistics works in stages. It copies the stored statistic, folds in unsent
 * sessions via AddReleventData, overwrites currentStreak with GetStreakProgress, rolls weekly
 * tokens, adds tokens for books finished since the stored date plus an offline streak bonus, and
 * finally sets rewardTokens from the config. The static Now and StreakTime are shared by all
 * calls; Now is captured when the class is first used and changes only if assigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calrorio.DataConnection.Model;

namespace Calrorio.DataConnection.LocalDb
{
    public class StatisticProvider : IStatisticsProvider
    {
        public IDataSender<BookReadingData> bookReadingDataProvider;
        public IUserProvider userProvider;
        public IDataProviderGet<Book> bookProvider;
        public IStreakBadgeProvider badgeProvider;
        public IDataProviderGet<BookUserData> bookUserDataProvider;

        /// <summary>
        /// Starts from the active user's stored lastPageVisited for the book (null counts as 0).
        /// The latest unsent session for the same book and user, ordered by startedAt, takes
        /// precedence. Returns 0 when there is no active user.
        /// </summary>
        public int GetLastPageVisited(string mBookId)
        {
            var lastPageVisited = 0;
            var optionalActiveUser = DatabaseTables.userProvider.GetActiveUser();
            if (optionalActiveUser != null)
            {
                var optionalData = DatabaseTables.bookUserDataTable.GetAciveUserDataByBookId(mBookId);
                if (optionalData != null)
                {
                    lastPageVisited = optionalData.lastPageVisited ?? 0;
                }

                var readData = DatabaseTables.bookReadingDataTable.GetNotSent()
                    .Where(data => data.bookId == mBookId && data.userId == optionalActiveUser.id)
                    .OrderBy(data => data.startedAt).LastOrDefault();

                if (readData != null)
                {
                    lastPageVisited = readData.lastPageVisited;
                }
            }

            return lastPageVisited;
        }

        /// <summary>
        /// A missing user or one that is not a Child yields null, as does GetActiveStatistics.
        /// </summary>
        public UserStatistic GetStatistics(string userId)
        {
            var optionalUser = userProvider.GetUser(userId);
            return GetStatistics(optionalUser);
        }

        public UserStatistic GetActiveStatistics()
        {
            var optionalActiveUser = userProvider.GetActiveUser();
            return GetStatistics(optionalActiveUser);
        }

        public float TodayStreakProgress()
        {
            var optionalActiveUser = userProvider.GetActiveUser();
            return GetStreakProgress(optionalActiveUser);
        }

        /// <summary>
        /// Picks the badge with the highest streak threshold not above the current streak. Example:
        /// badges 3, 7 and 14 with a streak of 9 give the 7 badge. A streak of 2, or 0, gives null.
        /// </summary>
        public Badge GetStreakBadge(string userId)
        {
            var optionalStatistic = GetStatistics(userId);
            if (optionalStatistic != null && optionalStatistic.currentStreak > 0)
            {
                return badgeProvider.GetStreakBadges().OrderByDescending(badge => badge.streak)
                    .FirstOrDefault(badge => badge.streak <= optionalStatistic.currentStreak);
            }

            return null;
        }

        public int GetCurrentStreak(string userId)
        {
            var optionalStatistic = GetStatistics(userId);
            if (optionalStatistic != null)
            {
                return optionalStatistic.currentStreak;
            }

            return 0;
        }

        public float TodayStreakProgress(string userId)
        {
            var optionalUser = userProvider.GetUser(userId);
            return GetStreakProgress(optionalUser);
        }

        /// <summary>
        /// Converts the stored user data to a ProgressData, with a null timeSpent counted as 0, and
        /// delegates to the private overload.
        /// </summary>
        public float GetBookReadingProgres(Book book, BookUserData data)
        {
            if (book == null || data == null) return 0;
            var progressData = new ProgressData
            {
                timeSpent = data.timeSpent ?? 0, bookId = book.id, pagesVisited = data.pagesVisited
            };
            return GetBookReadingProgres(book, progressData);
        }
        
        /// <summary>
        /// Same as above, but the book is looked up by id in DatabaseTables.bookTable; an unknown
        /// id gives 0.
        /// </summary>
        public float GetBookReadingProgres(string bookId, BookUserData data)
        {
            var book = DatabaseTables.bookTable.GetById(bookId);
            if ( book == null || data == null) return 0;
            var progressData = new ProgressData
            {
                timeSpent = data.timeSpent ?? 0, bookId = bookId, pagesVisited = data.pagesVisited
            };
            return GetBookReadingProgres(book, progressData);
        }

        /// <summary>
        /// Progress is the smaller of the page share and the narration share, and the narration
        /// share reaches 1 at 60% of NarrationTime. Example: 5 of 10 pages visited gives 0.5;
        /// timeSpent 30 with NarrationTime 100 gives 30/60 = 0.5; the result is 0.5. A zero page
        /// count or zero narration time counts that part as complete, and a read flag
        /// short-circuits to 1.
        /// </summary>
        private float GetBookReadingProgres(Book book, ProgressData data)
        {
            if (book == null || data == null) return 0;
            if (data.read) return 1;

            var pageProgress = book.numberOfPages == 0 ? 1f : (float) (data.pagesVisited?.Length ?? 0) / book.numberOfPages;
            var narrationProgress = book.NarrationTime == 0 ? 1 : Math.Min(data.timeSpent / (book.NarrationTime * 0.6f), 1f);
            return Math.Min(pageProgress, narrationProgress);
        }


        /// <summary>
        /// Returns the number of whole days from the earliest qualifying day of the last
        /// consecutive run of unsent sessions up to today. A qualifying session belongs to this
        /// user and lasts at least StreakTime. Example: qualifying sessions on Monday and Tuesday,
        /// with today Wednesday, set lastDay to Monday and return 2. Sessions are walked in array
        /// order.
        /// </summary>
        float GetStreakProgress(User me)
        {
            var lastDay = new DateTime();
            if (me is Child child)
            {
                var statistic = child.statistics == null
                    ? new UserStatistic {date = DateTime.MinValue, userId = me.id}
                    : child.statistics.Copy();
                if (bookReadingDataProvider != null)
                {
                    var notSentReadingDatas = bookReadingDataProvider.GetNotSent();
                    for (int i = 0; i < notSentReadingDatas.Length; i++)
                    {
                        if (i == 0 && lastDay == new DateTime() && notSentReadingDatas[i].userId == me.id && notSentReadingDatas[i].duration >= StreakTime)
                        {
                            lastDay = notSentReadingDatas[i].startedAt.Date;
                        }

                        // For later sessions, lastDay can also move back to an earlier qualifying
                        // date within the same run.
                        if (i > 0)
                        {
                            // A calendar gap between neighbouring sessions clears the found day,
                            // so only the last consecutive run counts; the same day is no gap.
                            if (notSentReadingDatas[i].startedAt.Date.AddDays(-1) >
                                notSentReadingDatas[i - 1].startedAt.Date )
                            {
                                // The gap test compares neighbouring sessions of any user, so
                                // another user's session can also split a run.
                                lastDay = new DateTime();
                            }

                            if (lastDay == new DateTime() && notSentReadingDatas[i].userId == me.id && notSentReadingDatas[i].duration >= StreakTime)
                            {
                                lastDay = notSentReadingDatas[i].startedAt.Date;
                            }
                            
                            if (notSentReadingDatas[i].startedAt.Date < lastDay.Date && notSentReadingDatas[i].userId == me.id && notSentReadingDatas[i].duration >= StreakTime)
                            {
                                lastDay = notSentReadingDatas[i].startedAt.Date;
                            }
                        }
                    }

                    // With no qualifying session in the last run, the stored streak is kept.
                    if (lastDay == new DateTime())
                        return statistic.currentStreak;
                }

                return (float)Now.Date.Subtract(lastDay.Date).TotalDays;
            }

            return 0f;
        }

        /// <summary>
        /// Non-Child users get null. The stored statistic is copied, so the child's own statistics
        /// object is not modified.
        /// </summary>
        private UserStatistic GetStatistics(User me)
        {
            if (me is Child child)
            {
                var result = child.statistics == null
                    ? new UserStatistic {date = DateTime.MinValue, userId = me.id}
                    : child.statistics.Copy();

                if (bookReadingDataProvider != null)
                {
                    // Filtered lazily, so each later enumeration re-runs the filter over the same
                    // array.
                    var relevantData = bookReadingDataProvider.GetNotSent().Where(data => data.userId == me.id);
                    // Captured before merging, so token counting and the weekly roll use the
                    // stored date, not the newly merged sessions.
                    var lastDateTime = result.date;
                    result = AddReleventData(result, relevantData);
                    // Replaces the streak that AddReleventData counted with the run-based value
                    // from GetStreakProgress.
                    result.currentStreak = (int) GetStreakProgress(me);

                    // One week after the last stored date, this week's tokens become last week's;
                    // after a longer gap both are old and start from zero.
                    var weeksGap = (StartOfWeek(Now) - StartOfWeek(lastDateTime)).Days;
                    if (weeksGap >= 7)
                    {
                        result.lastWeekTokenCount = weeksGap == 7 ? result.thisWeekTokenCount : 0;
                        result.thisWeekTokenCount = 0;
                    }

                    // Tokens are only added when both the book provider and the user data provider
                    // are set.
                    if (bookProvider != null && bookUserDataProvider != null)
                    {
                        var earned = GetEarnedTokens(relevantData, lastDateTime, me);
                        // The offline bonus only applies when no tokens were earned above, and it
                        // looks at all of this user's unsent sessions, not only those after the
                        // stored date.
                        earned = CountOfflineStreakBonus(earned.Item1, earned.Item2, earned.Item3, relevantData.ToArray());
                        result.totalTokenCount += earned.Item3;
                        result.thisWeekTokenCount += earned.Item2;
                        result.lastWeekTokenCount += earned.Item1;
                    }
                }
                
                // Each config entry "day:tokens" becomes an int pair; for example "7:50" sets
                // rewardTokens to 50 when currentStreak is exactly 7. A malformed entry makes
                // int.Parse throw, and a repeated day makes ToDictionary throw.
                var streakBonus = DatabaseTables.configDataTable.GetStringArray("streak_bonus_steps").Select(item => item.Split(':')).ToDictionary(s => int.Parse(s[0]), s => int.Parse(s[1]));
                if (streakBonus.Keys.ToArray().Contains(result.currentStreak))
                {
                    result.rewardTokens = streakBonus[result.currentStreak];
                }
                return result;
            }
            return null;
        }

        /// <summary>
        /// Only runs when all three counts are zero. Each config day key is checked against the
        /// sessions in array order. A key of n grants its bonus to all three counts when the first
        /// session started exactly n days before DateTime.Now (not the shared Now), there are at
        /// least n sessions, and each of the first n sessions lasts at least StreakTime.
        /// </summary>
        private static (int,int,int) CountOfflineStreakBonus(int lastWeek, int weekToken, int totelToken, BookReadingData[] notSentReadingDatas)
        {
            var streakBonus = DatabaseTables.configDataTable.GetStringArray("streak_bonus_steps")
                .Select(item => item.Split(':')).ToDictionary(s => s[0], s => int.Parse(s[1]));
            
            if (lastWeek == 0 && weekToken == 0 && totelToken == 0)
            {
                if (notSentReadingDatas == null || notSentReadingDatas.Length == 0)
                    return (lastWeek, weekToken, totelToken);
                var days = streakBonus.Keys.ToArray();
                // The buffer is sized from the last config key, so an empty config makes Last
                // throw. The buffer grows when there are more sessions than that; unused slots
                // stay 0.
                float[] data = new float[int.Parse(days.Last())];
                if (notSentReadingDatas.Length > data.Length)
                {
                    data = new float[notSentReadingDatas.Length];
                }

                for (int i = 0; i < notSentReadingDatas.Length; i++)
                {
                    data[i] = notSentReadingDatas[i].duration;
                }
                foreach (string day in days)
                {
                    var intDay = int.Parse(day);
                    if (notSentReadingDatas[0].startedAt.Date == DateTime.Now.AddDays(-intDay).Date &&
                        notSentReadingDatas.Length >= intDay)
                    {
                        var allDaysLongEnough = true;
                        for (int i = 0; i < intDay; i++)
                        {
                            if (data[i] < StreakTime)
                            {
                                allDaysLongEnough = false;
                                break;
                            }
                        }

                        if (allDaysLongEnough)
                        {
                            lastWeek += streakBonus[day];
                            weekToken += streakBonus[day];
                            totelToken += streakBonus[day];
                        }
                    }
                }
            }
            return (lastWeek, weekToken, totelToken);
        }

        public static readonly DayOfWeek weekStartDay = DayOfWeek.Monday;
        public static DateTime Now = DateTime.Now;
        public static float   StreakTime = 1200f; //20 daqiqa
        /// <summary>
        /// Merges unsent sessions started after the stored date into a copy of the statistic. It
        /// updates the total, today and this week's read time and the day streak. Sessions at or
        /// before the stored date-time are ignored, and with none left the copy is returned
        /// unchanged.
        /// </summary>
        public static UserStatistic AddReleventData(UserStatistic statistic,
            IEnumerable<BookReadingData> relevantData)
        {
            var result = statistic.Copy();
            var today = Now.Date;
            var thisWeek = StartOfWeek(Now);

            var lastDateTime = result.date.Date;

            var lastWeek = StartOfWeek(lastDateTime);

            relevantData = relevantData.Where(data => data.startedAt > result.date);

            if (relevantData.Count() == 0)
                return result;
            
            var readToday = lastDateTime == today;
            var readThisWeek = lastWeek == thisWeek;
            // Today's and this week's totals start from zero when the stored date falls in an
            // earlier period, so only the new sessions of the current period count.
            if (!readToday)
                result.todayReadTime = 0;
            
            if (!readThisWeek)
                result.thisWeekReadTime = 0;

            foreach (var data in relevantData)
            {
                var dataTime = data.startedAt;
                result.totalReadTime += data.duration;

                if (dataTime.Date.Equals(today))
                {
                    result.todayReadTime += data.duration;
                }

                if (StartOfWeek(dataTime).Equals(thisWeek))
                {
                    result.thisWeekReadTime += data.duration;
                }
            }

            // Counted from the stored day, so 0 means the stored date is today.
            var dayCount = (today - lastDateTime.Date).TotalDays;
            // On the same day, the streak grows only when this merge pushes today's time across
            // StreakTime, so crossing it once counts once.
            if (dayCount == 0 && statistic.todayReadTime < StreakTime &&
                result.todayReadTime >= StreakTime)
            {
                result.currentStreak += 1;
            }
            // Walks each day after the stored one. Example: stored Monday, today Thursday, so
            // dayCount is 3. A qualifying Tuesday adds 1. A short Wednesday moves the streak into
            // lastMonthStreak and resets it to 0. A short Thursday does not reset, because today
            // is the final day.
            for (int day = 1; day <= dayCount; day++)
            {
                var nextDay = lastDateTime.Date.AddDays(day);
                if (relevantData.Where(data => data.startedAt.Date == nextDay).Sum(data => data.duration) >= StreakTime)
                {
                    result.currentStreak += 1;
                }
                else if (day < dayCount)
                {
                    result.lastMonthStreak = result.currentStreak;
                    result.currentStreak = 0;
                    if (result.longesStreak < result.lastMonthStreak)
                        result.longesStreak = result.lastMonthStreak;
                }
            }

            if (result.longesStreak < result.currentStreak)
                result.longesStreak = result.currentStreak;
            
            return result;
        }

        /// <summary>
        /// Counts experience points for books that become complete through sessions after fromDate.
        /// A book counts at most once per call, because it is marked read and later sessions hit
        /// the already-complete branch. Points go to the total always, to the weekly count when the
        /// session falls in the current week of Now, and to last week when it falls in the week
        /// before.
        /// </summary>
        public (int lastWeek, int weekToken, int totelToken) GetEarnedTokens(
            IEnumerable<BookReadingData> relevantData, DateTime fromDate, User me)
        {
            relevantData = relevantData.Where(data => data.startedAt > fromDate);
            if (relevantData.Count() == 0)
                return (0, 0, 0);
            var relevantBookIds = relevantData.Select(data => data.bookId).Distinct();
            var books = bookProvider.GetAll();
            if (books.Where(data => relevantBookIds.Contains(data.id)).Count() == 0)
                return (0, 0, 0);

            var bookUserDatas = bookUserDataProvider.GetAll()
                .Where(data => data.userId == me.id && relevantBookIds.Contains(data.bookId)).Select(
                    data => new ProgressData
                    {
                        bookId = data.bookId,
                        pagesVisited = data.pagesVisited.ToArray(),
                        timeSpent = data.timeSpent ?? 0
                    }).ToList();
            int lastWeek = 0;
            int weeklyToken = 0;
            int totelToken = 0;

            foreach (var data in relevantData)
            {
                // A session whose book is missing gives progress 0, so it never awards points.
                var book = books.FirstOrDefault(bData => bData.id == data.bookId);

                var oldData = bookUserDatas.FirstOrDefault(bData => bData.bookId == data.bookId);
                // A book with no stored data starts from the session's own pages and duration; for
                // stored books only the pages are merged.
                if (oldData == null)
                {
                    oldData = new ProgressData{bookId = data.bookId, pagesVisited = data.pagesVisited, timeSpent = data.duration};
                    bookUserDatas.Add(oldData);
                }
                else
                {
                    var oldProgress = GetBookReadingProgres(book, oldData);
                    if (oldProgress >= 1)
                    {
                        oldData.read = true;
                        continue;
                    }

                    oldData.pagesVisited = oldData.pagesVisited.Union(data.pagesVisited).Distinct().ToArray();
                }

                if (GetBookReadingProgres(book, oldData) >= 1)
                {
                    oldData.read = true;
                    totelToken += book.experiencePoints;
                    var sessionStart = data.startedAt;

                    if (StartOfWeek(Now) == StartOfWeek(sessionStart))
                    {
                        weeklyToken += book.experiencePoints;
                    }
                    
                    if (StartOfWeek(Now.AddDays(-7)) == StartOfWeek(sessionStart))
                    {
                        lastWeek += book.experiencePoints;
                    }
                }
            }
            return (lastWeek, weeklyToken, totelToken);
        }

        /// <summary>
        /// Returns the Monday at or before dt, at midnight. Example: a Sunday gives (7 + (0 - 1)) %
        /// 7 = 6 days back, and a Wednesday gives (7 + 2) % 7 = 2.
        /// </summary>
        private static DateTime StartOfWeek(DateTime dt)
        {
            int diff = (7 + (dt.DayOfWeek - weekStartDay)) % 7;
            return dt.AddDays(-1 * diff).Date;
        }
        
        /// <summary>
        /// Builds a new BookUserData that merges the session's pages with the stored ones without
        /// duplicates and adds the session duration to the stored time. With no stored data it uses
        /// the session's ids, pages and duration.
        /// </summary>
        public BookUserData AddReadingData(BookUserData data, BookReadingData readingData)
        {
            var pagesVisited = data != null ? readingData.pagesVisited.Union(data.pagesVisited).Distinct().ToArray() : readingData.pagesVisited;
            return new BookUserData
            {
                bookId = data?.bookId ?? readingData.bookId,
                userId = data?.userId ?? readingData.userId,
                pagesVisited = pagesVisited,
                timeSpent = data == null ? readingData.duration : data.timeSpent + readingData.duration
            };
        }
        
        
        /// <summary>
        /// A mutable working copy used while counting tokens; read marks a book already treated as
        /// complete.
        /// </summary>
        private class ProgressData
        {
            public string bookId;
            public int[] pagesVisited;
            public float timeSpent;
            public bool read;
        }
    }
}

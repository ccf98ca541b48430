// Stands in for the app's back end: the child's statistics and earned badges, computed from the
// reading sessions the server stored.
using System;
using System.Collections.Generic;
using System.Linq;
using Calrorio.DataConnection.Model;

namespace Calrorio.Server
{
    static class Statistics
    {
        /// <summary>Seconds read in one day for the day to count in a streak (the app's own threshold).</summary>
        public const float StreakSeconds = 1200f;

        static DateTime StartOfWeek(DateTime d) => d.Date.AddDays(-(((int)d.DayOfWeek + 6) % 7));

        public static UserStatistic For(Store store, string childId)
        {
            var mine = store.Readings.Where(r => r.userId == childId).OrderBy(r => r.startedAt).ToList();
            var today = DateTime.Now.Date;
            var thisWeek = StartOfWeek(today);
            var s = new UserStatistic
            {
                userId = childId,
                date = mine.Count > 0 ? mine[^1].startedAt : DateTime.Now,
                totalReadTime = mine.Sum(r => r.duration),
                todayReadTime = mine.Where(r => r.startedAt.Date == today).Sum(r => r.duration),
                thisWeekReadTime = mine.Where(r => StartOfWeek(r.startedAt) == thisWeek).Sum(r => r.duration),
            };

            var days = mine.GroupBy(r => r.startedAt.Date).Where(g => g.Sum(r => r.duration) >= StreakSeconds).Select(g => g.Key).ToList();
            var runs = Runs(days);
            s.longesStreak = runs.Select(r => r.length).DefaultIfEmpty().Max();
            s.lastMonthStreak = Runs(days.Where(d => d > today.AddDays(-30)).ToList()).Select(r => r.length).DefaultIfEmpty().Max();
            s.currentStreak = runs.Where(r => r.end >= today.AddDays(-1)).Select(r => r.length).FirstOrDefault();

            foreach (var (book, when) in Completed(store, mine))
            {
                s.totalTokenCount += book.experiencePoints;
                if (StartOfWeek(when) == thisWeek) s.thisWeekTokenCount += book.experiencePoints;
                if (StartOfWeek(when) == thisWeek.AddDays(-7)) s.lastWeekTokenCount += book.experiencePoints;
            }
            s.rewardTokens = StreakBonus(store.Config("streak_bonus_steps")).GetValueOrDefault(s.currentStreak);
            return s;
        }

        /// <summary>Badges whose books the child has all read through, and streak badges its longest streak reached.</summary>
        public static string[] Badges(Store store, string childId, UserStatistic statistic)
        {
            var read = Completed(store, store.Readings.Where(r => r.userId == childId).OrderBy(r => r.startedAt)).Select(c => c.book.id).ToHashSet();
            return store.Tables["badges"].Cast<Badge>()
                .Where(b => b.streak is int streak ? statistic.longesStreak >= streak : b.bookIds?.Length > 0 && b.bookIds.All(read.Contains))
                .Select(b => b.id).ToArray();
        }

        /// <summary>Runs of consecutive days in a sorted list, each with its last day.</summary>
        static List<(DateTime end, int length)> Runs(List<DateTime> days)
        {
            var runs = new List<(DateTime end, int length)>();
            foreach (var day in days)
            {
                if (runs.Count > 0 && runs[^1].end == day.AddDays(-1)) runs[^1] = (day, runs[^1].length + 1);
                else runs.Add((day, 1));
            }
            return runs;
        }

        /// <summary>Each book whose pages the sessions visited all of, with the session that completed it.</summary>
        static IEnumerable<(Book book, DateTime when)> Completed(Store store, IEnumerable<BookReadingData> sessions)
        {
            var books = store.Books.ToDictionary(b => b.id);
            foreach (var group in sessions.Where(r => r.bookId != null && books.ContainsKey(r.bookId)).GroupBy(r => r.bookId))
            {
                var pages = new HashSet<int>();
                var book = books[group.Key];
                foreach (var r in group)
                {
                    pages.UnionWith(r.pagesVisited ?? new int[0]);
                    if (book.numberOfPages > 0 && pages.Count >= book.numberOfPages) { yield return (book, r.startedAt); break; }
                }
            }
        }

        /// <summary>"5:100,10:200" gives streak 5 → 100 tokens, streak 10 → 200.</summary>
        static Dictionary<int, int> StreakBonus(string steps) =>
            (steps ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries)
                .Select(step => step.Split(':'))
                .Where(p => p.Length == 2 && int.TryParse(p[0], out _) && int.TryParse(p[1], out _))
                .ToDictionary(p => int.Parse(p[0]), p => int.Parse(p[1]));
    }
}

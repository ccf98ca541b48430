/*
 * Queries for the presenter layer over the DatabaseTables tables: countries, books, taxonomies,
 * terms and per-user book data. Each method pulls a table's full list with GetList and filters,
 * groups or sorts it in memory, so results follow table order unless sorted. Reading progress
 * comes from statisticsProvider. Several book queries read Dashboard.currentChild inside their
 * lambdas, so a current child must be set before they run. Nothing is cached, and each call
 * rebuilds its result.
 */
using Calrorio.DataConnection.Model;
using Calrorio.DataConnection.Model.RealmLocal;
using Calrorio.DataConnection.Presenter.CustomScripts;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Calrorio.DataConnection.Presenter
{
    public static partial class Query
    {
        /// <summary>
        /// Top-level countries are the ones whose parentId is empty. A null parentId counts as
        /// empty here.
        /// </summary>
        public static List<Country> GetParentCountries()
        {
            return DatabaseTables.countryTable.GetList().FindAll(e => string.IsNullOrEmpty(e.parentId));
        }

        /// <summary>
        /// Exact string match on parentId. Passing an empty string returns the top-level countries
        /// whose parentId is empty, not null.
        /// </summary>
        public static List<Country> GetCountryByParentId(string parentCountryId)
        {
            // A null argument matches the countries whose parentId is null.
            return DatabaseTables.countryTable.GetList().FindAll(e => e.parentId == parentCountryId);
        }

        public static List<Book> FindBooksByLevelAndProgress(float targetProgress, int maxCount = 7)
        {
            // The current child is read once here; if it is null, the lambdas below throw when
            // they read its id.
            var currentUser = Dashboard.currentChild;
            // Keeps only the books this child has not started (progress exactly 0) whose level
            // falls within the child's level. The first sort adds a random 100 to 499 to
            // targetPoint times 1000. Because OrderBy is stable, that randomized order decides
            // ties in the second sort, which is by absolute distance from targetProgress. For
            // example, two books equally far from targetProgress come out in the order the jitter
            // gave them. At most maxCount books, 7 by default, are returned.
            return DatabaseTables.bookTable.GetList().FindAll(e =>
            Calrorio.DataConnection.LocalDb.DatabaseTables.statisticsProvider.GetBookReadingProgres(e.id, currentUser.id) == 0 &&
            LevelInfo.CheckWithinLevel(currentUser.level, e.level.ToEnum<EBookLevel>()))
                .OrderBy(e => e.targetPoint * 1000 + UnityEngine.Random.Range(100, 500))
                .Select(e => new k<Book, int>(e, DatabaseTables.statisticsProvider.GetBookReadingProgres(e.id, currentUser.id)))
                .OrderBy(e => Mathf.Abs(e.targetPoint - targetProgress))
                .Select(e => e.mainvalue)
                .Take(maxCount)
                .ToList();
        }

        public static List<Taxonomy> GetOrderedDiscoverScreenTaxonomies()
        {
            // discoverScreenOrder is nullable, and a null compares false against > 0. So null,
            // zero and negative orders are all dropped, and .Value is always present in the sort.
            return DatabaseTables.taxonomyTable.GetList()
                .FindAll(e => e.discoverScreenOrder > 0)
                .OrderBy(e => e.discoverScreenOrder.Value)
                .ToList();
        }

        public static List<Taxonomy> GetOrderedSearchScreenTaxonomies()
        {
            // The same null and non-positive exclusion applies, using searchScreenOrder.
            return DatabaseTables.taxonomyTable.GetList()
                .FindAll(e => e.searchScreenOrder > 0)
                .OrderBy(e => e.searchScreenOrder.Value)
                .ToList();
        }

        /// <summary>
        /// Builds the short term list for a book row. It takes the lowest-order level term, then
        /// the lowest-order lexile term, then one lowest-order term from each taxonomy among the
        /// remaining terms, and returns their names. Each taxonomy contributes one name however
        /// many of its terms the book has. For example, two genre terms with orders 3 and 1 yield
        /// only the order-1 name.
        /// </summary>
        public static List<string> GetBookRowTerms(Book book)
        {
            var dbTerms = DatabaseTables.termTable.GetList().Where(e => book.terms.Contains(e.id));

            var ordered = new List<Term>();

            var experienceTerms = dbTerms.Where(e => e.slug.Contains("level-")).OrderBy(e => e.order).ToList();
            if (experienceTerms != null && experienceTerms.Count > 0)
                ordered.Add(experienceTerms[0]);

            var lexileLevelTerms = dbTerms.Where(e => e.slug.Contains("lexile-level-")).OrderBy(e => e.order).ToList();
            if (lexileLevelTerms != null && lexileLevelTerms.Count > 0)
                ordered.Add(lexileLevelTerms[0]);

            var categories = dbTerms.Where(e => !e.slug.Contains("level-")).Where(e => !e.slug.Contains("lexile-level-")).ToList();
            var categoriesByTaxonomy = new Dictionary<Taxonomy, List<Term>>();
            foreach (var item in categories)
            {
                // Terms are grouped under the Taxonomy object found for each one; if Find yields
                // null, ContainsKey throws ArgumentNullException.
                var dbTaxonomy = DatabaseTables.taxonomyTable.Find(e => e.id == item.taxonomyId);
                if (!categoriesByTaxonomy.ContainsKey(dbTaxonomy))
                    categoriesByTaxonomy.Add(dbTaxonomy, new List<Term>());
                categoriesByTaxonomy[dbTaxonomy].Add(item);
            }
            // Taxonomy groups come out in the dictionary's enumeration order, not by any taxonomy
            // order field.
            foreach (var item in categoriesByTaxonomy)
            {
                ordered.Add(item.Value.OrderBy(e => e.order).First());
            }
            return ordered.Select(e => e.name).ToList();
        }

        /// <summary>
        /// Works like the category part of GetBookRowTerms, but level and lexile terms never appear
        /// and some taxonomies are skipped by their searchScreenOrder.
        /// </summary>
        public static List<string> GetBookFilterTerms(Book book)
        {
            var dbTerms = DatabaseTables.termTable.GetList().Where(e => book.terms.Contains(e.id));
            List<string> strList = new List<string>();

            var categories = dbTerms.Where(e => !e.slug.Contains("level-")).Where(e => !e.slug.Contains("lexile-level-")).ToList();
            var categoriesByTaxonomy = new Dictionary<Taxonomy, List<Term>>();
            foreach (var item in categories)
            {
                var dbTaxonomy = DatabaseTables.taxonomyTable.Find(e => e.id == item.taxonomyId);
                if (!categoriesByTaxonomy.ContainsKey(dbTaxonomy))
                    categoriesByTaxonomy.Add(dbTaxonomy, new List<Term>());
                categoriesByTaxonomy[dbTaxonomy].Add(item);
            }
            foreach (var item in categoriesByTaxonomy)
            {
                var searchScreenOrder = item.Key.searchScreenOrder;
                // A zero or negative order skips the taxonomy. A null order makes <= 0 false, so
                // those taxonomies are kept.
                if (searchScreenOrder <= 0)
                    continue;
                strList.Add(item.Value.OrderBy(e => e.order).First().name);
            }
            return strList;
        }

        /// <summary>
        /// Returns the books the child marked favourite, in bookTable order. A book with several
        /// matching rows still appears once, because the final filter runs over books.
        /// </summary>
        public static List<Book> GetFavouriteBooks(Child child)
        {
            var budList = DatabaseTables.bookUserDataTable.GetList().FindAll(d => d.userId == child.id && d.favourite == true).ToArray();
            return DatabaseTables.bookTable.GetList().FindAll(b => budList.ToList().Exists(d => d.bookId == b.id));
        }

        public static List<Book> GetReadLaterBooks(Child child)
        {
            // Follows the same pattern as GetFavouriteBooks, using the readLater flag.
            var budList = DatabaseTables.bookUserDataTable.GetList().FindAll(d => d.userId == child.id && d.readLater == true).ToArray();
            return DatabaseTables.bookTable.GetList().FindAll(b => budList.ToList().Exists(d => d.bookId == b.id));
        }

        public static List<Book> GetInProgressBooks(Child child)
        {
            // In progress means strictly between 0 and 1, so both finished (1.0) and unstarted (0)
            // books are left out. Progress is computed for every row, including other children's
            // rows, before the userId test.
            var budList = DatabaseTables.bookUserDataTable.GetList().FindAll(d => {
                float bookReadingProgres = Calrorio.DataConnection.LocalDb.DatabaseTables.statisticsProvider.GetBookReadingProgres(d.bookId, d);
                return d.userId == child.id && bookReadingProgres > 0 && bookReadingProgres < 1.0f;
            }).ToArray();
            return DatabaseTables.bookTable.GetList().FindAll(b => budList.ToList().Exists(d => d.bookId == b.id));
        }

        public static List<Book> GetRecommendedBooks(Child child)
        {
            // A book qualifies when at least one of its terms is among the child's
            // interestedTopics and InLevelSelector accepts its terms.
            return DatabaseTables.bookTable.GetList().FindAll(b => b.terms.ToList().Exists(t => child.interestedTopics.Contains(t)) && InLevelSelector(b.terms));
        }

        public static List<Book> GetTopicFilteredBooks(Term mTopic)
        {
            // Both this method and the next match a single term id against the book's terms; this
            // one takes it from a Term, the next from a raw id.
            return DatabaseTables.bookTable.GetList().FindAll(b => b.terms.ToList().Exists(t => t == mTopic.id));
        }

        public static List<Book> GetLevelTermFilteredBooks(string termId)
        {
            return DatabaseTables.bookTable.GetList().FindAll(element => element.terms.Contains(termId));
        }

        public static List<Book> GetLevelTermFilteredBooksOrderedByTargetPoint(string termId)
        {
            // Sorted ascending by the current child's reading progress, so unstarted books come
            // first. Enum.Parse throws when a book's level string is not an EBookLevel name.
            return DatabaseTables.bookTable.GetList().FindAll(element => element.terms.Contains(termId) && LevelInfo.CheckWithinLevel(LocalProfileInfoController.GetLevel(), System.Enum.Parse<EBookLevel>(element.level)))
                .OrderBy((e) =>
                {
                    var currentUser = Dashboard.currentChild;
                    return DatabaseTables.statisticsProvider.GetBookReadingProgres(e.id, currentUser.id);
                })
                .ToList();
        }

        public static List<Book> GetBooksOrderedByTargetPoint(List<Book> books)
        {
            // Orders books by how close the current child's progress is to the target progress for
            // the book's level. For example, a target of 0.5 with progresses 0.2 and 0.9 gives
            // distances 0.3 and 0.4, so the 0.2 book comes first. Ties keep the input order.
            return books
                .Select(e => new { book = e, progress = DatabaseTables.statisticsProvider.GetBookReadingProgres(e.id, Dashboard.currentChild.id) })
                .OrderBy(e => Mathf.Abs(LevelInfo.TargetProgresses[e.book.level] - e.progress))
                .Select(e => e.book)
                .ToList();
        }

        public static List<Book> GetEnglishLevelTermFilteredBooks(string termId)
        {
            // Keeps the books that contain termId and have exactly one term that parses as
            // EEnglishLevelTerms; zero or two such terms exclude the book. Enum.TryParse also
            // accepts numeric strings.
            return DatabaseTables.bookTable.GetList().FindAll(element => element.terms.Contains(termId) && element.terms.FindAll(term => System.Enum.TryParse<EEnglishLevelTerms>(term, out var englishLevelTerms)).Count == 1);
        }

        public static EEnglishLevelTerms GetEnglishLevelTermsFromBookTerms(List<string> terms)
        {
            EEnglishLevelTerms result;
            // Find returns the first term that parses, or null when none does. TryParse fails on
            // null, so a list with no such term, including an empty list, yields TERM_ID3.
            if (System.Enum.TryParse<EEnglishLevelTerms>(terms.Find(term => System.Enum.TryParse<EEnglishLevelTerms>(term, out var englishLevelTerms)), out result))
            {
                return result;
            }
            return EEnglishLevelTerms.TERM_ID3;
        }

        public static List<Country> GetLocalCountries()
        {
            // This is the complement of GetParentCountries: only countries with a non-empty
            // parentId are returned.
            return DatabaseTables.countryTable.GetList().FindAll(e => !string.IsNullOrEmpty(e.parentId));
        }

        public static bool InLevelSelector(List<string> terms)
        {
            // True when the terms contain any of three fixed term ids; an empty list gives false.
            return terms.Any(t => t == "9599e2ea-59fd-4a08-aeb0-ce7f8bbc24f6") || terms.Any(t => t == "aece67bb-2f1f-4649-873b-85966e620729") || terms.Any(t => t == "4e4e0d4c-d169-4ff8-86ad-d4020c16a412");
        }

        public static int GetLastBookPageNo(Book book)
        {
            // Starting at 0 means a book with no bookObjects returns 0. For example, objects whose
            // first parsed integers are 3, 7 and 5 give 7.
            int lastPageNo = 0;
            foreach (var bookObject in book.bookObjects)
            {
                var pageNo = RealmStatistics.IntegersFromBookObjectInfoID(bookObject.id)[0];
                lastPageNo = pageNo > lastPageNo ? pageNo : lastPageNo;
            }
            return lastPageNo;
        }
    }
}

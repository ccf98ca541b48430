/*
 * Builds the view models that screens request by query name, reading books, users, badges,
 * taxonomies and statistics from the tables in DatabaseTables. GetQueries finds those entry points
 * by reflection, and each one takes a loose parameter dictionary that it checks and casts before
 * any lookup. Missing or unknown ids return a default, mostly empty result object. The dashboard
 * queries share the static CustomScripts.Dashboard.currentChild. DashboardChildren and
 * DashboardProfileDetails fill it when it is null, while DashboardActiveStatistics and
 * DashboardBadges only read it and fall back to the first child when it is null.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using System.Linq;
using UnityEngine.Networking;
using Calrorio.DataConnection.LocalDb;
using static Calrorio.DataConnection.LocalDb.DatabaseTables;
using Calrorio.DataConnection.Model;

namespace Calrorio.DataConnection.Presenter
{
    using Book = Calrorio.DataConnection.Model.Book; // a bare Book here would be the reader (Calrorio.Book)
    public static partial class Query
    {
        /// <summary>
        /// Lists the names of public methods on Query that carry AttrPresenterQuery. The test
        /// compares the attribute's exact runtime type, so an attribute class derived from
        /// AttrPresenterQuery would not be matched. Private helpers are not returned because
        /// GetMethods() without binding flags sees only public members.
        /// </summary>
        public static List<string> GetQueries() {
            List<string> result = new List<string>();
            var methodInfos = typeof(Query).GetMethods();
            foreach (MethodInfo methodInfo in methodInfos)
            {
                var attrs = System.Attribute.GetCustomAttributes(methodInfo);  // reflection
                foreach (System.Attribute attr in attrs)
                {
                    if (attr.GetType() == typeof(AttrPresenterQuery))
                    {
                        result.Add(methodInfo.Name);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Concatenates a placeholder-image URL such as ".../200x100/FFFFFF/000000.png?text=Hi".
        /// The colours are upper-cased, and the text is appended as given, without URL encoding.
        /// </summary>
        public static string GetTestPictureUrl(int width, int height, string text, string backgroundColor, string textColor) {
            return "https://via.placeholder.com/" + width + "x" + height + "/" + backgroundColor.ToUpper() + "/" + textColor.ToUpper() + ".png?text=" + text;
        }

        [AttrPresenterQuery(acceptedParams = new string[] { "bookId" })]
        public static BookDetails BookDetails(Dictionary<string, object> queryParams) {

            // The keys are level term titles as strings ("1" to "6"). The level-taxonomy loop
            // below only uses a term whose title is one of these keys.
            var levelColors = new Dictionary<string, Color>()
            {
                { "1", new Color32(255, 229, 146, 255) },
                { "2", new Color32(214, 194, 255, 255) },
                { "3", new Color32(155, 232, 219, 255) },
                { "4", new Color32(255, 212, 172, 255) },
                { "5", new Color32(209, 219, 251, 255) },
                { "6", new Color32(243, 241, 244, 255) }
            };

            string bookId = "";
            if (queryParams != null && queryParams.ContainsKey("bookId"))
            {
                bookId = (string)queryParams["bookId"];
            }
            Debug.Log("BookDetails query run Id:" + bookId);

            BookDetails result = new BookDetails();

            // An absent or empty bookId returns a BookDetails with default fields, and no table is
            // queried.
            if (bookId == "") { return result; }

            Book mBook = DatabaseTables.bookTable.GetById(bookId, TranslationManager.GetLang());
            if (mBook == null) { return result; }
            User mActiveUser = DatabaseTables.userProvider.GetActiveUser();

            result.id = mBook.id;
            result.title = mBook.title;
            result.description = mBook.description;
            result.author = mBook.author;
            result.illustratorName = mBook.illustratorName;
            Debug.Log("BookDetails query run Id:" + bookId + "Illustrator");
            result.coverImage = new DynamicImage(mBook.coverUrls, false, false);
            Debug.Log("BookDetails query run Id:" + bookId + "Image");

            // Asks for at most two taxonomy/terms pairs. The Count checks leave the second title
            // and terms empty when the book has terms in only one displayed taxonomy.
            var taxonomiesPair = GetBookTaxonomiesJoined(mBook, 2);
            result.taxonomyTitle1 = taxonomiesPair.Count > 0 ? taxonomiesPair[0].Key : "";
            result.taxonomyTerms1 = taxonomiesPair.Count > 0 ? taxonomiesPair[0].Value : "";
            result.taxonomyTitle2 = taxonomiesPair.Count > 1 ? taxonomiesPair[1].Key : "";
            result.taxonomyTerms2 = taxonomiesPair.Count > 1 ? taxonomiesPair[1].Value : "";

            result.hasLearningMaterial = HasLearningMaterial(mBook, mActiveUser);
            var signs = HasSigns(mBook, mActiveUser);
            // The indexer throws KeyNotFoundException if the dictionary returned by HasSigns lacks
            // either key.
            result.hasAssignedSign = signs.Item1["assigned"];
            result.hasReadSign = signs.Item1["read"];

            // Favourite and read-later flags exist per child and book. For adults, or for a child
            // with no BookUserData row, they keep their default values.
            if (mActiveUser is Child)
            {
                BookUserData mBookUserData = DatabaseTables.bookUserDataTable.SelectItem<int>(d => d.bookId == mBook.id && d.userId == mActiveUser.id);
                if (mBookUserData != null)
                {
                    result.isFavourite = mBookUserData.favourite != null && mBookUserData.favourite.Value;
                    result.isReadLater = mBookUserData.readLater != null && mBookUserData.readLater.Value;
                }
            }

            // For teachers this overrides the HasLearningMaterial result above. The flag then
            // depends only on the book's link being non-empty.
            if (DatabaseTables.userProvider.GetActiveUser() is Teacher)
            {
                result.hasLearningMaterial = mBook.learningMaterialLink != "" && mBook.learningMaterialLink != null;
                result.learningMaterialLink = mBook.learningMaterialLink;
            }


            // A book is readable when it is free or when the active user has either an app or a
            // school subscription.
            result.readable = mBook.isFree || HasAppSubscription(mActiveUser) || HasSchoolSubscription(mActiveUser);

            // hasBadge is set as soon as the book references a badge id, even when the badge row
            // is missing. In that case the title and image stay unset.
            if (mBook.badges != null && mBook.badges.id != null && mBook.badges.id != "") {
                var mBookBadge = DatabaseTables.badgeTable.GetById(mBook.badges.id);
                result.hasBadge = true;
                if (mBookBadge != null) {
                    result.badgeTitle = mBookBadge.title;
                    result.badgeImage = new DynamicImage(mBookBadge.iconUrls, false, true);
                }
                
                var mChilduser = DatabaseTables.userProvider.GetActiveUser() as Child;
                if (mChilduser != null && mBook.badges != null && mChilduser.badges != null)
                {
                    if (mChilduser.badges.Contains(mBook.badges.id)) {
                        result.badgeClaimed = true; 
                    }
                }
            }

            // Defaults shown when no level term matches: the translated "level one" text and the
            // colour for key "1".
            result.level = TranslationManager._GetTranslation("level_one_text_for_query");
            // A lexileScore of 850 becomes "850L", and a score of 0 is shown as an empty string.
            result.lexileLevel = mBook.lexileScore == 0 ? "" : mBook.lexileScore + "L";
            result.experiencePoints = mBook.experiencePoints.ToString();
            
            result.levelColor = levelColors["1"];

            // The config row's value holds the taxonomy id whose terms are levels. Those terms are
            // fetched sorted by title, and the first one the book has whose title is a levelColors
            // key sets both the colour and the label, e.g. "Level 3".
            ConfigData levelTaxonomyId = DatabaseTables.configDataTable.SelectItem<int>(c => c.key == "level_taxonomy_id", null, TranslationManager.GetLang());
            if (levelTaxonomyId != null && levelTaxonomyId.key != null && levelTaxonomyId.key != "") {
                Term[] allLevels = DatabaseTables.termTable.SelectItems<string>(t => t.taxonomyId == levelTaxonomyId.value, o => o.title, TranslationManager.GetLang());
                if (mBook.terms != null && mBook.terms.Length != 0) {
                    foreach (Term term in allLevels) {
                        if (mBook.terms.Contains(term.id) && levelColors.ContainsKey(term.title)) {
                            result.levelColor = levelColors[term.title];
                            result.level = TranslationManager._GetTranslation("level_text") + " " + term.title;
                            break;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Groups the book's term titles by taxonomy title and returns up to limit pairs, ordered
        /// by each taxonomy's bookDetailsScreenOrder. Only taxonomies that have that order set are
        /// considered.
        /// </summary>
        private static List<KeyValuePair<string, string>> GetBookTaxonomiesJoined(Book mBook, int limit = 2)
        {
            var result = new List<KeyValuePair<string, string>>();
            var taxonomies = DatabaseTables.taxonomyTable.SelectItems<int>(e => e.bookDetailsScreenOrder.HasValue, e => e.bookDetailsScreenOrder.HasValue ? e.bookDetailsScreenOrder.Value : -1, TranslationManager.GetLang());
            if (taxonomies == null) return result;

            Debug.Log("[BookDetails Query] selected taxonomies: " + string.Join(", ", taxonomies.ToList()));

            var map = new Dictionary<string, List<string>>();
            // Terms are visited in the book's own order, so terms A ("Fiction") and B
            // ("Adventure") in the same taxonomy produce "Fiction, Adventure". Unknown term ids
            // and terms from non-displayed taxonomies are skipped. Two taxonomies sharing a title
            // merge into one key.
            foreach (var termId in mBook.terms ?? Array.Empty<string>())
            {
                var t = DatabaseTables.termTable.GetById(termId);
                if (t == null) continue;
                Taxonomy tax = Array.Find(taxonomies, e => e.id == t.taxonomyId);
                if (tax == null) continue;
                if (!map.ContainsKey(tax.title))
                    map[tax.title] = new List<string>();
                map[tax.title].Add(t.title);
            }

            // Walks taxonomies in screen order, so with limit 2 the first two taxonomies that have
            // at least one of the book's terms are returned. Taxonomies with no matching terms are
            // skipped and do not count toward the limit.
            foreach (var tax in taxonomies)
            {
                if (result.Count >= limit)
                    break;
                if (map.ContainsKey(tax.title))
                    result.Add(new KeyValuePair<string, string>(tax.title, string.Join(", ", map[tax.title])));
            }

            return result;
        }

        [AttrPresenterQuery]
        public static ScreenShelves SimilarBooksShelves(Dictionary<string, object> queryParams)
        {
            ScreenShelves result = new ScreenShelves();

            // Passes an empty book id, unlike SimilarBooksShelf, which takes its id from the last
            // BookDetails parameters.
            Shelf similarBooks = GetSimilarBooksShelf("", 3, false);
            result.items.Add(similarBooks);

            Debug.Log("SimilarBooksShelves query run");

            return result;
        }

        [AttrPresenterQuery]
        public static Shelf SimilarBooksShelf(Dictionary<string, object> queryParams)
        {
            string bookId = "";
            // The book id comes from the parameters last recorded for the BookDetails query, not
            // from queryParams, so this shelf follows whichever book details screen was opened
            // most recently.
            var bookDetailsParam = PresenterSourceManager.GetLastParam("BookDetails");
            if (bookDetailsParam.ContainsKey("bookId"))
            {
                bookId = (string)bookDetailsParam["bookId"];
            }
            Shelf similarBooks = GetSimilarBooksShelf(bookId, 3, false);

            Debug.Log("SimilarBooksShelf query run");

            return similarBooks;
        }

        /// <summary>
        /// Returns an empty RecommendChild when the id does not resolve to a Child. Otherwise
        /// selected mirrors that child's parentRecommended flag for the book and is false when no
        /// BookUserData row exists.
        /// </summary>
        private static RecommendChild ConvertChildToRecommendChild(string userId, string bookId) {
            RecommendChild result = new RecommendChild();
            Child mChild = DatabaseTables.userProvider.GetUser(userId) as Child;
            if (mChild != null)
            {
                result.id = mChild.id;
                result.name = mChild.GetName();
                result.selected = false;

                BookUserData mBookUserData = DatabaseTables.bookUserDataTable.SelectItem<int>(d => d.bookId == bookId && d.userId == userId);
                if (mBookUserData != null)
                {
                    result.selected = (mBookUserData.parentRecommended != null && mBookUserData.parentRecommended.Value);
                }
            }
            return result;
        }

        [AttrPresenterQuery(acceptedParams = new string[] { "bookId" })]
        public static Recommend Recommend(Dictionary<string, object> queryParams) {
            Recommend result = new Recommend();

            var mActiveUser = DatabaseTables.userProvider.GetActiveUser();
            // Only adult or teacher users get the list of children. Anyone else, including no
            // active user, gets an empty Recommend.
            if (!(mActiveUser as Adult != null || mActiveUser as Teacher != null)) {
                return result;
            }

            string bookId = "";
            if (queryParams != null && queryParams.ContainsKey("bookId"))
            {
                bookId = (string)queryParams["bookId"];
            }
            Debug.Log("Recommend query run Id:" + bookId);

            if (bookId == "") { return result; }
            Book mBook = DatabaseTables.bookTable.GetById(bookId, TranslationManager.GetLang());
            if (mBook == null) { return result; }

            result.bookId = bookId;

            // Adds one entry per non-null child, so the screen can show a checkbox per child
            // pre-ticked from the stored recommendation.
            var mChildren = DatabaseTables.userProvider.GetMyChildren();

            if (mChildren != null)
            {
                foreach (Child one in mChildren)
                {
                    if (one != null)
                    {
                        result.items.Add(ConvertChildToRecommendChild(one.id, bookId));
                    }
                }
            }

            return result;
        }

        [AttrPresenterQuery(acceptedParams = new string[] { "userIdSelections", "bookId" })]
        public static EmptyResult RecommendReq(Dictionary<string, object> queryParams) {
            EmptyResult result = new EmptyResult();

            string bookId = "";
            List<string> userIdSelections = null;
            if (queryParams != null)
            {
                if (queryParams.ContainsKey("bookId"))
                {
                    bookId = (string)queryParams["bookId"];
                }
                if (queryParams.ContainsKey("userIdSelections") && queryParams["userIdSelections"] != null)
                {
                    userIdSelections = (List<string>)queryParams["userIdSelections"];
                }
            }
            Debug.Log("RecommendReq query run Id:" + bookId);

            if (bookId == "") { return result; }

            Book mBook = DatabaseTables.bookTable.GetById(bookId, TranslationManager.GetLang());
            if (mBook == null) { return result; }

            if (userIdSelections == null) { return result; }

            var mActiveUser = DatabaseTables.userProvider.GetActiveUser();
            var mChildren = DatabaseTables.userProvider.GetMyChildren();
            List<string> mChildrenIds = new List<string>();

            if (mChildren != null)
            {
                foreach (Child one in mChildren)
                {
                    mChildrenIds.Add(one.id);
                }
            }

            // Example with children c1, c2, c3 and selections [c1]. c1 has no row, so one is
            // created and saved with true. c2 has a row, which is saved with false. c3 has no row
            // and is not selected, so nothing is written for it. Ids in selections that are not
            // the user's children are ignored.
            foreach (string childId in mChildrenIds.ToArray())
            {
                var mTargetUser = DatabaseTables.userProvider.GetUser(childId);
                if (mTargetUser != null && mTargetUser as Child != null)
                {
                    BookUserData mUserBookData = DatabaseTables.bookUserDataTable.SelectItem<int>(d => d.bookId == bookId && d.userId == childId);

                    if (mUserBookData == null && userIdSelections.Contains(childId))
                    {
                        mUserBookData = new BookUserData();
                        mUserBookData.bookId = bookId;
                        mUserBookData.userId = childId;
                    }
                    if (mUserBookData != null)
                    {
                        // The copy returned by Copy() is modified and saved, not the instance
                        // returned by SelectItem.
                        mUserBookData = mUserBookData.Copy();
                        mUserBookData.parentRecommended = userIdSelections.Contains(childId);
                        DatabaseTables.bookUserDataTable.Save(mUserBookData, TranslationManager.GetLang());
                    }
                }
            }
            return result;
        }

        [AttrPresenterQuery(acceptedParams = new string[] { "bookId", "alreadyClaimed", "rewardsShown" })]
        public static BookRewards BookRewards(Dictionary<string, object> queryParams)
        {
            BookRewards result = new BookRewards();
            // Any missing, null or empty bookId returns a default BookRewards. alreadyClaimed and
            // rewardsShown must be boxed bools when present, or the casts throw
            // InvalidCastException.
            if (queryParams == null) return result;
            if (!queryParams.ContainsKey("bookId")) return result;
            if ((string)queryParams["bookId"] == null) return result;
            if ((string)queryParams["bookId"] == "") return result;

            if (queryParams.ContainsKey("alreadyClaimed"))
            {
                result.alreadyClaimed = (bool)queryParams["alreadyClaimed"];
            }
            if (queryParams.ContainsKey("rewardsShown"))
            {
                result.rewardsShown = (bool)queryParams["rewardsShown"];
            }

            Book mBook = DatabaseTables.bookTable.GetById((string)queryParams["bookId"], TranslationManager.GetLang());
            if (mBook == null) return result;
            // Shows the book's experience points with an "x" suffix, e.g. 20 becomes "20x".
            result.earnedTokens = mBook.experiencePoints + "x";

            if (mBook.badges != null)
            {
                var badge = DatabaseTables.badgeTable.GetById(mBook.badges.id);
                if (badge != null)
                {
                    result.badgeTitle = badge.title;
                    if (badge.iconUrls != null)
                    {
                        result.badgeImage = new DynamicImage(badge.iconUrls, false, false);
                    }
                }
            }

            var activeUser = DatabaseTables.userProvider.GetActiveUser();
            // Rewards are shown only when the caller asked for them, the active user is a child
            // and the rewards were not already claimed. For example, true with a teacher user
            // gives false.
            result.rewardsShown = result.rewardsShown && activeUser as Child != null && !result.alreadyClaimed;

            result.items.Add(GetYouMayAlsoLikeShelf((string)queryParams["bookId"], 4, true));
            // Counts the entries in items, which holds the single you-may-also-like shelf added
            // above, not the books inside that shelf.
            result.bookTotalCount = result.items.Count + "";
            return result;
        }

        /// <summary>
        /// Non-child or null users get zeroed read times and leave the other statistics unset.
        /// </summary>
        private static DashboardStatistics GetUserDashboardStatistics(User targetUser)
        {
            DashboardStatistics result = new DashboardStatistics();

            result.todayReadTime = 0 + " " + TranslationManager._GetTranslation("m");
            result.totalReadTime = 0 + " " + TranslationManager._GetTranslation("h") + " " + 0 + " " + TranslationManager._GetTranslation("m");

            if (targetUser != null && targetUser as Child != null)
            {
                UserStatistic mUserStatistic = DatabaseTables.statisticsProvider.GetStatistics(targetUser.id);

                result.thisWeekTokenCount = mUserStatistic.thisWeekTokenCount + TranslationManager._GetTranslation("coins_text");
                result.lastWeekTokenCount = mUserStatistic.lastWeekTokenCount+"";
                result.totalTokenCount = mUserStatistic.totalTokenCount+"";
                // Converts seconds to rounded minutes, e.g. 100 s gives 1.67, which rounds to 2
                // and displays as "2 mins". Mathf.Round sends exact halves to the even number, so
                // 150 s shows "2 mins".
                result.todayReadTime = (int)Mathf.Round(mUserStatistic.todayReadTime / 60f) + " " + TranslationManager._GetTranslation("mins");

                // The ranges do not overlap, so at most one flag is true. A streak of 7 sets only
                // fiveDayStreak, and a streak of 1 sets none.
                result.twoDayStreak = (mUserStatistic.currentStreak >= 2 && mUserStatistic.currentStreak < 5);
                result.fiveDayStreak = (mUserStatistic.currentStreak >= 5 && mUserStatistic.currentStreak < 10);
                result.tenDayStreak = (mUserStatistic.currentStreak >= 10 && mUserStatistic.currentStreak < 20);
                result.twentyDayStreak = (mUserStatistic.currentStreak >= 20);

                result.currentStreak = mUserStatistic.currentStreak + "";
                // Compares the formatted string, so only streaks 0 and 1 use the singular "day"
                // text, and every other value uses "days".
                if (result.currentStreak == "0" || result.currentStreak == "1")
                {
                    result.currentStreak = result.currentStreak + " " + TranslationManager._GetTranslation("day_text");
                }
                else
                {
                    result.currentStreak = result.currentStreak + " " + TranslationManager._GetTranslation("days_text");
                }

                // Splits total seconds into hours and remaining minutes. For example, 3700 s gives
                // hours 1 and (3700 − 3600) / 60 = 1.67, which rounds to 2, producing "1 h 2 m".
                int hours = Mathf.FloorToInt(mUserStatistic.totalReadTime / 3600f);
                int minutes = (int)Mathf.Round((mUserStatistic.totalReadTime - (hours * 60 * 60)) / 60f);
                result.totalReadTime = hours + " " + TranslationManager._GetTranslation("h") + " " + minutes + " " + TranslationManager._GetTranslation("m");

                int totalBadges = 0;
                string[] claimedBadges = ((Child)targetUser).badges;
                // Counts the badges the child has claimed, considering only badges linked to at
                // least one book.
                foreach (var mBadge in DatabaseTables.badgeTable.GetAll(TranslationManager.GetLang())) {
                    if (claimedBadges != null && claimedBadges.Contains(mBadge.id) && mBadge.bookIds.Length > 0) {
                        totalBadges++;
                    }
                }
                result.totalBadges = totalBadges + "";
            }
            return result;
        }

        /// <summary>
        /// A child always sees their own data, whatever targetUserId is. Other users get the
        /// requested user, or their first child when the id is empty or unknown. With no active
        /// user the result is null.
        /// </summary>
        public static User GetDashboardTargetUserByParam(string targetUserId) {
            User result = null;

            User mActiveUser = DatabaseTables.userProvider.GetActiveUser();
            if (mActiveUser != null)
            {
                if (mActiveUser as Child != null)
                {
                    result = mActiveUser;
                }
                else
                {
                    if (targetUserId != "")
                    {
                        User mTargetUser = DatabaseTables.userProvider.GetUser(targetUserId);
                        result = mTargetUser != null ? mTargetUser : DatabaseTables.userProvider.GetMyChildren().FirstOrDefault();
                    }
                    else
                    {
                        result = DatabaseTables.userProvider.GetMyChildren().FirstOrDefault();
                    }
                }
            }
            return result;
        }

        [AttrPresenterQuery]
        public static DashboardStatistics DashboardActiveStatistics(Dictionary<string, object> queryParams)
        {
            // The target is the current dashboard child when set, otherwise the fallback chosen by
            // GetDashboardTargetUserByParam.
            return GetUserDashboardStatistics(
                         GetDashboardTargetUserByParam(
                            CustomScripts.Dashboard.currentChild == null ? "" : CustomScripts.Dashboard.currentChild.id
                            )
                       );
        }

        [AttrPresenterQuery]
        public static DashboardChildren DashboardChildren(Dictionary<string, object> queryParams)
        {
            DashboardChildren result = new DashboardChildren();

            User mActiveUser = DatabaseTables.userProvider.GetActiveUser();
            // Initialising the shared dashboard child here lets later dashboard queries that only
            // read it resolve the same user.
            if (CustomScripts.Dashboard.currentChild == null)
            {
                CustomScripts.Dashboard.currentChild = GetDashboardTargetUserByParam("");
            }

            if (UserIsTeacherOrParent(mActiveUser))
            {
                var mChildren = DatabaseTables.userProvider.GetMyChildren();
                if (mChildren != null)
                {
                    // Builds one Profile per child in GetMyChildren order, and the first profile
                    // gets isFirst.
                    for (int i = 0; i < mChildren.Count(); i++)
                    {
                        Profile profile = CreateProfileFromUser(mChildren.ElementAt(i));
                        if (i == 0) {
                            profile.isFirst = true;
                        }
                        if (i == 2) {
                            profile.isLast = true;
                        }
                        result.items.Add(profile);
                    }
                }
            }
            return result;
        }

        [AttrPresenterQuery]
        public static Profile DashboardAccount(Dictionary<string, object> queryParams)
        {
            Profile result = new Profile();

            User mActiveUser = DatabaseTables.userProvider.GetActiveUser();
            if (mActiveUser != null) {
                // Profile of the active user, not of the selected child. With no active user an
                // empty Profile is returned.
                result = CreateProfileFromUser(mActiveUser);
            }

            return result;
        }

        [AttrPresenterQuery]
        public static Profile DashboardProfileDetails(Dictionary<string, object> queryParams)
        {
            Profile result = new Profile();

            // Same initialisation of the shared dashboard child as in DashboardChildren, so this
            // query also works when run first.
            if (CustomScripts.Dashboard.currentChild == null) {
                CustomScripts.Dashboard.currentChild = GetDashboardTargetUserByParam("");
            }
            User targetUser = GetDashboardTargetUserByParam(CustomScripts.Dashboard.currentChild == null ? "" : CustomScripts.Dashboard.currentChild.id);

            if (targetUser != null)
            {
                result = CreateProfileFromUser(targetUser);
            }

            return result;
        }

        /// <summary>
        /// Maps a model badge to the view badge. claimed is true only when the user is a child
        /// whose badge ids include this badge. With getBooks the badge lists all its books as shelf
        /// items; otherwise it only records the first book's id, which stays unset when the badge
        /// has no books.
        /// </summary>
        public static Badge CreateBadgeFromModel(Calrorio.DataConnection.Model.Badge mBadge, User user, bool getBooks = false) {
            Badge result = new Badge();
            result.title = mBadge.title;
            result.id = mBadge.id;

            if (mBadge.iconUrls != null)
            {
                result.icon = new DynamicImage(mBadge.iconUrls, false, false);
            }

            if (user != null)
            {
                var childUser = user as Child;
                if (childUser != null && childUser.badges != null && childUser.badges.Length != 0)
                {
                    if (childUser.badges.Contains(mBadge.id)) result.claimed = true;
                }
            }

            if (getBooks)
            {
                foreach (string bookId in mBadge.bookIds)
                {
                    Book mBook = DatabaseTables.bookTable.GetById(bookId, TranslationManager.GetLang());
                    result.items.Add(ConvertBookToShelfBook(mBook, false));
                }
            }
            else
            {
                if (mBadge.bookIds.Length != 0) {
                    result.bookId = mBadge.bookIds[0];
                }
            }

            return result;
        }

        [AttrPresenterQuery]
        public static Badges DashboardBadges(Dictionary<string, object> queryParams)
        {
            Badges result = new Badges();

            User targetUser = GetDashboardTargetUserByParam(CustomScripts.Dashboard.currentChild == null ? "" : CustomScripts.Dashboard.currentChild.id);

            int i = 0;
            foreach (var mBadge in DatabaseTables.badgeTable.GetAll(TranslationManager.GetLang()))
            {
                Badge badge = CreateBadgeFromModel(mBadge, targetUser);

                // Claimed badges keep their table index as order and unclaimed ones get 10000 +
                // index. For example, claimed badge 3 gets 3 and unclaimed badge 1 gets 10001, so
                // the sort lists claimed badges first and each group keeps table order while there
                // are fewer than 10000 badges.
                badge.order = badge.claimed ? i : 10000 + i;
                result.items.Add(badge);
                i++;
            }

            // OrderBy is a stable sort, so badges with equal order keep their insertion order. The
            // cast assumes every entry in items is a Badge.
            result.items = result.items.OrderBy(e => ((Badge)e).order).ToList();

            return result;
        }

    }
}

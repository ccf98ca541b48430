/*
 * Builds presenter view models for the dashboard, FAQ and book shelves from the local database
 * tables, in the current translation language, for the dashboard's selected child or the active
 * user. Methods marked AttrPresenterQuery take a parameter dictionary and return a filled model,
 * or an empty one when a required parameter is missing. Each shelf builder picks model books by
 * its own rule and sends every one through ConvertBookToShelfBook, which works out the per-user
 * signs, readability and a cover size. The filter helpers turn a user or a book into lists of term
 * ids within a configured taxonomy.
 */
using Calrorio.DataConnection.Presenter;
using Calrorio.DataConnection.Presenter.CustomScripts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Calrorio.DataConnection.Model;
using Calrorio.DataConnection.LocalDb;

namespace Calrorio.DataConnection.Presenter
{
	public static partial class Query
	{
		#region Dashboard

		[AttrPresenterQuery]
		public static Badges DashboardBadgesLimited(Dictionary<string, object> queryParams)
		{
			Badges badges = new Badges();

			// With no dashboard child selected, an empty id is passed, so the target user comes
			// from GetDashboardTargetUserByParam's own handling of that case.
			string user_id = Dashboard.currentChild == null ? "" : Dashboard.currentChild.id;
			User user;
			var _badges = DatabaseTables.badgeTable.GetAll(TranslationManager.GetLang());
			user = GetDashboardTargetUserByParam(user_id);

			int i = 0;
			if (_badges != null)
			{
				foreach (Calrorio.DataConnection.Model.Badge _badge in _badges)
				{
					Badge badge = CreateBadgeFromModel(_badge, user);
					// Claimed badges sort by their table position and unclaimed ones are pushed
					// after them by 10000. With badges A (unclaimed), B (claimed) and C (claimed),
					// the orders are 10000, 1 and 2, giving B, C, A. This holds while there are
					// fewer than 10000 badges.
					badge.order = badge.claimed ? i : (10000 + i);

					badges.items.Add(badge);
					i++;
				}
			}

			// Keeps at most five badges after sorting, so claimed badges fill the dashboard before
			// any unclaimed ones.
			badges.items = badges.items.OrderBy(e => ((Badge)e).order).Take(5).ToList();

			return badges;
		}

		[AttrPresenterQuery]
		public static TopicList DashboardTopicsLimited(Dictionary<string, object> queryParams)
		{
			TopicList topics = new TopicList();
			int itemsCount = 5;

			User user;
			string user_id = Dashboard.currentChild == null ? "" : Dashboard.currentChild.id;
			user = GetDashboardTargetUserByParam(user_id);

			//all terms by taxonomy
			var topic_taxonomy_id = DatabaseTables.configDataTable.SelectItem((ConfigData c) => { return c.key == "topic_taxonomy_id"; }, null, TranslationManager.GetLang());

			// Returns an empty list with no targetUserId when the topic taxonomy config entry is
			// absent or its key is empty.
			if (topic_taxonomy_id == null || topic_taxonomy_id.key == null || topic_taxonomy_id.key == "")
			{
				return topics;
			}

			// The config entry's value holds the taxonomy id, and every term in that taxonomy is a
			// candidate topic.
			var terms = DatabaseTables.termTable.SelectItems((Term t) => { return t.taxonomyId == topic_taxonomy_id.value; }, null, TranslationManager.GetLang());
			if (terms != null)
			{
				foreach (var term in terms)
				{
					if (user != null)
					{
						// The cast assumes that any non-null dashboard target user is a Child.
						Child child = (Child)user;

						bool isInterested = false;
						if (child.interestedTopics != null)
						{
							isInterested = child.interestedTopics.Contains(term.id);
						}

						// Only terms the child has marked as interesting are listed, so a child
						// with no interestedTopics gets an empty list.
						if (isInterested)
						{
							var item = new TopicListItem
							{
								image = new DynamicImage(term.imageUrls),
								title = term.title,
								id = term.id
							};

							topics.items.Add(item);
						}
					}
				}
			}

			if (user != null)
			{
				topics.targetUserId = user.id;
			}

			// Trims the list to exactly itemsCount entries: with 8 items, RemoveRange(4, 3)
			// removes three and leaves five.
			if (topics.items.Count > itemsCount)
				topics.items.RemoveRange(itemsCount - 1, topics.items.Count - itemsCount);

			return topics;
		}
		#endregion
		#region Data Conversions
		// User dependent

		[AttrPresenterQuery(acceptedParams = new string[] { "badgeId" })]
		public static Badge BadgeWithBook(Dictionary<string, object> queryParams)
		{
			Badge badge = new Badge();

			string badgeId = "";
			// A missing or absent dictionary leaves badgeId empty, and the method then returns a
			// blank Badge. A value that is present must be a string, or the cast throws.
			if (queryParams != null && queryParams.ContainsKey("badgeId"))
			{
				badgeId = (string)queryParams["badgeId"];
				
			}

			Debug.Log("BadgeWithBook query run: " + badgeId);

			if (badgeId == "")
			{
				return badge;
			}
			Calrorio.DataConnection.Model.Badge _badge = DatabaseTables.badgeTable.GetById(badgeId, TranslationManager.GetLang());
			User user = GetDashboardTargetUserByParam(Dashboard.currentChild == null ? "" : Dashboard.currentChild.id);

			if (_badge != null)
			{
				// The third argument is true here and not on the dashboard list, so
				// CreateBadgeFromModel builds this single badge differently from the dashboard
				// items.
				return CreateBadgeFromModel(_badge, user, true);
			}

			return badge;
		}

		#endregion

		#region FAQ
		[AttrPresenterQuery]
		public static Faq Faq(Dictionary<string, object> queryParams)
		{
			Faq faq = new Faq();
			// Reads every FAQ entry with no language argument, unlike FaqCategory, which filters
			// by the current language.
			var faqs = DatabaseTables.faqTable.GetAll();

			// One FaqCategory is made per distinct category value, titled with that value, in the
			// order GroupBy first meets each category.
			var faqGroupedByCategory = faqs.GroupBy(f => f.category);

			foreach (var item in faqGroupedByCategory)
			{
				FaqCategory category = new FaqCategory();
				category.title = item.Key;

				foreach (var i in item)
				{
					// Null entries are skipped, so a category can end up with no items.
					if (i != null)
					{
						FaqItem faqItem = new FaqItem();
						faqItem.question = i.question;
						faqItem.answer = i.answer;

						category.items.Add(faqItem);
					}
				}

				faq.items.Add(category);
			}
			return faq;
		}

		[AttrPresenterQuery(acceptedParams = new string[] { "categoryId" })]
		public static FaqCategory FaqCategory(Dictionary<string, object> queryParams)
		{
			FaqCategory faqCategory = new FaqCategory();
			string categoryId = "";
			if (queryParams != null && queryParams.ContainsKey("categoryId"))
			{
				categoryId = (string)queryParams["categoryId"];
			}

			if (categoryId == "")
			{
				return faqCategory;
			}

			// Matches FAQ entries whose category equals the requested id, which also becomes the
			// returned category's title.
			var faqs = DatabaseTables.faqTable.SelectItems((Calrorio.DataConnection.Model.Faq f) => { return f.category == categoryId; }, null, TranslationManager.GetLang());

			faqCategory.title = categoryId;
			foreach (var item in faqs)
			{
				if (item != null)
				{
					FaqItem faqItem = new FaqItem();
					// The question is wrapped in bold rich-text tags here, while the full Faq
					// query leaves questions plain.
					faqItem.question = "<b>" + item.question + "</b>";
					faqItem.answer = item.answer;

					faqCategory.items.Add(faqItem);
				}
			}
			return faqCategory;
		}

		#endregion

		#region Shelf

		private static bool HasLearningMaterial(Calrorio.DataConnection.Model.Book book, User user)
		{
			bool hasLearningMaterial = false;
			// Only teachers see the learning-material flag, and it is set when the book has a
			// non-empty link.
			if (user != null && user is Teacher)
			{
				hasLearningMaterial = book.learningMaterialLink != null && book.learningMaterialLink != "";
			}
			return hasLearningMaterial;
		}

		private static (Dictionary<string, bool> signs,float progress) HasSigns(Calrorio.DataConnection.Model.Book book, User activeUser)
		{

			// All four keys are always present, so callers can index them without checking. Users
			// who are not children get all four as false and a progress of 0.
			Dictionary<string, bool> signs = new Dictionary<string, bool>()
				{
					{ "assigned", false},
					{"read",false},
					{"inProgress",false},
					{"favourite",false}
				};

			float progress = 0;

			if (activeUser != null && activeUser is Child)
			{
				// Takes the first of the active user's records for this book. With no record, the
				// defaults stay in place.
				BookUserData userBookData = DatabaseTables.bookUserDataTable.SelectActiveUserItems((Calrorio.DataConnection.Model.BookUserData bud) => { return bud.bookId == book.id; }, null, TranslationManager.GetLang()).FirstOrDefault();
				if (userBookData != null)
				{
					if (userBookData.parentRecommended.HasValue)
					{
						// A book counts as assigned if a parent recommended it or a teacher
						// assigned it. A null value on either field adds nothing.
						signs["assigned"] = signs["assigned"] || userBookData.parentRecommended.Value;
					}
					signs["assigned"] = signs["assigned"] || userBookData.assignedByTeachers.GetValueOrDefault();

					// The read sign needs a progress of exactly 1, taken from the overload that
					// accepts the book model.
					signs["read"] = DatabaseTables.statisticsProvider.GetBookReadingProgres(book, userBookData) == 1;

					progress = DatabaseTables.statisticsProvider.GetBookReadingProgres(book.id, userBookData);
					// In progress means strictly between 0 and 1, so finished and untouched books
					// are both excluded.
					if (progress > 0 && progress < 1)
					{
						signs["inProgress"] = true;
					}

					// A stored null favourite reads as false, as on the favourites shelf.
					signs["favourite"] = userBookData.favourite.GetValueOrDefault();
				}
			}

			return (signs,progress);
		}

		private static float GetCoverHeight(float width, float height, float padding)
		{
			// Scales the vertical padding to the cover's aspect ratio and then adds back a fixed
			// 2×padding. Width 400, height 500 and padding 23 give 500 − 46·500/400 + 46 = 488.5.
			// A square cover keeps its height, since 400 − 46 + 46 = 400.
			return (height - padding * 2 * height / width) + padding * 2;
		}

		private static ShelfBook ConvertBookToShelfBook(Calrorio.DataConnection.Model.Book book, bool onlyRectPicture = false)
		{
			float widthSm = 400;
			// Heights are indexed by the size code: 0 regular, 1 tall, 2 short.
			float[] verticalHeightsSm = { 400, 500, 300 };
			float widthMd = 500;
			float[] verticalHeightsMd = { 500, 625, 375 };

			User activeUser = DatabaseTables.userProvider.GetActiveUser();

			ShelfBook sb = new ShelfBook();

			sb.id = book.id;
			sb.title = book.title;

			sb.hasLearningMaterial = HasLearningMaterial(book, activeUser);

			var (signs, progress) = HasSigns(book, activeUser);

			//book is new until published time and configartion value for days
			sb.hasAssignedSign = signs["assigned"];
			int daysBookIsNew = DatabaseTables.configDataTable.GetInt("days_book_is_new");
			if (daysBookIsNew <= 0)
			{
				daysBookIsNew = 10;
			}
			// The assigned sign is also shown for newly published books. With the default of 10
			// days, a book published 3 days ago qualifies and one published 11 days ago does not.
			sb.hasAssignedSign = sb.hasAssignedSign || (book.publishedAt.HasValue && book.publishedAt.Value.AddDays(daysBookIsNew) >= DateTime.UtcNow);

			sb.hasReadSign = signs["read"];
			// A book is readable when it is free or the active user has an app or school
			// subscription.
			sb.readable = book.isFree || (HasAppSubscription(activeUser) || HasSchoolSubscription(activeUser));
			sb.inProgress = signs["inProgress"];
			sb.favourite = signs["favourite"];
			sb.progress = progress;

			int customSize = -1;
			bool isCustomSizeSelected = false;
			if (!onlyRectPicture)
			{
				// The book's stored size is tried first, and after that sizes 0–2 are drawn at
				// random. Size 0 is always accepted. Sizes 1 and 2 are accepted only when tall or
				// short cover URLs exist. The loop ends once a 0 is drawn, and a stored value
				// outside 0–2 simply leads to a random draw.
				while (!isCustomSizeSelected)
				{
					if (customSize == -1 && book.customSize.HasValue)
					{
						customSize = book.customSize.Value;
					}
					else
					{
						customSize = UnityEngine.Random.Range(0, 3);
					}
					if (customSize == 0)
					{
						isCustomSizeSelected = true;
					}
					if (customSize == 1 && book.coverTallUrls != null)
					{
						isCustomSizeSelected = true;
					}
					if (customSize == 2 && book.coverShortUrls != null)
					{
						isCustomSizeSelected = true;
					}
				}
			}
			else
			{
				customSize = 0;
			}

			// The chosen size is written back onto the model book, so later conversions of the
			// same object reuse it instead of drawing again.
			book.customSize = customSize;

			switch (customSize)
			{
				case 1:
					sb.coverImage = new DynamicImage(book.coverTallUrls);
					break;
				case 2:
					sb.coverImage = new DynamicImage(book.coverShortUrls);
					break;

				default:
					sb.coverImage = new DynamicImage(book.coverUrls);
					break;

			}

			// Mobile uses the larger 500-wide cover set and other platforms use the 400-wide set,
			// both indexed by the chosen size.
			if (Calrorio.App.UI.Mobile.IsMobile())
			{
				sb.customCoverWidth = widthMd;
				sb.customCoverHeight = GetCoverHeight(widthMd, verticalHeightsMd[customSize], 23f);
			}
			else
			{

				sb.customCoverWidth = widthSm;
				sb.customCoverHeight = GetCoverHeight(widthSm, verticalHeightsSm[customSize], 23f);
			}

			// The gradient overlay always covers half of the computed cover height.
			sb.customGradientHeight = sb.customCoverHeight / 2f;

			return sb;
		}

		// Shelf Dynamic types
		private static Shelf GetShelfByTerm(string termId)
		{
			// The shelf title comes from the term, which must exist for this id.
			var term = DatabaseTables.termTable.GetById(termId, TranslationManager.GetLang());

			Shelf _shelf = new Shelf();

			_shelf.title = term.title;

			var books = DatabaseTables.bookTable.SelectItems((Calrorio.DataConnection.Model.Book b) => {
				// Includes only books whose term list contains the exact term id. Books with no
				// terms are skipped.
				return b.terms != null && Array.Exists(b.terms, t => t.Equals(termId));
			}, null, TranslationManager.GetLang());

			foreach (var book in books)
			{
				_shelf.items.Add(ConvertBookToShelfBook(book));
			}

			return _shelf;
		}

		// Shelf static types
		private static Shelf GetPopularBooksShelf()
		{
			Shelf _shelf = new Shelf();

			_shelf.title = TranslationManager._GetTranslation("popular_books");

			// Books appear in the order of the stored popular ids, and ids with no matching book
			// are skipped.
			var popularBooksIds = DatabaseTables.popularBooksTable.GetItems();
			foreach (var id in popularBooksIds)
			{
				var book = DatabaseTables.bookTable.GetById(id, TranslationManager.GetLang());
				if (book != null)
				{
					_shelf.items.Add(ConvertBookToShelfBook(book));
				}
			}

			return _shelf;
		}

		private static Shelf GetRecommendedBooksShelf()
		{
			Shelf _shelf = new Shelf();

			_shelf.title = TranslationManager._GetTranslation("recommended_by_parent_books");

			// Picks the active user's records flagged true for parent recommendation. A null flag
			// does not count.
			var recommendedBookUserData = DatabaseTables.bookUserDataTable.SelectActiveUserItems((bud) => { return bud.parentRecommended.HasValue && bud.parentRecommended.Value; }, null, TranslationManager.GetLang());

			foreach (var rbud in recommendedBookUserData)
			{
				var book = DatabaseTables.bookTable.GetById(rbud.bookId, TranslationManager.GetLang());
				if (book != null)
				{
					_shelf.items.Add(ConvertBookToShelfBook(book));
				}
			}

			return _shelf;
		}

		/// <summary>
		/// Supply user interests based recommended books shelf, if no interests are defined a fallback is performed and random books are supplied.
		/// </summary>
		/// <param name="limit">How many books are supplied into the shelf</param>
		private static Shelf GetRecommendedCountedBooksShelf(int limit = 10)
		{
			Shelf _shelf = new Shelf();

			_shelf.title = TranslationManager._GetTranslation("recommended_books");

			var targetTerms = new List<string>();
			Child activeChild = DatabaseTables.userProvider.GetActiveUser() as Child;
			if (activeChild != null && activeChild.interestedTopics != null)
			{
				targetTerms.AddRange(activeChild.interestedTopics);
			}

			// With interests, each book is scored by how many of its terms are in the child's
			// interests. The books are sorted by that score and the top limit are taken. Books
			// scoring 0 still fill the remaining places, and books with equal scores keep their
			// table order. Without interests, random books are used.
			if (targetTerms.Count() > 0)
			{
				var descRecommended = DatabaseTables.bookTable.GetAll(TranslationManager.GetLang())
									  .Select(b => new { book = b, recommends = b.terms?.Count(t => targetTerms.Contains(t)) ?? 0 })
									  .OrderByDescending(e => e.recommends)
									  .Take(limit);

				foreach (var br in descRecommended)
				{
					_shelf.items.Add(ConvertBookToShelfBook(br.book));
				}
			}
			else
			{
				var allBooks = RandomBooks(limit);
				foreach (var book in allBooks)
				{
					_shelf.items.Add(ConvertBookToShelfBook(book));
				}
			}

			return _shelf;
		}

		private static Shelf GetAssignedBooksShelf()
		{
			Shelf _shelf = new Shelf();

			_shelf.title = TranslationManager._GetTranslation("assigned_by_teacher_books");

			// A null assignedByTeachers value counts as not assigned.
			var assignedBookUserData = DatabaseTables.bookUserDataTable.SelectActiveUserItems((bud) => { return bud.assignedByTeachers.GetValueOrDefault(); }, null, TranslationManager.GetLang());

			foreach (var rbud in assignedBookUserData)
			{
				var book = DatabaseTables.bookTable.GetById(rbud.bookId, TranslationManager.GetLang());
				if (book != null)
				{
					_shelf.items.Add(ConvertBookToShelfBook(book));
				}
			}

			return _shelf;
		}

		private static Shelf GetAvailableOfflineBooksShelf()
		{
			Shelf shelf = new Shelf();
			shelf.title = TranslationManager._GetTranslation("availabe_offline");

			// A book is listed when BkrHandler reports its current bkr version as downloaded.
			var availableOfflineBooks = DatabaseTables.bookTable.SelectItems((Calrorio.DataConnection.Model.Book b) => { return BkrHandler.HasDownloaded(b.id, b.bkrVersion); }, null, TranslationManager.GetLang());

			foreach (var book in availableOfflineBooks)
			{
				shelf.items.Add(ConvertBookToShelfBook(book));
			}

			return shelf;
		}

		private static Shelf GetInterestedTopicShelf(string topicId)
		{
			var topic = DatabaseTables.termTable.GetById(topicId, TranslationManager.GetLang());

			Shelf shelf = new Shelf();

			// An unknown topic id returns a shelf with no title and no items.
			if (topic != null)
			{
				shelf.title = topic.title;

				var books = DatabaseTables.bookTable.SelectItems((Calrorio.DataConnection.Model.Book b) => { return b.terms != null && b.terms.Contains(topic.id); }, null, TranslationManager.GetLang());

				foreach (var book in books)
				{
					shelf.items.Add(ConvertBookToShelfBook(book));
				}
			}

			return shelf;
		}

		private static Shelf GetFavouriteBooksShelf()
		{
			Shelf shelf = new Shelf();
			shelf.title = TranslationManager._GetTranslation("favourite_books");

			if (DatabaseTables.userProvider.GetActiveUser() is Child child)
			{
				// Selects by the child's id through SelectItems rather than SelectActiveUserItems.
				// Books are then kept when any selected record points at them.
				var budList = DatabaseTables.bookUserDataTable.SelectItems((bud) => { return bud.userId == child.id && bud.favourite.GetValueOrDefault(); }, null);

				if (budList != null)
				{
					foreach (var book in DatabaseTables.bookTable.SelectItems((b) => { return Array.Exists(budList, bud => { return bud.bookId == b.id; }); }, null, TranslationManager.GetLang()))
					{
						shelf.items.Add(ConvertBookToShelfBook(book));
					}
				}
			}

			return shelf;
		}

		private static Shelf GetReadLaterBooksShelf()
		{
			Shelf shelf = new Shelf();
			shelf.title = TranslationManager._GetTranslation("read_later_books");

			if (DatabaseTables.userProvider.GetActiveUser() is Child child)
			{
				// Same pattern as the favourites shelf, but it uses the readLater flag, and a null
				// flag counts as false.
				var budList = DatabaseTables.bookUserDataTable.SelectItems((bud) => { return bud.userId == child.id && bud.readLater.GetValueOrDefault(); }, null);

				if (budList != null)
				{
					foreach (var book in DatabaseTables.bookTable.SelectItems((b) => { return Array.Exists(budList, bud => { return bud.bookId == b.id; }); }, null, TranslationManager.GetLang()))
					{
						shelf.items.Add(ConvertBookToShelfBook(book));
					}
				}
			}

			return shelf;
		}

		private static Shelf GetContinueBooksShelf()
		{
			Shelf shelf = new Shelf();
			shelf.title = TranslationManager._GetTranslation("continue_reading_books");

			if (DatabaseTables.userProvider.GetActiveUser() is Child child)
			{
				var budList = DatabaseTables.bookUserDataTable.SelectItems((bud) =>
				{
					// Progress is computed for every record before the user check, using the book
					// found by id with no language argument.
					float progress = DatabaseTables.statisticsProvider.GetBookReadingProgres(DatabaseTables.bookTable.GetById(bud.bookId), bud);
					return bud.userId == child.id && progress > 0 && progress < 1;
				}, null);

				if (budList != null)
				{
					foreach (var book in DatabaseTables.bookTable.SelectItems((b) => { return Array.Exists(budList, bud => { return bud.bookId == b.id; }); }, null, TranslationManager.GetLang()))
					{
						shelf.items.Add(ConvertBookToShelfBook(book));
					}
				}
			}

			return shelf;
		}
		private static List<Calrorio.DataConnection.Model.Book> RandomBooks(int limit)
		{
			// Random order comes from sorting by a fresh Guid per book. A limit of 0 returns every
			// book.
			var shuffled = DatabaseTables.bookTable.GetAll(TranslationManager.GetLang()).OrderBy(b=> Guid.NewGuid());
			return limit == 0 ? shuffled.ToList() : shuffled.Take(limit).ToList();
		}

		#endregion

		#region Filters

		private static IEnumerable<string> GetTerms_LevelByUser(User user)
		{
			List<string> targetTerms = new List<string>();

			// Returns at most one term id, and only for a child whose ability is set.
			if (user is Child child && child.ability != null)
			{
				string levelTaxonomy = DatabaseTables.configDataTable.GetString("level_taxonomy_id");

				// The child's level term is found by matching its title against the converted
				// ability. If no term matches, no level term is added.
				var target_level = DatabaseTables.termTable.SelectItem((Calrorio.DataConnection.Model.Term t) => { return t.taxonomyId == levelTaxonomy && t.title == ConvertAbilityToLevel(child.ability, child.lexileTestDate).ToString(); }, null, TranslationManager.GetLang());
				// With no matching term, the list stays empty.
				string childLevelTermId = target_level?.id;

				if (childLevelTermId != null)
					targetTerms.Add(childLevelTermId);
			}

			return targetTerms;
		}
		private static IEnumerable<string> GetTerms_LevelByBook(Calrorio.DataConnection.Model.Book book)
		{
			List<string> targetTerms = new List<string>();
			string levelTaxonomy = DatabaseTables.configDataTable.GetString("level_taxonomy_id");
			// The first term of the level taxonomy is the fallback for books that carry no level
			// term. First throws if that taxonomy has no terms.
			string defaultTerm = DatabaseTables.termTable.SelectItems((Calrorio.DataConnection.Model.Term t) => { return t.taxonomyId == levelTaxonomy; }, null, TranslationManager.GetLang()).First().id;

			IEnumerable<string> terms = GetTargetTermsByBook(book, levelTaxonomy, defaultTerm);

			targetTerms.AddRange(terms);

			return targetTerms;
		}

		private static IEnumerable<string> GetTerms_TopicsByBook(Calrorio.DataConnection.Model.Book book)
		{
			List<string> targetTerms = new List<string>();

			string topicTaxonomy = DatabaseTables.configDataTable.GetString("topic_taxonomy_id");

			// No default term is passed, so a book with no topic terms yields a one-item list
			// holding the parameter's default value.
			IEnumerable<string> terms = GetTargetTermsByBook(book, topicTaxonomy);

			targetTerms.AddRange(terms);

			return targetTerms;
		}
		private static IEnumerable<string> GetTerms_TopicsByUser(User user)
		{
			List<string> targetTerms = new List<string>();

			if (user is Child child && child.interestedTopics != null)
			{
				targetTerms.AddRange(child.interestedTopics);
			}

			return targetTerms;
		}
		private static IEnumerable<string> GetTerms_GenresByBook(Calrorio.DataConnection.Model.Book book)
		{
			List<string> targetTerms = new List<string>();

			string genreTaxonomy = DatabaseTables.configDataTable.GetString("genre_taxonomy_id");

			IEnumerable<string> terms = GetTargetTermsByBook(book, genreTaxonomy);

			targetTerms.AddRange(terms);

			return targetTerms;
		}

		/// <summary>
		/// Returns null when the book, the taxonomy's term list or the book's own terms are null.
		/// Otherwise it returns the book's terms that belong to the taxonomy, or, if there are
		/// none, a single-item list containing defaultTerm. The callers pass the result straight to
		/// AddRange.
		/// </summary>
		private static IEnumerable<string> GetTargetTermsByBook(Calrorio.DataConnection.Model.Book targetBook, string taxonomyId, string defaultTerm = "")
		{
			List<string> terms = null;

			if (targetBook == null)
			{
				return terms;
			}

			var taxonomyTerms = DatabaseTables.termTable.SelectItems((Term t) => {
				return t.taxonomyId == taxonomyId;
			}, null, TranslationManager.GetLang());
			if (taxonomyTerms == null)
			{
				return terms;
			}

			// A term is kept when its id matches any term of the requested taxonomy.
			var targetTerms = targetBook.terms?.Where(t => Array.Exists(taxonomyTerms, tt => tt.id == t));

			if (targetTerms == null)
			{
				return terms;
			}

			terms = targetTerms.ToList();

			if (terms.Count() == 0)
			{
				terms.Add(defaultTerm);
			}

			return terms;
		}
		#endregion 
	}
}

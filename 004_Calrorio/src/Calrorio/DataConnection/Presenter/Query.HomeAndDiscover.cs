/*
 * Builds the shelf lists for the home, BS and discover screens, and the category selection data
 * the discover screen filters by. The public query methods gather shelves from shelf-building
 * methods through AddShelf, which drops null or empty shelves. The similar-book shelves keep books
 * that share taxonomy terms with a target book, shuffle them, and widen the match stage by stage
 * until the limit is filled. Discover shelves read the selected term ids of each taxonomy from a
 * SelectSourceCategories object, falling back to a default in which every item is selected. All
 * table reads use the current language from TranslationManager.GetLang().
 */
using System.Collections.Generic;
using System.Linq;
using Calrorio.DataConnection.LocalDb;
using Calrorio.DataConnection.Model;
using UnityEngine;

namespace Calrorio.DataConnection.Presenter
{
    using Book = Calrorio.DataConnection.Model.Book; // a bare Book here would be the reader (Calrorio.Book)
    public static partial class Query
    {
        
        //Helper functions
        private static List<Book> GetBooksBySameTaxonomy(Book targetBook, Book[] books, string taxonomyId, string defaultTerm="")
        {
            // Returns the books that share at least one term with the target's terms for
            // taxonomyId, in random order and without the target itself. defaultTerm is passed
            // through to GetTargetTermsByBook unchanged.
            var result = new List<Book>();
            // A null book array or null target terms gives an empty list rather than an exception.
            if (books == null) return result;
            var targetTerms = GetTargetTermsByBook(targetBook, taxonomyId, defaultTerm);
            if (targetTerms == null)
                return result;
            // Books with null terms are skipped. Ordering by a fresh Guid per element shuffles the
            // list, so two calls with the same input can return different orders.
            result = books.Where(b => b.terms != null && (b.terms.Intersect(targetTerms)).Count() > 0)
                .OrderBy(b => System.Guid.NewGuid()).ToList();
                    
            // The target book is in its own candidate pool whenever it is in books, so it is
            // removed after filtering.
            result.RemoveAll(b => b.id == targetBook.id);
            return result;
        }

        private static Shelf GetSimilarBooksShelf(string bookId, int limit = 4, bool onlyRectImages = false)
        {
            var shelf = new Shelf();
            shelf.title = TranslationManager._GetTranslation("similar_books");
            var targetBook = DatabaseTables.bookTable.GetById(bookId, TranslationManager.GetLang());
            if (targetBook != null)
            {
                string levelTaxonomy = DatabaseTables.configDataTable.GetString("level_taxonomy_id");
                // The first term of the level taxonomy becomes the default term. First() throws if
                // that taxonomy has no terms in the current language.
                var targetLevel = DatabaseTables.termTable.SelectItems(t => t.taxonomyId == levelTaxonomy,lang: TranslationManager.GetLang()).First();
                string levelTerm = targetLevel.id;
                // The pool for every later step: books at the same level as the target.
                var books = GetBooksBySameTaxonomy(targetBook, DatabaseTables.bookTable.GetAll(TranslationManager.GetLang()), levelTaxonomy, levelTerm).ToArray();

                // Topic matches are searched only inside the same-level pool, so they keep the
                // level restriction.
                var filtered = GetBooksBySameTaxonomy(targetBook, books, DatabaseTables.configDataTable.GetString("topic_taxonomy_id")).ToArray();
                if (filtered.Length < limit)
                {
                    // If topics give too few books, same-level genre matches are appended;
                    // Distinct keeps a book that matched both only once, at its topic position.
                    filtered = filtered.
                        Concat(GetBooksBySameTaxonomy(targetBook, books, DatabaseTables.configDataTable.GetString("genre_taxonomy_id"))).Distinct().ToArray();
                }

                if (filtered.Length < limit)
                {
                    // Last resort: any remaining same-level book. Because of Concat, earlier
                    // matches keep their place at the front.
                    filtered = filtered.Concat(books).Distinct().ToArray();
                }

                // Example with limit 4: 2 topic matches and 3 genre matches sharing 1 book give 4
                // books, so the level step is skipped and Take keeps those 4.
                filtered = filtered.Take(limit).ToArray();

                foreach (var book in filtered)
                {
                    shelf.items.Add(ConvertBookToShelfBook(book, onlyRectImages));
                }
            }
            else
            {
                // An id that is not found in the current language still yields a filled shelf,
                // made of random books.
                foreach (var book in RandomBooks(limit))
                {
                    shelf.items.Add(ConvertBookToShelfBook(book, onlyRectImages));
                }
            }

            return shelf;
        }

        private static Shelf GetYouMayAlsoLikeShelf(string bookId, int limit = 4, bool onlyRectImages = false)
        {
            var shelf = new Shelf();
            // Uses the same title key as GetSimilarBooksShelf.
            shelf.title = TranslationManager._GetTranslation("similar_books");

            var targetBook = DatabaseTables.bookTable.GetById(bookId, TranslationManager.GetLang());
            // The active user may be null; it is passed as is to the GetTerms_...ByUser helpers.
            var user = DatabaseTables.userProvider.GetActiveUser();

            if (targetBook != null)
            {
                var levelTerms = GetTerms_LevelByBook(targetBook);
                
                // The user's level terms, when there are any, take the place of the book's level
                // terms in every stage below.
                var childLevelMatches = GetTerms_LevelByUser(user);
                if (childLevelMatches.Count() > 0)
                {
                    levelTerms = childLevelMatches;
                }
                var topicTerms = GetTerms_TopicsByBook(targetBook);
                // Starts as the book's topics and is narrowed to topics the user also has when the
                // user has any. An empty intersection makes the first stage match nothing, and the
                // later stages fill the shelf.
                var intersectTopicTerms = GetTerms_TopicsByBook(targetBook);
                var childTopicTerms = GetTerms_TopicsByUser(user);
                if (childTopicTerms.Count() > 0)
                {
                    intersectTopicTerms = topicTerms.Intersect(childTopicTerms);
                }

                var filtered = DatabaseTables.bookTable.GetAll(TranslationManager.GetLang()).ToList();
                
                // Stage 1: the level matches and a topic is in the narrowed set.
                filtered = filtered.Where((b) => {
                    return b.terms != null && b.terms.Intersect(levelTerms).Count() > 0 && ( 
                        b.terms.Intersect(intersectTopicTerms).Count() > 0); 
                    }).OrderBy(bb => System.Guid.NewGuid()).ToList();
                
                if (targetBook != null)
                    filtered.RemoveAll(b => b.id == targetBook.id);
                
                if (filtered.Count() < limit)
                {
                    // Stage 2 relaxes the topic rule: a topic of either the book or the user is
                    // enough. The target is removed again because the fresh list can contain it.
                    filtered = filtered.Concat(DatabaseTables.bookTable.GetAll(TranslationManager.GetLang()).Where((b => {
                        return b.terms != null && b.terms.Intersect(levelTerms).Count() > 0 && (b.terms.Intersect(topicTerms).Count() > 0 
                            || b.terms.Intersect(childTopicTerms).Count() > 0); 
                        })).OrderBy(b => System.Guid.NewGuid()).ToList())
                            .Distinct().ToList();
                    if (targetBook != null)
                        filtered.RemoveAll(b => b.id == targetBook.id);
                }

                

                if (filtered.Count() < limit)
                {
                    // Stage 3: same level and a genre of the target book, ignoring topics.
                    var genreTerms = GetTerms_GenresByBook(targetBook);
                    var genreFiltered = DatabaseTables.bookTable.GetAll(TranslationManager.GetLang()).ToList();
                    genreFiltered = genreFiltered.Where((b => {
                        return b.terms != null && b.terms.Intersect(levelTerms).Count() > 0 && b.terms.Intersect(genreTerms).Count() > 0; 
                        })).OrderBy(b => System.Guid.NewGuid()).ToList();
                    filtered = filtered.Concat(genreFiltered).Distinct().ToList();
                    
                    
                    if (targetBook != null)
                        filtered.RemoveAll(b => b.id == targetBook.id);
                }
                
                if (filtered.Count() < limit)
                {
                    // Stage 4: any book at the level. Each stage runs only while the list is still
                    // short of limit.
                    var genreFiltered = DatabaseTables.bookTable.GetAll(TranslationManager.GetLang()).ToList();
                    genreFiltered = genreFiltered.Where((b => {
                        return b.terms != null && b.terms.Intersect(levelTerms).Count() > 0; 
                        })).OrderBy(b => System.Guid.NewGuid()).ToList();
                    filtered = filtered.Concat(genreFiltered).Distinct().ToList();
                    
                    if (targetBook != null)
                        filtered.RemoveAll(b => b.id == targetBook.id);
                }
                
                // Example with limit 4: stage 1 finds 1, stage 2 adds 2 new, stage 3 adds 5; Take
                // keeps the stage 1 book, the 2 from stage 2, then the first shuffled genre match.
                filtered = filtered.Take(limit).ToList ();

                foreach (var book in filtered)
                {
                    shelf.items.Add(ConvertBookToShelfBook(book, onlyRectImages));
                }
            }
            else
            {
                foreach (var book in RandomBooks(limit))
                {
                    shelf.items.Add(ConvertBookToShelfBook(book, onlyRectImages));
                }
            }

            return shelf;
        }

        /// <summary>
        /// The three delegate overloads call the shelf method (with its argument when there is one)
        /// and pass the shelf to the Shelf overload.
        /// </summary>
        private static void AddShelf(ScreenShelves result, System.Func<int, Shelf> shelfMethod, int methodParam)
        {
            AddShelf(result, shelfMethod.Invoke(methodParam));
        }
        private static void AddShelf(ScreenShelves result, System.Func<string, Shelf> shelfMethod, string methodParam)
        {
            AddShelf(result, shelfMethod.Invoke(methodParam));
        }
        private static void AddShelf(ScreenShelves result, System.Func<Shelf> shelfMethod)
        {
            AddShelf(result, shelfMethod.Invoke());
        }
        private static void AddShelf(ScreenShelves result, Shelf toAdd)
        {
            // Null or empty shelves are never added, so a screen shows no blank rows from these
            // builders.
            if (toAdd == null) return;
            if (toAdd.items.Count > 0)
                result.items.Add(toAdd);
        }

        [AttrPresenterQuery]
        public static ScreenShelves HomeScreenShelves(
                Dictionary<string, object> queryParams)
        {
            var result = new ScreenShelves();

            // Shelves are appended in call order: popular books, then up to 10 recommended, then
            // database shelves, then interest shelves.
            AddShelf(result, GetPopularBooksShelf);

            AddShelf(result, GetRecommendedCountedBooksShelf, 10);
            
            // Database shelves are kept when their screen field equals "home" in any letter case.
            // They are added directly, not through AddShelf, so one whose book ids all fail to
            // load is still added, with no items.
            foreach (var dbShelf in DatabaseTables.shelvesTable.GetAll(TranslationManager.GetLang()))
            {
                if (dbShelf.screen.ToLower() == "home")
                {
                    var shelf = new Shelf();
                    shelf.title = dbShelf.title;
                    foreach (var dbBookId in (dbShelf.bookIds))
                    {
                        var dbBook = DatabaseTables.bookTable.GetById(dbBookId, TranslationManager.GetLang());
                        // Ids with no book in the current language are skipped.
                        if (dbBook != null)
                        {
                            shelf.items.Add(ConvertBookToShelfBook(dbBook));
                        }
                    }

                    result.items.Add(shelf);
                }
            }

            var user = DatabaseTables.userProvider.GetActiveUser();
            if (user != null)
            {
                // Topic shelves exist only for Child users with a non-null interestedTopics, one
                // AddShelf call per topic id.
                if (user is Child child)
                {
                    if (child.interestedTopics != null)
                    {
                        foreach (var interestedTopicId in child.interestedTopics)
                        {
                            AddShelf(result, GetInterestedTopicShelf, interestedTopicId);
                        }
                    }
                }
            }


            
            Debug.Log("HomeScreenShelves query run");
            return result;
        }
        [AttrPresenterQuery]

        public static ScreenShelves BSScreenShelves(Dictionary<string, object> queryParams)
        {
            var result = new ScreenShelves();
            var user = DatabaseTables.userProvider.GetActiveUser();
            if (user != null)
            {
                // Recommended and assigned shelves are built only when the active user is a Child.
                if (user is Child u)
                {
                    AddShelf(result, GetRecommendedBooksShelf);
                    AddShelf(result, GetAssignedBooksShelf);
                }
            }

            // These four are attempted for any user, including none, and appear in this order when
            // not empty.
            AddShelf(result, GetFavouriteBooksShelf);
            AddShelf(result, GetReadLaterBooksShelf);
            AddShelf(result, GetContinueBooksShelf);
            AddShelf(result, GetAvailableOfflineBooksShelf);

            Debug.Log("BSScreenShelves query run");

            return result;
        }

        [AttrPresenterQuery(acceptedParams = new string[] {"categories"})]
        public static ScreenShelves DiscoverScreenShelves(Dictionary<string, object> queryParams)
        {

            var result = new ScreenShelves();
            SelectSourceCategories selectedCats = null;
            if (queryParams != null && queryParams.ContainsKey("categories"))
            {
                // A value under "categories" must be a SelectSourceCategories; any other type
                // makes this cast throw InvalidCastException.
                selectedCats = (SelectSourceCategories)queryParams["categories"];
                Debug.Log("[DiscoverScreenShelves Query] categories arrived");
                Debug.Log("[DiscoverScreenShelves Query] Selected Items: " + selectedCats.ToString());
            }


            if (selectedCats == null)
            {
                // With no selection given, the default source is used, in which every term and
                // "any" are selected.
                selectedCats = Query.DiscoverScreenTaxonomySelectSource(null);
            }

            Dictionary<string, List<string>> selectedTermsByTaxonomy = new Dictionary<string, List<string>>();
            string firstTaxonomy = "";
            // The first category's id is remembered: shelves are made per selected term of that
            // taxonomy, and the other taxonomies act as filters.
            foreach (var category in selectedCats.categories)
            {
                if (firstTaxonomy == "")
                {
                    firstTaxonomy = category.id;
                }
                var selectedItemIds = new List<string>();
                foreach (var item in category.items)
                {
                    if (item.selected)
                    {
                        selectedItemIds.Add(item.id);
                    }
                }

                // Dictionary.Add throws if two categories share an id.
                selectedTermsByTaxonomy.Add(category.id, selectedItemIds);
            }

            // No categories, or any taxonomy with nothing selected, gives an empty result.
            if (selectedTermsByTaxonomy.Count <= 0)
                { return result; } 
            foreach (KeyValuePair<string, List<string>> selectedTermsOfSingleTaxonomy in selectedTermsByTaxonomy)
            {
                if (selectedTermsOfSingleTaxonomy.Value.Count <= 0) 
                    { return result; } 
            }

            // One shelf per selected term of the first taxonomy, titled by that term; ids that the
            // term table does not find, such as one with no term in this language, yield no shelf.
            foreach (var termId in selectedTermsByTaxonomy[firstTaxonomy])
            {
                var dbTerm = DatabaseTables.termTable.GetById(termId, TranslationManager.GetLang());
                if (dbTerm != null)
                {
                    var shelf = new Shelf();
                    shelf.title = dbTerm.title;

                    var selectedBooks = DatabaseTables.bookTable.SelectItems<string>(e =>
                    {
                        bool found = true;

                        // The book must carry this shelf's term. When terms is null, found is
                        // false and the && below short-circuits, so the loop never touches the
                        // null terms.
                        found = e.terms != null && e.terms.Any(t => t == termId && selectedTermsByTaxonomy[firstTaxonomy].Contains(t)); 
                        // Starting at 1 skips the entry at index 0. Each other entry needs a book
                        // term among its selected ids, or only needs the book to have at least one
                        // term when "any" is selected there.
                        for (int i = 1; i < selectedTermsByTaxonomy.Count; i++)
                        { 
                            // Example: first taxonomy with A and B selected, a second with "any"
                            // selected: shelf A holds every book with term A, and shelf B every
                            // book with term B.
                            found = found && e.terms.Any(t => selectedTermsByTaxonomy.ElementAt(i).Value.Contains(t) || selectedTermsByTaxonomy.ElementAt(i).Value.Contains("any"));
                        }

                        
                        return found;
                    },
                        e => e.title.ToLower()
                    , TranslationManager.GetLang());
                    // Books come back sorted by lower-cased title; a term with no matching books
                    // adds no shelf.
                    if (selectedBooks != null && selectedBooks.Length > 0)
                    {
                        foreach (var book in selectedBooks)
                        {
                            shelf.items.Add(ConvertBookToShelfBook(book));
                        }

                        result.items.Add(shelf);
                    }


                }

            }


            Debug.Log("DiscoverScreenShelves query run");
            Debug.Log("DiscoverScreenShelves count: " + result.items.Count());
            return result;
        }

        public static SelectSourceCategories DiscoverScreenTaxonomySelectSource(Dictionary<string, object> queryParams)
        {
            SelectSourceCategories result = new SelectSourceCategories();
            // Only taxonomies with a positive discoverScreenOrder are offered, in ascending order
            // of it. queryParams is not read.
            var taxonomies = DatabaseTables.taxonomyTable.SelectItems(s => s.discoverScreenOrder > 0,
                lang: TranslationManager.GetLang(), sortBy: x => x.discoverScreenOrder);
            //Order by priority
            for (int i = 0; i < taxonomies.Length; i++)
            {
                var dbTaxonomy = taxonomies[i];
                var category = new SelectSourceCategory()
                {
                    displayTitle = TranslationManager._GetTranslation("select") + " " + dbTaxonomy.title,
                    id = dbTaxonomy.id,
                };
                // Every category starts with an "any" item; the literal id "any" is what
                // DiscoverScreenShelves checks for. All items start selected, so the default
                // filters nothing out.
                category.items.Add(new SelectSourceItem{displayTitle = TranslationManager._GetTranslation("any"), id = "any", selected = true});
                foreach (var dbTerm in DatabaseTables.termTable.SelectItems(x => x.taxonomyId == dbTaxonomy.id,lang: TranslationManager.GetLang()))
                {
                    category.items.Add(new SelectSourceItem{displayTitle = dbTerm.title, id = dbTerm.id, selected = true});
                }
                result.categories.Add(category);
            }

            return result;
        }

        [AttrPresenterQuery(acceptedParams = new string[] { "categories", })]
        public static SelectCategories DiscoverScreenSelectCategories(Dictionary<string, object> queryParams)
        {
            if (queryParams == null) 
            {
                // The caller's dictionary is modified when one is given: the default source is
                // added to it.
                queryParams = new Dictionary<string, object>();
            }
            // A source already given under "selectSourceCategories" is used as is; only a missing
            // one is built.
            if (!queryParams.ContainsKey("selectSourceCategories"))
            {
                queryParams.Add("selectSourceCategories", DiscoverScreenTaxonomySelectSource(null));
            }

            
            // SelectCategories builds the result from the dictionary filled in above.
            return SelectCategories(queryParams);


        }

        [AttrPresenterQuery(acceptedParams = new string[] { "categories", "categoryId" })]
        public static SelectCategory DiscoverScreenSelectCategory(Dictionary<string, object> queryParams)
        {
            if (queryParams == null) 
            {
                queryParams = new Dictionary<string, object>();
            }
            // Same default handling as DiscoverScreenSelectCategories, before passing on to
            // SelectCategory.
            if (!queryParams.ContainsKey("selectSourceCategories"))
            {
                queryParams.Add("selectSourceCategories", DiscoverScreenTaxonomySelectSource(null));
            }

            
            return SelectCategory(queryParams);
        }
        
    }
}

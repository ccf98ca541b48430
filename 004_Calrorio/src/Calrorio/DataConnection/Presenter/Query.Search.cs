/*
 * Builds the data for the search and category-select screens from the local database tables, plus
 * helpers that gather shelf books by title, topic, type, grammar term, tag or description.
 * SearchScreenTaxonomySelectSource builds a default category tree: each taxonomy with a positive
 * searchScreenOrder, an "any" item and all its terms, everything selected.
 * SearchScreenSelectCategories and SearchScreenSelectCategory put that tree under
 * "selectSourceCategories" when it is absent and hand off to SelectCategories and SelectCategory,
 * which prefer a caller's "categories" entry. SearchScreenShelves turns the selections into a map
 * of taxonomy to term ids and keeps the books that match it and the search text. Every table query
 * passes the current language from TranslationManager.GetLang().
 */
using System.Collections.Generic;
using System.Linq;
using Calrorio.DataConnection.LocalDb;
using Calrorio.DataConnection.Model;
using Calrorio.DataConnection.Presenter.CustomScripts;
using UnityEngine;

namespace Calrorio.DataConnection.Presenter
{
    using Book = Calrorio.DataConnection.Model.Book; // a bare Book here would be the reader (Calrorio.Book)
    public static partial class Query
    {
        //Search Screen
        [AttrPresenterQuery(acceptedParams = new string[] { "categories", "searchTerm" })]
        public static ScreenShelves SearchScreenShelves(Dictionary<string, object> queryParams)
        {
            ScreenShelves screenShelves = new ScreenShelves();
            // Stays null unless the caller passes a "categories" entry; the default tree is filled
            // in further down.
            SelectSourceCategories selectedItems = null;
            string search = "";

            if (queryParams != null)
            {
                if (queryParams.ContainsKey("categories"))
                {
                    selectedItems = (SelectSourceCategories)queryParams["categories"];
                    if (selectedItems != null)
                    {
                        // The search text carried inside the categories object is only a fallback,
                        // because a "searchTerm" entry read below overwrites it.
                        search = selectedItems.searchTerm;
                        if (search == null)
                            search = "";
                    }
                }
                
                if (queryParams.ContainsKey("searchTerm"))
                {
                    // An explicit "searchTerm" entry wins over the term carried by the categories
                    // object.
                    search = (string)queryParams["searchTerm"];
                    if (search == null)
                        search = "";
                }
            }

            // Upper-cased once here, so the title check in the filter, which also upper-cases each
            // title, ignores case.
            search = search.ToUpper();

            // With no selections given, the default tree is used, where every item is selected, so
            // each taxonomy lists "any" and all of its term ids.
            if (selectedItems == null)
                selectedItems = SearchScreenTaxonomySelectSource(null);
            
            // Maps each category id to the ids of its selected items; Dictionary.Add throws if two
            // categories share an id.
            Dictionary<string, List<string>> selectedTermsByTaxonomy = new Dictionary<string, List<string>>();
            foreach (SelectSourceCategory category in selectedItems.categories)
            {
                List<string> items = new List<string>();
                foreach (SelectSourceItem item in category.items)
                {
                    if (item.selected)
                        items.Add(item.id);
                }
                selectedTermsByTaxonomy.Add(category.id, items);
            }
            
            // The results shelf is added before any early return, so callers get one "results"
            // shelf even when nothing can match.
            Shelf results = new Shelf() {title = TranslationManager._GetTranslation("results")};
            screenShelves.items.Add(results);

            // return empty screenShelves if sourceCategories came inempty
            if (selectedTermsByTaxonomy.Count <= 0)
                return screenShelves;
            // return empty screenShelves if sourceCategories came with at least one empty item
            foreach (var taxonomy in selectedTermsByTaxonomy)
            {
                // A taxonomy with nothing selected can match no book, so the empty shelf is
                // returned without querying the book table.
                if (taxonomy.Value.Count <= 0)
                    return screenShelves;
            }
            
            // Arguments are the filter, a sort key of the lower-cased title, and the current
            // language.
            Book[] books = DatabaseTables.bookTable.SelectItems(delegate(Book book)
                {
                    bool isSelected = true;
                
                    // Taxonomies combine with AND and the items inside one taxonomy with OR.
                    // Example: Level {"L1","L2"} and Topic {"any"}; a book with terms ["L2","T9"]
                    // passes Level through "L2" and Topic through "any". A book with null terms
                    // passes only taxonomies whose selection includes "any".
                    for (int i = 0; i < selectedTermsByTaxonomy.Count; i++)
                    {
                        isSelected = isSelected &&
                                     (selectedTermsByTaxonomy.ElementAt(i).Value.Contains("any") ||
                                      book.terms != null && book.terms.Any(t => 
                                         selectedTermsByTaxonomy.ElementAt(i).Value.Contains(t)));
                    }

                    // for search terms
                    if (search.Length > 0)
                    {
                        // Applied only for non-empty search text; "HELLO" matches the title "Say
                        // hello" because both sides are upper-cased.
                        isSelected = isSelected && book.title.ToUpper().Contains(search);
                    }
                    
                    return isSelected;
                },
                book => book.title.ToLower(),
                TranslationManager.GetLang());

            // A null or empty result leaves the results shelf with no items.
            if (books != null && books.Length > 0)
            {
                foreach (Book book in books)
                    results.items.Add(ConvertBookToShelfBook(book, false));
            }

            screenShelves.items[0] = results;

            return screenShelves;
        }
        /// <summary>
        /// Ignores queryParams; the tree depends only on the taxonomy and term tables and the
        /// current language.
        /// </summary>
        public static SelectSourceCategories SearchScreenTaxonomySelectSource(Dictionary<string, object> queryParams)
        {
            SelectSourceCategories sourceCategories = new SelectSourceCategories();
            
            // Only taxonomies with searchScreenOrder above zero appear, sorted by id rather than
            // by that order value.
            Taxonomy[] taxonomies = DatabaseTables.taxonomyTable.SelectItems(t => t.searchScreenOrder > 0, t => t.id, TranslationManager.GetLang());
            for (int i = 0; i < taxonomies.Length; i++)
            {
                Taxonomy dbTaxonomy = taxonomies[i];
                // The title is the translated "select" word, a space, then the taxonomy title.
                SelectSourceCategory category = new SelectSourceCategory()
                {
                    displayTitle = TranslationManager._GetTranslation("select") + " " + dbTaxonomy.title,
                    id = dbTaxonomy.id
                };
                
                // The "any" item comes first, and its id "any" is the value the book filter in
                // SearchScreenShelves checks for to accept a whole taxonomy.
                category.items.Add(
                    new SelectSourceItem()
                    {
                        displayTitle = TranslationManager._GetTranslation("any"),
                        id = "any",
                        selected = true
                    }
                );
                
                // This taxonomy's terms, with no sort key passed.
                Term[] terms = DatabaseTables.termTable
                    .SelectItems<int>(t => t.taxonomyId == dbTaxonomy.id, null, TranslationManager.GetLang());

                foreach (Term term in terms)
                {
                    category.items.Add(
                        new SelectSourceItem()
                        {
                            displayTitle = term.title,
                            id = term.id,
                            selected = true
                        }
                    );
                }
                
                sourceCategories.categories.Add(category);
            }

            return sourceCategories;
        }
        
        [AttrPresenterQuery(acceptedParams = new string[] { "categories", "searchTerm" })]
        public static SelectCategories SearchScreenSelectCategories(Dictionary<string, object> queryParams)
        {
            // A null dictionary is replaced so the default can be added; a dictionary passed by
            // the caller gets the key added in place.
            if (queryParams == null)
                queryParams = new Dictionary<string, object>();
            if (!queryParams.ContainsKey("selectSourceCategories"))
                queryParams.Add("selectSourceCategories", SearchScreenTaxonomySelectSource(null));
            
            // SelectCategories reads "categories" first, so the injected default only counts when
            // the caller sent no "categories" entry.
            return SelectCategories(queryParams);
        }
        [AttrPresenterQuery(acceptedParams = new string[] { "categories", "categoryId" })]
        public static SelectCategory SearchScreenSelectCategory(Dictionary<string, object> queryParams)
        {
            if (queryParams == null)
                queryParams = new Dictionary<string, object>();
            if (!queryParams.ContainsKey("selectSourceCategories"))
                queryParams.Add("selectSourceCategories", SearchScreenTaxonomySelectSource(null));
            
            return SelectCategory(queryParams);
        }
        
        // Select Screen
        public static SelectCategories SelectCategories(Dictionary<string, object> queryParams)
        {
            // Returned with no items when neither "categories" nor a non-null
            // "selectSourceCategories" supplies a category list.
            SelectCategories results = new SelectCategories();
            List<SelectSourceCategory> selectedCategories = null;
            string searchTerm = "";
            
            if (queryParams != null)
            {
                if (queryParams.ContainsKey("categories"))
                {
                    // "categories" takes precedence; "selectSourceCategories" is read only when it
                    // is absent.
                    SelectSourceCategories sourceCategories = (SelectSourceCategories) queryParams["categories"];
                    selectedCategories = sourceCategories.categories;
                    Debug.Log("[SelectCategories Query] categories arrived");
                    Debug.Log("[SelectCategories Query] Selected Items: "+sourceCategories.ToString());
                }
                else if (queryParams.ContainsKey("selectSourceCategories"))
                {
                    SelectSourceCategories sourceCategories = (SelectSourceCategories) queryParams["selectSourceCategories"];
                    if (sourceCategories != null)
                        selectedCategories = sourceCategories.categories;
                }
                
                if (queryParams.ContainsKey("searchTerm"))
                {
                    searchTerm = (string) queryParams["searchTerm"];
                    if (searchTerm == null)
                        searchTerm = "";
                }
            }

            // Without a category list, the empty result is returned and the search term is
            // dropped.
            if (selectedCategories == null)
                return results;
            
            // ToList gives the result its own list, but the category objects in it are the same
            // instances as in the input.
            results.sourceCategories = new SelectSourceCategories
            {
                categories = selectedCategories.ToList(),
                searchTerm = searchTerm
            };
            
            Debug.Log("[SelectCategories Query] categories to sourceCategories");
            
            // Each source category becomes a SelectCategory, with every item's id, title and
            // selected flag copied in order.
            foreach (SelectSourceCategory sourceCategory in selectedCategories)
            {
                SelectCategory category = new SelectCategory()
                {
                    id = sourceCategory.id,
                    displayTitle = sourceCategory.displayTitle
                };

                foreach (SelectSourceItem item in sourceCategory.items)
                {
                    category.items.Add(new SelectItem()
                    {
                        id = item.id,
                        displayTitle = item.displayTitle,
                        selected = item.selected
                    });
                }

                results.items.Add(category);
            }

            return results;
        }
        
        /// <summary>
        /// Returns just the category whose id matches "categoryId", taken from the same two sources
        /// as SelectCategories and in the same order of preference.
        /// </summary>
        public static SelectCategory SelectCategory(Dictionary<string, object> queryParams)
        {
            SelectCategory results = new SelectCategory();
            List<SelectSourceCategory> selectedCategories = null;
            string categoryId = "";

            if (queryParams != null)
            {
                if (queryParams.ContainsKey("categories"))
                {
                    SelectSourceCategories sourceCategories = (SelectSourceCategories) queryParams["categories"];
                    selectedCategories = sourceCategories.categories;
                    Debug.Log("[SelectCategory Query] categories arrived");
                    Debug.Log("[SelectCategory Query] Selected Items: "+sourceCategories.ToString());
                }
                else if (queryParams.ContainsKey("selectSourceCategories"))
                {
                    SelectSourceCategories sourceCategories = (SelectSourceCategories) queryParams["selectSourceCategories"];
                    if (sourceCategories != null)
                        selectedCategories = sourceCategories.categories;
                }
                
                if (queryParams.ContainsKey("categoryId"))
                {
                    // The id stays "" when the key is missing, and then only a category whose id
                    // is "" would be found.
                    categoryId = (string) queryParams["categoryId"];
                }
            }

            // A null id or a missing category list gives an empty SelectCategory.
            if (selectedCategories == null || categoryId == null)
            {
                return results;
            }
            if (!selectedCategories.Exists(b => b.id == categoryId))
            {
                return results;
            }
            
            // On duplicate ids, Find returns the first category with that id.
            SelectSourceCategory sourceCategory = selectedCategories.Find(b => b.id == categoryId);
            results.id = sourceCategory.id;
            results.displayTitle = sourceCategory.displayTitle;
                
            foreach (SelectSourceItem item in sourceCategory.items)
            {
                results.items.Add(new SelectItem()
                {
                    id = item.id,
                    displayTitle = item.displayTitle,
                    selected = item.selected
                });
            }
            
            return results;
        }

        /// <summary>
        /// Compares the globally selected level (LibraryLevels.selectedLevel) with a book's term
        /// ids and returns true when the book belongs to that level.
        /// </summary>
        private static bool InLevelSelector(string[] bookLevel)
        {
            var selectedLevel = LibraryLevels.selectedLevel;
            
            // An empty or null level, or one equal to the translated "all", lets every book
            // through.
            if (selectedLevel == ""||selectedLevel == null||selectedLevel == TranslationManager._GetTranslation("all"))
            {
                return true; // Doesn't check level terms if it's set to ALL
            }
            
            // A book with no terms is treated as carrying the first term of the level taxonomy
            // named in config, so untagged books show up only when that first term is the selected
            // level.
            if (bookLevel == null || bookLevel.Length == 0)
            {
                //Handle NO level selection                
                var levelTaxonomy = DatabaseTables.configDataTable.GetString("level_taxonomy_id");

                var notLevelId = (DatabaseTables.termTable
                    .SelectItems<int>(terms => terms.taxonomyId == levelTaxonomy, null, TranslationManager.GetLang())).First().id;
                
                // bookLevel is null or empty here, so the array ends up holding only that one term
                // id.
                bookLevel = (bookLevel ?? new string[0]).Append(notLevelId).ToArray();
            }
            
            // selectedLevel is compared with term ids, so apart from the "all" cases it must hold
            // a term id, not a title.
            return bookLevel.Contains(selectedLevel);
        }   

        /// <summary>
        /// Marks an empty shelf with the given no-book text and returns the same shelf instance, so
        /// the call can wrap a shelf expression.
        /// </summary>
        private static Shelf ApplyNoBookText(Shelf shelf, string noBookText)
        {
            if (shelf.items.Count <= 0)
            {
                shelf.hasNoBookText = true;
                shelf.noBookText = noBookText;
            }

            return shelf;
        }
        
        [AttrPresenterQuery]
        public static Shelf ShelfAll(Dictionary<string, object> queryParams)
        {
            var shelf = new Shelf();
            // The book list is repeated this many times; with a multiplier of 3 and 5 matching
            // books the shelf gets 15 entries.
            int bookMultiplier = DatabaseTables.configDataTable.GetInt("bookMultiplier");

            // Values below 1 are raised to 1, so the shelf always gets at least one pass.
            if (bookMultiplier < 1)
                bookMultiplier = 1;
            
            for (int i = 0; i < bookMultiplier; i++)
            {
                // The book table is queried again on each pass, with every book filtered through
                // InLevelSelector.
                foreach (Book book in DatabaseTables.bookTable.SelectItems<int>(
                    b => InLevelSelector(b.terms)
                    , null ,TranslationManager.GetLang()))
                {
                    shelf.items.Add(ConvertBookToShelfBook(book, false));
                }    
            }  
            
            return shelf;
        }
        
        /// <summary>
        /// Case-insensitive substring match on the title; a null or empty title gives an empty list
        /// without a query.
        /// </summary>
        private static List<ShelfBook> BooksByTitle(string title)
        {
            var books = new List<ShelfBook>();
            
            if (title != null && title !="")
            { 
                List<Book> selectedBooks = DatabaseTables.bookTable.SelectItems<int>(b =>
                        b.title.ToLower().Contains(title.ToLower())
                    ,null, TranslationManager.GetLang()
                ).ToList();
                if (selectedBooks != null)
                {
                    books = selectedBooks.ConvertAll(b => ConvertBookToShelfBook(b, false));
                }
            }
            return books;
        }
        private static List<ShelfBook> BooksByTopic(string topic)
        {
            var books = new List<ShelfBook>();
            
            // Null, empty and the literal "All" (compared as written, not translated) give an
            // empty list.
            if (topic != null && topic != "All" && topic != "")
            {
                // The config entry is only checked for existence; the topic argument is used
                // directly as a term id below.
                ConfigData cTopics = ((IDataProvider<ConfigData>)DatabaseTables.configDataTable).SelectItem<int>(c => c.key == "topic_taxonomy_id", null, TranslationManager.GetLang());
                List<Book> selectedBooks = new List<Book>();
                Term mTopic = null;
                if (cTopics != null)
                {
                    // The term is looked up by exact id, and books are matched on that id in their
                    // terms.
                    mTopic = DatabaseTables.termTable.SelectItem<int>(t =>
                            t.id == topic
                        ,null, TranslationManager.GetLang()
                    );
                 
                    if (mTopic != null)
                    {
                        selectedBooks = DatabaseTables.bookTable.SelectItems<int>(b =>
                                b.terms != null && b.terms.Contains(mTopic.id)
                            ,null, TranslationManager.GetLang()
                        ).ToList();
                    }
                    
                    if (selectedBooks != null)
                    {
                        books = selectedBooks.ConvertAll(b => ConvertBookToShelfBook(b, false));
                    }
                }
            }
            return books;
        }
        
        private static List<ShelfBook> BooksByType(string selectedType)
        {
            var books = new List<ShelfBook>();
            // Type is compared exactly and case-sensitively.
            if (selectedType != "" && selectedType != null)
            { 
                List<Book> selectedBooks = new List<Book>();
                selectedBooks = DatabaseTables.bookTable.SelectItems<int>(b =>
                        b.type == selectedType
                    ,null, TranslationManager.GetLang()
                ).ToList();
                if (selectedBooks != null && selectedBooks.Count > 0)
                {
                    books = selectedBooks.ConvertAll(b => ConvertBookToShelfBook(b, false));
                }
            }
            return books;
        }

        private static List<ShelfBook> BooksByGrammar(string title)
        {
            var books = new List<ShelfBook>();
            
            if (title != null && title !="")
            {
                // The grammar taxonomy id comes from config; without it no books are returned.
                var grammarTaxonomyId = DatabaseTables.configDataTable.GetString("grammar_taxonomy_id");
                if (grammarTaxonomyId != null)
                {
                    // The title text only has to appear inside the term title, and case counts.
                    // SelectItem gives a single term, so books are gathered for that one term even
                    // if several titles contain the text.
                    Term mGrammar = DatabaseTables.termTable.SelectItem<int>(t =>
                            t.taxonomyId == grammarTaxonomyId && t.title.Contains(title)
                        , null, TranslationManager.GetLang()
                    );

                    if (mGrammar != null)
                    {
                        List<Book> selectedBooks = new List<Book>();
                        selectedBooks = DatabaseTables.bookTable.SelectItems<int>(b =>
                                b.terms != null && b.terms.Contains(mGrammar.id)
                            , null, TranslationManager.GetLang()
                        ).ToList();
                        if (selectedBooks != null && selectedBooks.Count > 0)
                        {
                            books = selectedBooks.ConvertAll(b => ConvertBookToShelfBook(b, false));
                        }
                    }
                }
            }
            return books;
        }
        
        private static List<ShelfBook> BooksByTag(string title)
        {
            var books = new List<ShelfBook>();
            
            if (title != null && title != "")
            {
                // Works like the grammar lookup, using the tag taxonomy id from config.
                var tagTaxonomyId = DatabaseTables.configDataTable.GetString("tag_taxonomy_id");
                if (tagTaxonomyId != null)
                { 
                    Term mTag = DatabaseTables.termTable.SelectItem<int>(
                            t => t.taxonomyId == tagTaxonomyId && t.title.Contains(title)
                        , null, TranslationManager.GetLang()
                    );

                    if (mTag != null)
                    {
                        List<Book> selectedBooks = new List<Book>();
                        selectedBooks = DatabaseTables.bookTable.SelectItems<int>(b =>
                                b.terms != null && b.terms.Contains(mTag.id)
                            , null, TranslationManager.GetLang()
                        ).ToList();
                        if (selectedBooks != null && selectedBooks.Count > 0)
                        {
                            books = selectedBooks.ConvertAll(b => ConvertBookToShelfBook(b, false));
                        }
                    }
                }
            }
            return books;
        }
        
        private static List<ShelfBook> BooksByDescription(string title)
        {
            var books = new List<ShelfBook>();
            
            if (title != null && title !="")
            { 
                List<Book> selectedBooks = new List<Book>();
                // Case-insensitive substring match on the description; books with a null
                // description are skipped.
                selectedBooks = DatabaseTables.bookTable.SelectItems<int>(b => 
                        b.description != null && b.description.ToLower().Contains(title.ToLower())
                    ,null, TranslationManager.GetLang()
                ).ToList();
                if (selectedBooks != null && selectedBooks.Count > 0)
                {
                    books = selectedBooks.ConvertAll(b => ConvertBookToShelfBook(b, false));
                }
            }
            return books;
        }
    }
}

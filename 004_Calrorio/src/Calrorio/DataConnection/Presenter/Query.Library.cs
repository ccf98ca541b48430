/*
 * Builds the view models that authored views ask for: book shelves, topic tabs, the search topic
 * list, the level selector, the featured slideshow, the welcome header, promo popups and
 * notification lists. Each public method is a static query on the partial Query class marked with
 * AttrPresenterQuery, and each takes a dictionary of named parameters. Data is read from
 * DatabaseTables (book, term, config and notification tables, plus the user and statistics
 * providers), filtered for the language from TranslationManager.GetLang(), turned into presenter
 * items by helpers such as ConvertBookToShelfBook, and labelled with translated strings.
 * LevelSelector reads and defaults the static LibraryLevels.selectedLevel, and NotificationsChild
 * reads Dashboard.currentChild.
 */
using System.Collections.Generic ;
using Calrorio.DataConnection.LocalDb ;
using Calrorio.DataConnection.Model ;
using Calrorio.DataConnection.Presenter.CustomScripts ;

using UnityEngine ;
using System.Linq ;

namespace Calrorio.DataConnection.Presenter
{
    using Book = Calrorio.DataConnection.Model.Book; // a bare Book here would be the reader (Calrorio.Book)
    // ##############################################################################
    // #                             Query                                          #

    /// <summary>
    /// Contains queries that are used in authored Views. All the queries should be be assigned
    /// with <see cref="AttrPresenterQuery"/> attribute. Optionally the attribute can have
    /// 'accepter param names'.
    /// 
    /// <example>
    /// A common overview for a query:
    /// 
    ///     // optional attribute accepting multiple params
    ///     [AttrPresenterQuery(acceptedParams = new string[] {"searchText", "searchTopic" }]
    ///     public static Shelf ShelfSearch( Dictionary&lt;string, object&gt; queryParams )
    ///     {
    ///         // early exits for null cases
    ///         if ( queryParams == null ) return null ;
    ///         if ( !queryParams.ContainsKey( "searchText" ) ) return null ;
    ///         // conversion of params (which are all "object" types)
    ///         string searchText = (string) queryParams[ "searchText" ] ;
    ///         
    ///         // run logic ...
    /// 
    ///         Shelf dataModel = new Shelf() ;
    ///         dataModel.items.Add( new ShelfBook() {} ) ;
    /// 
    ///         return dataModel ;
    ///     }
    /// 
    /// </example>
    /// </summary>
    public static partial class Query
    { }

    // ##############################################################################
    // #                     Query - DataModelProvider                              #

    /// <summary>
    /// DataModelProvider is an object that gives a data model for an author 
    /// and the author needs to define how the data provider will behave.
    /// This instance is one of the queries that provides a data model of Shelf
    /// that has relation to topic opened while the author declares it using an
    /// attribute <see cref="AttrPresenterQuery"/> with string parameters that
    /// defines what topic will be displayed.
    /// </summary>
    public static partial class Query
    {
        /// <summary>
        /// ShelfSearch
        /// Creates a shelf data model that contains a 
        /// set of <see cref="ShelfBook"/>, however they were filtered 
        /// using some string values that are
        /// <code>searchTopic</code>, <code>selectedType</code> and 
        /// <code>searchText</code>.
        /// </summary>
        /// <returns>A data model instance with shelf type</returns>
        [AttrPresenterQuery(acceptedParams = new string[] { "searchText", "searchTopic", "selectedType" })]
        public static Shelf ShelfSearch( Dictionary<string, object> queryParams )
        {
            // Combines three optional filters into one shelf: a type, a topic, and a free text
            // that is matched against title, tags, grammar and description.
            Shelf dataModel = new Shelf();

            string searchText = "".Trim();
            string searchTopic = "".Trim();
            string selectedType = "".Trim();

            // A missing key or a null dictionary leaves that filter as an empty string. Present
            // values are cast straight to string, so a value of any other type throws
            // InvalidCastException.
            if ( queryParams != null )
            {
                if ( queryParams.ContainsKey( "searchText" ) )
                {
                    searchText = (string)queryParams[ "searchText" ];
                }
                if ( queryParams.ContainsKey( "searchTopic" ) )
                {
                    searchTopic = (string)queryParams[ "searchTopic" ];
                }
                if (queryParams.ContainsKey("selectedType"))
				{
                    selectedType = (string)queryParams["selectedType"];
                }
            }

            // The type and topic filters each give one list. The search text is run through four
            // separate lookups whose results are merged below.
            IList<ShelfBook> booksByTypes = BooksByType( selectedType );
            IList<ShelfBook> booksByTopic = BooksByTopic( searchTopic );
            IList<ShelfBook> booksByTitle = BooksByTitle( searchText ).ToList() ;

            IList<ShelfBook> booksByTags = BooksByTag( searchText );
            IList<ShelfBook> booksByGrammar = BooksByGrammar( searchText );
            IList<ShelfBook> booksByDesc = BooksByDescription( searchText );

            // Union with no comparer uses ShelfBook's default equality. The branches below
            // therefore still de-duplicate with ShelfBookComparer before they intersect.
            IList<ShelfBook> tempBooks = 
                booksByTitle.Union( booksByTags ).Union( booksByGrammar ).Union( booksByDesc ).ToList() ;


            // The branches go from the case where all three lists are non-empty down to the case
            // where none are, and only the first branch that matches runs. A branch that is
            // missing a list adds books only if that filter was not given. So a filter that was
            // set but matched nothing leaves the shelf empty. Example: text and topic both match,
            // but selectedType is "x" and its list is empty. The second branch runs, its guard
            // fails, and the shelf ends up with the no-books text.
            if( tempBooks.Count > 0 && booksByTopic.Count > 0 && booksByTypes.Count > 0 )
			{
                // Intersect returns each book that is in all three lists once, in tempBooks order.
                tempBooks = tempBooks.Distinct( new ShelfBookComparer() ).ToList() ;
				booksByTopic = booksByTopic.Distinct( new ShelfBookComparer() ).ToList() ;
				booksByTypes = booksByTypes.Distinct( new ShelfBookComparer() ).ToList() ;

				dataModel.items.AddRange( tempBooks
					.Intersect( booksByTopic, new ShelfBookComparer() )
					.Intersect( booksByTypes, new ShelfBookComparer()) ) ;
			}
			else if( tempBooks.Count > 0 && booksByTopic.Count > 0 )
            {
                tempBooks = tempBooks.Distinct( new ShelfBookComparer() ).ToList() ;
				booksByTopic = booksByTopic.Distinct( new ShelfBookComparer() ).ToList() ;

                if ( selectedType == null  || selectedType == "" )
				{
					dataModel.items.AddRange( tempBooks
						.Intersect( booksByTopic, new ShelfBookComparer() ) );
				}
            }
            else if( tempBooks.Count > 0 && booksByTypes.Count > 0 )
			{
                tempBooks = tempBooks.Distinct( new ShelfBookComparer() ).ToList() ;
				booksByTypes = booksByTypes.Distinct( new ShelfBookComparer() ).ToList() ;

                // The topic counts as unset when it is empty or equal to the translated "all", so
                // choosing "all" does not block text and type results.
                if ( (searchTopic == TranslationManager._GetTranslation("all") || searchTopic == null || searchTopic == "") )
				{
					dataModel.items.AddRange( tempBooks
						.Intersect( booksByTypes, new ShelfBookComparer() ) );
				}
			}
			else if( booksByTopic.Count > 0 && booksByTypes.Count > 0 )
            {
                booksByTopic = booksByTopic.Distinct( new ShelfBookComparer() ).ToList() ;
				booksByTypes = booksByTypes.Distinct( new ShelfBookComparer() ).ToList() ;

                if ( searchText == null || searchText == "")
				{
					dataModel.items.AddRange( booksByTopic
						.Intersect( booksByTypes, new ShelfBookComparer() ) );
				}
            }
            else if( tempBooks.Count > 0 )
			{
                tempBooks = tempBooks.Distinct( new ShelfBookComparer() ).ToList() ;

                if ( (selectedType == null || selectedType == "") &&
                     (searchTopic == TranslationManager._GetTranslation("all") || searchTopic == null || searchTopic == "") )
				{
					dataModel.items.AddRange( tempBooks );
				}
			}
			else if( booksByTopic.Count > 0 )
			{
				booksByTopic = booksByTopic.Distinct( new ShelfBookComparer() ).ToList() ;

                if ( (selectedType == null || selectedType == "") && 
                    (searchText == null || searchText == "") )
				{
					dataModel.items.AddRange( booksByTopic );
				}
			}
			else if( booksByTypes.Count > 0 )
			{
				booksByTypes = booksByTypes.Distinct( new ShelfBookComparer() ).ToList() ;

                if ((searchTopic == TranslationManager._GetTranslation("all") || searchTopic == null || searchTopic == "") &&
                    (searchText == null || searchText == ""))
				{
					dataModel.items.AddRange( booksByTypes );
				}
			}
            else if ( ( searchTopic == TranslationManager._GetTranslation("all") || searchTopic == "" || searchTopic == null ) )
            {
                if ( searchText == null || searchText == "" )
                {
                    if ( selectedType == null || selectedType == "" )
                    {
                        List<ShelfBook> allBooks = DatabaseTables.bookTable.GetAll().ToList()
                            .ConvertAll( b => ConvertBookToShelfBook( b ) );

                        allBooks = allBooks.Distinct( new ShelfBookComparer() ).ToList() ;

                        dataModel.items.AddRange( allBooks ) ;
                    }
                }
            }
            
            // Every path that added no books, including ones whose guard failed, gets the
            // translated no-books text through ApplyNoBookText.
            if ( dataModel.items == null || dataModel.items.Count <= 0 )
            {
                dataModel = ApplyNoBookText( dataModel, TranslationManager._GetTranslation("no_books_found_text") ) ;
            }

            return dataModel ;
        }

        /// <summary>
        /// ShelfMyBooks
        /// Creates a shelf data model based on the books that were assigned to the current logged in user.
        /// </summary>
        /// <returns>A data model instance with shelf type</returns>
        [AttrPresenterQuery]
        public static Shelf ShelfMyBooks(Dictionary<string, object> queryParams )
        {
			// The assigned-books shelf always goes through ApplyNoBookText with the assigned-books
			// message. ShelfSearch, by contrast, calls it only when the shelf is empty.
			return ApplyNoBookText( GetAssignedBooksShelf(),
				TranslationManager._GetTranslation("the_books_your_teacher_assigned_to_you")) ;
        }

        /// <summary>
        /// Lists the books that share at least one term with the active child's interestedTopics.
        /// If nobody is logged in, the user is not a Child, or there are no interests, the shelf
        /// comes back empty and carries no no-books text.
        /// </summary>
        [AttrPresenterQuery]
        public static Shelf ShelfInterests( Dictionary<string, object> queryParams )
        {
            Shelf dataModel = new Shelf() ;

            User activeUser = DatabaseTables.userProvider.GetActiveUser() ;

            if ( activeUser != null )
            {
                Child activeChild = activeUser as Child ;
                if ( activeChild != null )
                {
                    if ( activeChild.interestedTopics != null && activeChild.interestedTopics.Length > 0 )
                    {
                        string[] interestedTopics = activeChild.interestedTopics ;

                        // A book qualifies when its terms and the interests have any value in
                        // common, so one shared topic is enough.
                        Book[] booksOfInterest =
                            DatabaseTables.bookTable.SelectItems<int>( b =>
                                b.terms != null && b.terms.Intersect( interestedTopics ).Count() > 0, null, TranslationManager.GetLang() ) ;

                        foreach( Book b in booksOfInterest )
                        {
                            dataModel.items.Add( ConvertBookToShelfBook( b ) ) ;
                        }
                    }
                }
            }

            return dataModel ;
        }

        /// <summary>
        /// ShelfFavourites
        /// Creates a shelf data model based on the books that were favourites to the current logged in user.
        /// </summary>
        /// <returns>A data model instance with shelf type</returns>
        [AttrPresenterQuery]
        public static Shelf ShelfFavourites(Dictionary<string, object> queryParams )
        {
			return ApplyNoBookText( GetFavouriteBooksShelf(),
				TranslationManager._GetTranslation("your_favourite_books_will_appear_here") );
        }

        /// <summary>
        /// Continue Books.
        /// </summary>
        [AttrPresenterQuery]
        public static Shelf ShelfContinue( Dictionary<string, object> queryParams )
        {
            return GetContinueBooksShelf();
        }
        
        [AttrPresenterQuery]
        public static Shelf ShelfAvailableOffline( Dictionary<string, object> queryParams )
        {
            return GetAvailableOfflineBooksShelf();
        }

        /// <summary>
        /// Builds a topic tab from one term id: the title, the image, and every book whose terms
        /// contain that id.
        /// </summary>
        private static ShelfTopic GetShelfTopic( string topicId )
        {
            ShelfTopic dataModel = new ShelfTopic();
            User activeUser = DatabaseTables.userProvider.GetActiveUser() ;
            // A logged-in Child always gets a blank model, with no title, no books, and tabVisible
            // left unset.
            if ( activeUser != null && activeUser is Child )
            {
                return dataModel;
            }
			Term mTopic = DatabaseTables.termTable.GetById( topicId, TranslationManager.GetLang() );
			if( mTopic != null )
			{
				dataModel.title = mTopic.title;
				dataModel.topicImage = new DynamicImage( mTopic.imageUrls, false, false );
				foreach( Book b in DatabaseTables.bookTable.SelectItems<int>( book => book.terms != null && book.terms.Contains( mTopic.id ), null, TranslationManager.GetLang() ) )
				{
					dataModel.items.Add( ConvertBookToShelfBook( b ) );
				}
				// tabVisible is set to true only when the term exists. An unknown id returns a
				// blank model.
				dataModel.tabVisible = true;
			}
            return dataModel;
        }

        /// <summary>
        /// Maps a tab index to a topic id through the "library_tabs_topic_id" config array. An
        /// index past the end returns a blank model. For example, with two ids configured, index 2
        /// is not less than 2, so ShelfTopic2 stays blank.
        /// </summary>
        private static ShelfTopic GetShelfTopic( int index )
        {
            ShelfTopic dataModel = new ShelfTopic();
            string[] topicIds = DatabaseTables.configDataTable.GetStringArray( "library_tabs_topic_id" );
			if( topicIds.Length == 0 || index >= topicIds.Length )
                return dataModel;

            return GetShelfTopic( topicIds[ index ] );
        }

        /// <summary>
        /// ShelfTopic0 to ShelfTopic3 are four fixed tab slots, each tied to its index in the
        /// configured topic array.
        /// </summary>
        [AttrPresenterQuery]
        public static ShelfTopic ShelfTopic0( Dictionary<string, object> queryParams )
        {
            return GetShelfTopic( 0 );
        }

        [AttrPresenterQuery]
        public static ShelfTopic ShelfTopic1( Dictionary<string, object> queryParams )
        {
            return GetShelfTopic( 1 );
        }

        [AttrPresenterQuery]
        public static ShelfTopic ShelfTopic2( Dictionary<string, object> queryParams )
        {
            return GetShelfTopic( 2 );
        }

        [AttrPresenterQuery]
        public static ShelfTopic ShelfTopic3( Dictionary<string, object> queryParams )
        {
            return GetShelfTopic( 3 );
        }

        /// <summary>
        /// Builds the topic choices for search. An entry with id "All" and the translated "all"
        /// title always comes first, followed by every term in the configured topic taxonomy.
        /// </summary>
        [AttrPresenterQuery]
        public static SearchInput SearchInput(Dictionary<string, object> queryParams )
        {
			SearchInput model = new SearchInput();
            model.items.Add( new SearchTopic 
            { 
                title = TranslationManager._GetTranslation( "all" ), 
                id = "All"
            });
            
            ConfigData topicTaxonomyId = DatabaseTables.configDataTable.SelectItem<int>( c => c.key == "topic_taxonomy_id" , null, TranslationManager.GetLang() );
            // If there is no "topic_taxonomy_id" config entry, or its key is empty, only the "All"
            // entry is returned.
            if ( topicTaxonomyId == null || topicTaxonomyId.key == null || topicTaxonomyId.key == "" )
            {
                return model;
            }

			// Topics are matched by taxonomyId against the config value and appended in the order
			// the table returns them.
			Term[] topics = DatabaseTables.termTable.SelectItems<int>( t => t.taxonomyId == topicTaxonomyId.value, null, TranslationManager.GetLang() );
            if ( topics != null )
            {
				foreach( Term t in topics )
                {
					SearchTopic topic = new SearchTopic
					{
						title = t.title,
						id = t.id
					} ;
                    model.items.Add( topic );
                }
            }

			return model;
		}

        /// <summary>
        /// Builds the level dropdown from the terms of the configured level taxonomy, sorted by
        /// title, and marks the current LibraryLevels.selectedLevel as selected.
        /// </summary>
        [AttrPresenterQuery]
		public static LevelSelectorLevels LevelSelector( Dictionary<string, object> queryParams )
		{
			LevelSelectorLevels model = new LevelSelectorLevels();
            ConfigData levelTaxonomyId = DatabaseTables.configDataTable.SelectItem<int>( c => c.key == "level_taxonomy_id" , null, TranslationManager.GetLang() );
            if ( levelTaxonomyId == null || levelTaxonomyId.key == null || levelTaxonomyId.key == "" )
            {
                return model;
            }
                
			// The selection is static state shared with other code. When it is unset, this query
			// writes the translated "all" into it, so later readers see that value.
			if( LibraryLevels.selectedLevel == null || LibraryLevels.selectedLevel == "" )
			{
                LibraryLevels.selectedLevel = TranslationManager._GetTranslation("all");
			}

			Term[] levels = DatabaseTables.termTable.SelectItems( t => t.taxonomyId == levelTaxonomyId.value, o => o.title, TranslationManager.GetLang() );
			// The selection is compared to the translated "all", which the default above stores.
			if( LibraryLevels.selectedLevel == TranslationManager._GetTranslation( "all" ) )
			{
				model.selectedLevelTitle = TranslationManager._GetTranslation( "all" );
                model.selectedLevelId = "All";
			}
            // The "All" entry is always added before the levels. A matching level inserted at
            // index 0 below will sit ahead of it.
            model.items.Add( new LevelSelector()
            {
                id = "All",
                title =  TranslationManager._GetTranslation( "all" ) 
            });

            bool inMobile = Calrorio.App.UI.Mobile.IsMobile();

            foreach ( Term l in levels )
            { 
				LevelSelector level = new LevelSelector();
                level.id = l.id;
				// On mobile the bare term title is shown. Elsewhere the translated "level_text"
				// and a space come first, giving "<level_text> 2" for a level titled "2".
				level.title = inMobile ? l.title : TranslationManager._GetTranslation( "level_text" ) + " " + l.title;

                // The selection is compared with the level id. The matching level moves to the
                // front and supplies the selected title and id.
                if( LibraryLevels.selectedLevel == level.id )
				{
                    model.items.Insert( 0, level );
                    model.selectedLevelTitle = level.title;
                    model.selectedLevelId = level.id;
                }
                else
				{
                    model.items.Add( level );
                }
            }
            return model;
		}

        /// <summary>
        /// Collects featured books that pass InLevelSelector into slideshow items. On mobile it
        /// returns an empty slideshow without querying.
        /// </summary>
        [AttrPresenterQuery]
        public static LibrarySlideshow LibraryScreenSlideshow( Dictionary<string, object> queryParams )
        {
            LibrarySlideshow model = new LibrarySlideshow();
            if ( Calrorio.App.UI.Mobile.IsMobile() ) return model;

            Book[] featredBooks = DatabaseTables.bookTable.SelectItems<int>( e => e.isFeatured && InLevelSelector( e.terms ), null, TranslationManager.GetLang() ) ;
            foreach ( Book b in featredBooks )
            {
                // Books without an optimal featured image URL are skipped, so the count of slides
                // can be lower than the count of featured books.
                if ( b.isFeatured && b.featuredImageUrls != null && !string.IsNullOrEmpty( b.featuredImageUrls.optimal ) )
                {
                    LibrarySlideshowBook libraryFeturedBook = new LibrarySlideshowBook() ;
                    libraryFeturedBook.id = b.id;
                    libraryFeturedBook.feauteredImage = new DynamicImage( b.featuredImageUrls );
                    model.items.Add( libraryFeturedBook );

                }
            }

            Debug.Log( "LibraryScreenSlideshow query run" );
            return model;
        }

        /// <summary>
        /// Builds the greeting: the translated header plus "!" for a guest, or the header, the
        /// user's name and " !" for a logged-in user.
        /// </summary>
        [AttrPresenterQuery]
        public static Welcome Welcome( Dictionary<string, object> queryParams )
        {
            Welcome model = new Welcome();
            model.isStreak = false;

            User user = DatabaseTables.userProvider.GetActiveUser();
            if ( user == null ) // User is not logged in
            {
                model.header = TranslationManager._GetTranslation("welcome_header") + "!";
                return model;
            }
            
            model.header = TranslationManager._GetTranslation("welcome_header") + " " + user.GetName() + " !";

            // Only Child users can show a streak. isStreak becomes true only when a streak badge
            // with icon URLs exists.
            if ( user is Child )
            {
                Calrorio.DataConnection.Model.Badge badge = DatabaseTables.statisticsProvider.GetStreakBadge( user.id );
                if ( badge != null && badge.iconUrls != null)
                {
                    model.isStreak = true;
                    model.streakPicture = new DynamicImage( badge.iconUrls );
                }
            }

            return model;
        }

        /// <summary>
        /// Fills a popup from the PromoEntity passed as "promoToDisplay". A null dictionary, a
        /// missing key or a null entity gives an empty model.
        /// </summary>
        [AttrPresenterQuery]
        public static PopupPromo PopupPromo( Dictionary<string, object> queryParams )
        {
            PopupPromo model = new PopupPromo();
            
            if ( queryParams == null )
                return model;
            if ( !queryParams.ContainsKey( "promoToDisplay" ) )
                return model;

            // A direct cast: any value that is not a PromoEntity throws InvalidCastException.
            PromoEntity entity = (PromoEntity)queryParams[ "promoToDisplay" ];
            if ( entity == null )
                return model;

            model.title = entity.title;
            model.description = entity.description;
            string buttonText = "";
            string buttonLink = "";
            if ( entity.buttonText != null )
            {
                // currentCheck picks the button text, and the first element is used when the index
                // is out of range. Example: with two texts and currentCheck 3, buttonText[0] is
                // used. The button link below follows the same rule.
                if ( entity.buttonText.Length > entity.currentCheck )
                {
                    buttonText = entity.buttonText[ entity.currentCheck ];
                }
                else if ( entity.buttonText.Length > 0 )
                {
                    buttonText = entity.buttonText[ 0 ];
                }
            }
            if ( entity.buttonLink != null )
            {
                if ( entity.buttonLink.Length > entity.currentCheck )
                {
                    buttonLink = entity.buttonLink[ entity.currentCheck ];
                }
                else if ( entity.buttonLink.Length > 0 )
                {
                    buttonLink = entity.buttonLink[ 0 ];
                }
            }

            model.buttonText = string.IsNullOrEmpty(buttonText) ? TranslationManager._GetTranslation("close") : buttonText;
            model.buttonLink = string.IsNullOrEmpty(buttonLink) ? "app://close" : buttonLink;

            if ( !string.IsNullOrEmpty( entity.imageUrl ) )
            {
                model.image = new DynamicImage( new ImageUrl() { optimal = entity.imageUrl } );
            }

            return model;
        }

        /// <summary>
        /// Builds the notification list for one user, newest first, with alternating outlines and
        /// placeholder rows. A null user gives an empty model with hasNotifications unset.
        /// </summary>
        private static Notifications GetNotifications( User user )
        {
            Notifications model = new Notifications();
            
            if ( user == null ) //user is not logged in
            {
                return model;
            }

            DataConnection.Model.Notification[] allNotifications = DatabaseTables.notificationTable.GetUserNotifications( user.id, TranslationManager.GetLang() );

            // Locally generated no-child and read-streak notifications are appended to the stored
            // ones, so they are sorted together with them.
            DataConnection.Model.Notification noChildNotification = LocalNotifications.GetNoChildNotification( user.id );
            if ( noChildNotification != null )
                allNotifications = allNotifications.Append( noChildNotification ).ToArray() ;

            DataConnection.Model.Notification readStreakNotification = LocalNotifications.GetReadStreakNotification( user.id );
            if ( readStreakNotification != null )
                allNotifications = allNotifications.Append( readStreakNotification ).ToArray() ;

            // The sort is by createdAt, descending, so the most recent notification is shown
            // first.
            allNotifications = allNotifications.OrderByDescending( e => e.createdAt ).ToArray() ;

            if ( allNotifications == null )
            {
                return model;
            }

            if ( allNotifications.Length == 0 )
            {
                return model;
            }

            // This flag is set as soon as the array has any entry, before null entries are skipped
            // below.
            model.hasNotifications = true;

            int counter = 0 ;

            for ( int i = 0; i < allNotifications.Length; i++ )
            {
                if ( allNotifications[ i ] != null )
                {
                    DataConnection.Model.Notification itemData = allNotifications[i];
                    DataConnection.Presenter.Notification viewData = new DataConnection.Presenter.Notification();
                    viewData.id = itemData.id;
                    viewData.message = itemData.message ;

                    // The translated unformatted "tap here" phrase is swapped for its formatted
                    // translation wherever it appears in the message.
                    if ( viewData.message.Contains( TranslationManager._GetTranslation("tap_here_unformatted") ) )
                        viewData.message = viewData.message.Replace( TranslationManager._GetTranslation("tap_here_unformatted"), TranslationManager._GetTranslation("tap_here_formatted") );

                    viewData.link = itemData.link == null ? "" : itemData.link;
                    // counter counts only the items actually added, so the 1st, 3rd and 5th shown
                    // rows are outlined even when null entries were skipped.
                    viewData.outLined = (counter % 2) == 0 ;

                    // The quoted slashes are literal, so the date uses "/" whatever the culture's
                    // date separator is. The time is converted to local time first.
                    viewData.createdAt = itemData.createdAt.ToLocalTime().ToString("HH:mm - MM'/'dd'/'yyyy" );

                    model.items.Add( viewData );
                    counter++;
                }
            }

            // One to three real items are padded with placeholder rows to a total of four: 1 gets
            // 3, 2 gets 2, 3 gets 1. Zero items, or four or more, get no padding.
            int length = 3;
            if ( model.items.Count != 0 && model.items.Count < 4 )
            {
                if ( model.items.Count == 1 ){ length = 3; }
                else if ( model.items.Count == 2 ){ length = 2; }
                else if ( model.items.Count == 3 ){ length = 1; } 

                for ( int i = 0; i < length; i++ )
                {
                    model.items.Add( new Notification(){ isPlaceholder = true } );
                }
            }

            return model;
        }

        /// <summary>
        /// Shows notifications for the dashboard's current child. When no child is selected, an
        /// empty string is passed to GetDashboardTargetUserByParam.
        /// </summary>
        [AttrPresenterQuery]
        public static Notifications NotificationsChild( Dictionary<string, object> queryParams )
        {
            return GetNotifications( GetDashboardTargetUserByParam( CustomScripts.Dashboard.currentChild == null ? "" : CustomScripts.Dashboard.currentChild.id ) );
        }

        /// <summary>
        /// Shows notifications for the logged-in user. If nobody is logged in, the model is empty.
        /// </summary>
        [AttrPresenterQuery]
        public static Notifications NotificationsOwn( Dictionary<string, object> queryParams )
        {
            return GetNotifications( DatabaseTables.userProvider.GetActiveUser() );
        }
    }
}

/*
 * Holds one static instance of each table and exposes it through a narrower interface. Initialize
 * does the setup in order: it wires tables to each other, hooks every local table's error event,
 * loads each table from disk, links their states, and only then forces a refresh of the tables
 * fetched from the server. Calling Initialize again adds every handler a second time. After setup,
 * FrequentItemQuery re-fetches text and books and pushes pending outgoing data, AllUpToDate
 * reports whether every fetched table is UpToDate, and SaveToDisk writes all local tables back.
 * Errors from any table are logged and then forwarded through OnErrorOccured together with the
 * table that raised them.
 */
using Calrorio.DataConnection.API;
using Calrorio.DataConnection.Model;
using System;

namespace Calrorio.DataConnection.LocalDb
{
    /// <summary>
    /// This class provides the tables to get your data from the server.
    /// 
    /// The internet connections always gets data from the database and saves it 
    /// locally if it is available. 
    /// 
    /// This means the user sees data from the last time they had access to the 
    /// internet.
    /// 
    /// Not all data tables are publicly available, since some
    /// tables depend on eachother. This means only data consumers have only access
    /// to the tables they should use or need.
    /// </summary>
    public class DatabaseTables
    {
        static DatabaseTable<UIText> mTextTable =
            new DatabaseTable<UIText>(EndpointProvider.UITextEndpoint, "TableUIText");
        public static IDataProvider<UIText> textTable => mTextTable;

        static BadgeDatabase mBadgeTable =
            new BadgeDatabase(EndpointProvider.BadgeEndpoint, "Table");
        public static IBadgeProvider badgeTable => mBadgeTable;

        static DatabaseTable<Term> mTermTable =
            new DatabaseTable<Term>(EndpointProvider.TermEndpoint, "Table");
        public static IDataProvider<Term> termTable => mTermTable;

        static DatabaseTable<Taxonomy> mTaxonomyTable =
            new DatabaseTable<Taxonomy>(EndpointProvider.TaxonomyEndpoint, "Table");
        public static IDataProvider<Taxonomy> taxonomyTable => mTaxonomyTable;

        static DatabaseTable<Book> mBookTable =
            new DatabaseTable<Book>(EndpointProvider.BooksEndpoint, "Table");
        public static IDataProvider<Book> bookTable => mBookTable;

        static DatabaseTable<Avatar> mAvatarTable =
            new DatabaseTable<Avatar>(EndpointProvider.AvatarEndpoint, "Table");
        public static IDataProvider<Avatar> avatarTable => mAvatarTable;

        static DatabaseTable<Faq> mFaqTable =
            new DatabaseTable<Faq>(EndpointProvider.FaqEndpoint, "Table");
        public static IDataProvider<Faq> faqTable => mFaqTable;

        static DatabaseTable<SubscriptionPackage> mSubscriptionPackagesTable =
            new DatabaseTable<SubscriptionPackage>(EndpointProvider.SubscriptionPackageEndpoint, "Table");
        public static IDataProvider<SubscriptionPackage> subscriptionPackagesTable =>
            mSubscriptionPackagesTable;

        static DatabaseTable<Shelf> mShelvesTable =
            new DatabaseTable<Shelf>(EndpointProvider.ShelfEndpoint, "Table");
        public static IDataProvider<Shelf> shelvesTable => mShelvesTable;

        /// <summary>
        /// GamePlayResult has two tables: this one reads results through the Get endpoint, and
        /// mGamePlayResultSenderTable posts new results through the Send endpoint. Initialize makes
        /// a change on the sender re-fetch this table.
        /// </summary>
        static DatabaseTable<GamePlayResult> mGamePlayResultTable
            = new DatabaseTable<GamePlayResult>(EndpointProvider.GamePlayResultEndpointGet, "Table");
        public static IDataProvider<GamePlayResult> gamePlayResultTable => mGamePlayResultTable;



        static ConfigDataDatabase mConfigDataTable = new ConfigDataDatabase(EndpointProvider.ConfigDataEndpoint, "Table");
        public static IConfigDataProvider configDataTable => mConfigDataTable;

        static DatabaseSimpleTable<string> mPopularBooksTable =
            new DatabaseSimpleTable<string>(EndpointProvider.PopularBooksEndpoint, "TablePopularBooks");
        public static IDataProviderSimple<string> popularBooksTable => mPopularBooksTable;

        static DatabaseBookUserData mBookUserDataTable =
            new DatabaseBookUserData(EndpointProvider.BookUserDataEndpoint, "Table");
        public static IBookUserDataTable bookUserDataTable => mBookUserDataTable;


        static DatabaseNotificationTable mNotificationTable = new DatabaseNotificationTable(EndpointProvider.NotificationEndpoint, "Table");
        public static INotificationTable notificationTable => mNotificationTable;

        static DatabaseSenderTable<BookReadingData> mBookReadingDataTable =
            new DatabaseSenderTable<BookReadingData>(EndpointProvider.ReadBookEndpoint, "SendTable");
        public static IDataSender<BookReadingData> bookReadingDataTable => mBookReadingDataTable;

        static DatabaseSenderTable<GamePlayResult> mGamePlayResultSenderTable = 
            new DatabaseSenderTable<GamePlayResult>(EndpointProvider.GamePlayResultEndpointSend, "SendTable");
        public static IDataSender<GamePlayResult> gamePlayResultTableSender => mGamePlayResultSenderTable;

        /// <summary>
        /// Neither the subscription table nor the statistics provider is listed in localTables or
        /// remoteTables. Initialize therefore never loads, saves or refreshes them; it only assigns
        /// their providers.
        /// </summary>
        static DatabaseSubscriptionSenderTable mSubscriptionTable =
            new DatabaseSubscriptionSenderTable(EndpointProvider.SubscriptionEndpoint);
        public static ISubscriptionProvider subscription => mSubscriptionTable;

        static DatabaseUserTable mUserTable = new DatabaseUserTable(EndpointProvider.AccountEndpoint, "Table");
        public static IUserProvider userProvider => mUserTable;

        static StatisticProvider mStatisticsProvider = new StatisticProvider();
        public static IStatisticsProvider statisticsProvider => mStatisticsProvider;

        static AppSettingsDatabase mAppSettingsDatabase = new AppSettingsDatabase();

        /// <summary>
        /// Raised with the message, the error code and the failing table, after
        /// Database_OnErrorOccured has logged the warning.
        /// </summary>
        public static event Action<string, ErrorCode, object> OnErrorOccured;

        public static IAppSettingsDatabase settingsDatabase => mAppSettingsDatabase;
        /// <summary>
        /// This is an expression-bodied property, so every access builds a new array. It lists
        /// every table that is loaded from and saved to disk, including the sender tables and the
        /// app settings.
        /// </summary>
        static IDatabaseTable[] localTables =>
            new IDatabaseTable[] {
                mTextTable,
                mBadgeTable,
                mTermTable,
                mTaxonomyTable,
                mBookTable,
                mAvatarTable,
                mFaqTable,
                mSubscriptionPackagesTable,
                mShelvesTable,
                mPopularBooksTable,
                mBookUserDataTable,
                mNotificationTable,
                mBookReadingDataTable,
                mGamePlayResultSenderTable,
                mUserTable,
                mGamePlayResultTable,
                mConfigDataTable,
                mAppSettingsDatabase
            };

        /// <summary>
        /// The subset that Initialize refreshes from the server and AllUpToDate checks. Book user
        /// data, notifications, both sender tables and the app settings are left out.
        /// </summary>
        static IDatabaseManagable[] remoteTables =>
            new IDatabaseManagable[] {
                mTextTable,
                mBadgeTable,
                mTermTable,
                mTaxonomyTable,
                mBookTable,
                mAvatarTable,
                mFaqTable,
                mSubscriptionPackagesTable,
                mShelvesTable,
                mPopularBooksTable,
                mGamePlayResultTable,
                mUserTable,
                mConfigDataTable,
            };
        public static bool AllUpToDate()
        {
            bool allUpToDate = true;
            foreach (var table in remoteTables)
            {
                // &= does not short-circuit, so GetState is called on every table. The result is
                // true only if every table is UpToDate.
                allUpToDate &= table.GetState().mState.Equals(DatabaseState.State.UpToDate);
            }
            return allUpToDate;

        }

        public static void Initialize()
        {
            // Book user data is pushed whenever the API handler reports a connection.
            APIRequestHandler.OnConnected += mBookUserDataTable.SendIfNeeded;

            // Collaborators are assigned before LoadFromDisk and ForceRefresh run below, so they
            // are set before any table is loaded or refreshed.
            mStatisticsProvider.bookReadingDataProvider = bookReadingDataTable;
            mStatisticsProvider.userProvider = userProvider;
            mStatisticsProvider.bookUserDataProvider = bookUserDataTable;

            mStatisticsProvider.bookProvider = bookTable;
            mStatisticsProvider.badgeProvider = badgeTable;

            mBookUserDataTable.userProvider = userProvider;

            mUserTable.bookUserData = bookUserDataTable;
            mUserTable.notificationData = notificationTable;

            mSubscriptionTable.userProvider = mUserTable;

            mBookReadingDataTable.mUserProvider = mUserTable;
            mGamePlayResultSenderTable.mUserProvider = mUserTable;
            mNotificationTable.mUserProvider = mUserTable;

            // Any change to the reading data triggers a re-fetch of the user table.
            mBookReadingDataTable.OnChanged += () =>
            {
                mUserTable.ForceRefresh();
            };

            // When book user data arrives from the server, the reading-data table is notified
            // through OnChangedReturned.
            mBookUserDataTable.OnRemoteDataAvailable += () =>
            {
                mBookReadingDataTable.OnChangedReturned();
            };

            // A change on the game-result sender is acknowledged on the sender, and then the
            // read-side results table is fetched again.
            mGamePlayResultSenderTable.OnChanged += () =>
            {
                mGamePlayResultSenderTable.OnChangedReturned();
                mGamePlayResultTable.ForceRefresh();
            };

            foreach (var database in localTables)
            {
                // Each foreach iteration has its own variable, so the lambda captures this
                // iteration's table and reports the right sender.
                database.OnErrorOccured += (message, code) => Database_OnErrorOccured(message,code, database);
                // Every local table loads its saved copy here, before states are linked and before
                // any server refresh starts.
                database.LoadFromDisk();
            }

            // States are linked after loading and before the first ForceRefresh.
            SetDependencies();

            foreach (var table in remoteTables)
            {
                table.ForceRefresh();
            }
        }

        private static void Database_OnErrorOccured(string errorMessage, ErrorCode errorCode, object sender)
        {
            // The log line prefixes the message with the sender's ToString value.
            DatabaseMessageHandler.LogWarning($"{sender}" + " : " + errorMessage, errorCode);
            OnErrorOccured?.Invoke(errorMessage, errorCode, sender);
        }

        private static void SetDependencies()
        {
            // Each table's connectedStates receives the states it is listed against: terms get
            // taxonomies; books get badges and terms; popular books, shelves and book user data
            // get books; book user data, notifications and game results get the user table.
            mTermTable.mState.connectedStates.Add(mTaxonomyTable.mState);
            mBookTable.mState.connectedStates.Add(mBadgeTable.mState);
            mBookTable.mState.connectedStates.Add(mTermTable.mState);

            mPopularBooksTable.mState.connectedStates.Add(mBookTable.mState);
            mShelvesTable.mState.connectedStates.Add(mBookTable.mState);
            mBookUserDataTable.mState.connectedStates.Add(mBookTable.mState);

            mBookUserDataTable.mState.connectedStates.Add(mUserTable.mState);

            mNotificationTable.mState.connectedStates.Add(mUserTable.mState);
            mGamePlayResultTable.mState.connectedStates.Add(mUserTable.mState);
        }

        public static void FrequentItemQuery()
        {
            // Only text and books are re-fetched here; the other remote tables are refreshed in
            // Initialize.
            mTextTable.ForceRefresh();
            mBookTable.ForceRefresh();

            // Each of these tables has SendIfNeeded called to push its outgoing data.
            mBookReadingDataTable.SendIfNeeded();
            mGamePlayResultSenderTable.SendIfNeeded();
            mNotificationTable.SendIfNeeded();
            mBookUserDataTable.SendIfNeeded();
        }

        public static void SaveToDisk()
        {

            // This loop uses localTables, so the sender tables and the app settings are saved as
            // well.
            foreach (var database in localTables)
            {
                database.SaveToDisk();
            }
        }
    }

}

/*
 * Exposes one shared instance of each endpoint class through typed static properties, so callers
 * ask for Endpoint<T> or a specific interface rather than the concrete class. Several model types,
 * from Faq to ConfigData, are all served by the same SimpleEndpoints object, and the game-play
 * results endpoint appears twice, once for reading and once for sending.
 */
using Calrorio.DataConnection.Model;

namespace Calrorio.DataConnection.API
{
    public class EndpointProvider
    {
        /// <summary>
        /// Created once when the class is first used and shared by every caller.
        /// </summary>
        static readonly SimpleEndpoints simpleEndpoint = new SimpleEndpoints();
        static readonly AvatarsEndpoint avatarsEndpoint = new AvatarsEndpoint();
        static readonly UITextEndpoint uITextEndpoint = new UITextEndpoint();
        static readonly BooksEndpoint booksEndpoint = new BooksEndpoint();
        static readonly PopularBooksEndpoint popularBooksEndpoint = new PopularBooksEndpoint();
        static readonly NotificationEndpoint notificationEndpoint = new NotificationEndpoint();
        static readonly BookUserDataEndpoint bookUserDataEndpoint = new BookUserDataEndpoint();
        static readonly ReadBookEndpoint readBookEndpoint = new ReadBookEndpoint();
        static readonly SubscriptionEndpoint subscriptionEndpoint = new SubscriptionEndpoint();
        static readonly GamePlayResultEndpoint gamePlayResultEndpoint = new GamePlayResultEndpoint();
        static readonly AccountEndpoint accountEndpoint = new AccountEndpoint();

        /// <summary>
        /// These seven properties plus ConfigDataEndpoint return the same SimpleEndpoints object,
        /// which must implement Endpoint&lt;T&gt; for each of these types.
        /// </summary>
        public static Endpoint<Faq> FaqEndpoint => simpleEndpoint;
        public static Endpoint<Badge> BadgeEndpoint => simpleEndpoint;
        public static Endpoint<Shelf> ShelfEndpoint => simpleEndpoint;
        public static Endpoint<SubscriptionPackage> SubscriptionPackageEndpoint => simpleEndpoint;
        public static Endpoint<Taxonomy> TaxonomyEndpoint => simpleEndpoint;
        public static Endpoint<Term> TermEndpoint => simpleEndpoint;
        public static Endpoint<TutorialSlide> TutorialSlideEndpoint => simpleEndpoint;
        public static Endpoint<Avatar> AvatarEndpoint => avatarsEndpoint;
        public static Endpoint<UIText> UITextEndpoint => uITextEndpoint;
        public static Endpoint<Book> BooksEndpoint => booksEndpoint;
        /// <summary>
        /// GamePlayResultEndpointGet and GamePlayResultEndpointSend return the same instance under
        /// different interfaces.
        /// </summary>
        public static Endpoint<GamePlayResult> GamePlayResultEndpointGet => gamePlayResultEndpoint;
        public static Endpoint<ConfigData> ConfigDataEndpoint => simpleEndpoint;

        public static IBookUserDataEndpoint BookUserDataEndpoint => bookUserDataEndpoint;
        public static INotificationEndpoint NotificationEndpoint => notificationEndpoint;
        /// <summary>
        /// Popular books are delivered as book id strings, hence Endpoint&lt;string&gt;.
        /// </summary>
        public static Endpoint<string> PopularBooksEndpoint => popularBooksEndpoint;
        public static IMultipleSendEndpoint<BookReadingData> ReadBookEndpoint => readBookEndpoint;
        public static ISubscriptionEndpoint SubscriptionEndpoint => subscriptionEndpoint;
        public static IMultipleSendEndpoint<GamePlayResult> GamePlayResultEndpointSend => gamePlayResultEndpoint;
        public static IAccountEndpoint AccountEndpoint => accountEndpoint;
    }
}

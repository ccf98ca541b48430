/*
 * Builds a fixed, in-memory table of user-interface strings, keyed first by a text key and then by
 * language, and exposes it through one public static dictionary. The static constructor fills
 * three private source maps from collection initializers. It then copies their entries, in a fixed
 * order, into the public map, and all of this happens once, before any static member of the class
 * is first touched. Callers read a string with two lookups, by key and then by Lang, and every
 * entry defined here holds English text only. A private helper writes the merged table to the
 * Unity console as one tab-separated line per key.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Calrorio.DataConnection
{
    /// <summary>
    /// Holds no instance state, since every member that carries data is static, so the class works
    /// as a process-wide lookup table. The runtime runs the static constructor only once, and
    /// nothing else here is synchronised. A Dictionary supports concurrent readers only while no
    /// code writes to it, so edits to the public map after start-up need the caller's own
    /// coordination.
    /// </summary>
    public class Translations
    {
        /// <summary>
        /// Second-level key of every entry. The members are used as dictionary keys, not as
        /// strings, so renaming one changes no stored text but breaks every reference to it.
        /// </summary>
        public enum Lang
        {
            /// <summary>
            /// Implicitly 0, which is the default value of Lang, so an uninitialised Lang field or
            /// default(Lang) selects English.
            /// </summary>
            en,
            /// <summary>
            /// Implicitly 1. No entry built in this class has a value under it, so indexing an
            /// inner dictionary with es throws KeyNotFoundException; a caller that wants a fallback
            /// has to test with ContainsKey or TryGetValue first. Inserting a member before this
            /// one would shift its number, which matters wherever a Lang is stored or sent as an
            /// integer.
            /// </summary>
            es
        }

        /// <summary>
        /// First source map merged into translations. Its keys are added before those of the other
        /// two maps. Because the merge uses Add, a key repeated in a later map makes the static
        /// constructor throw instead of overriding the earlier value.
        /// </summary>
        private static Dictionary<string, Dictionary<Lang, string>> translations01;
        /// <summary>
        /// Second source map, merged after translations01 and before translations03 under the same
        /// no-duplicate rule. It is private and read only by the static constructor, so entries
        /// placed here reach callers only through translations.
        /// </summary>
        private static Dictionary<string, Dictionary<Lang, string>> translations02;
        /// <summary>
        /// Third source map, holding every string defined in this class. Some values are not
        /// finished text. notification_read_streak carries a literal {min} token that a caller must
        /// replace before display, and string.Format would throw FormatException on it because the
        /// braces do not hold a number. addchild_header3 begins with an apostrophe-s and reads
        /// correctly only once a name is put in front of it. Some values, such as author, end with
        /// a trailing space that a joined value relies on.
        /// </summary>
        private static Dictionary<string, Dictionary<Lang, string>> translations03;

        /// <summary>
        /// The merged table that callers read, first by key and then by Lang. It is public and not
        /// readonly, so any code can add, replace or remove entries or swap the whole dictionary,
        /// and every later reader sees that change. Keys use the Dictionary default ordinal,
        /// case-sensitive comparison, so cancel and Cancel would be different keys. A missing key
        /// read through the indexer throws KeyNotFoundException, while TryGetValue returns false
        /// instead.
        /// </summary>
        public static Dictionary<string, Dictionary<Lang, string>> translations;

        /// <summary>
        /// Runs once, before the first access to any static member of the class. If anything in it
        /// throws, for example an ArgumentException from a repeated key, the runtime wraps the
        /// error in TypeInitializationException. The class then stays unusable for the rest of the
        /// process, and every later access throws too. The order is fixed: all three source maps
        /// are built first, and only then are they merged into translations.
        /// </summary>
        static Translations()
        {
            // Empty initializer, so this map holds zero entries and merging it adds nothing. Any
            // key added here must not also appear in translations02 or translations03, because the
            // second Add of that key would throw during the merge.
            translations01 = new Dictionary<string, Dictionary<Lang, string>>()
            {
            };

            // Also built empty, so its merge loop runs zero times. Its position between the other
            // two maps decides only insertion order, not which value wins, because a repeated key
            // throws rather than overwriting.
            translations02 = new Dictionary<string, Dictionary<Lang, string>>()
            {
            };

            // Each entry maps a key to an inner Lang-to-string map. The collection initializer
            // calls Add for each pair, so a key written twice in this block throws
            // ArgumentException during type initialisation, even before the merge runs. Values are
            // used verbatim. Some embed bold and colour tags, and some keys come as a pair with
            // and without those tags, such as tap_here_formatted and tap_here_unformatted, so a
            // caller picks the variant that matches whether its text field renders tags. Line
            // breaks are written as escape sequences inside the literals.
            translations03 = new Dictionary<string, Dictionary<Lang, string>>()
            {
				{
                    "select_a_book", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Select a book" }
                    }
                },
				{
                    "general_tutorial_first_slide", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Tap the play button. Switch narration and text highlighting on or off. Tap Pause and jump to other pages."}
                    }
                },
                {
                    "learning_is_fun", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Learning is fun"}
                    }
                },
                {
                    "general_tutorial_second_slide", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Play the games at the end of each book. Drag and drop the correct answer."}
                    }
                },
                {
                    "looking_for_a_book", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Looking for a book?"}
                    }
                },
                {
                    "general_tutorial_third_slide", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Search books based on topics or keywords."}
                    }
                },
				{
                    "login_header", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Sign in"}
                    }
                },
                {
                    "login_submit", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Sign In"}
                    }
                },
                {
                    "login_forgot", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Forgot password?" }
                    }
                },
                {
                    "login_click", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Click here" }
                    }
                },
                {
                    "login_new_user", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Are you a new user?" }
                    }
                },
                {
                    "login_sign_up", new Dictionary<Lang, string>
                    {
                        { Lang.en, "New reader? <b><color=#7D2BE6>Sign up</color></b>" }
                    }
                },
                {
                    "login_access_code", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Do you have a student code?" }
                    }
                },
                {
                    "login_use_code", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Use Code" }
                    }
                },
                {
                    "login_error", new Dictionary<Lang, string>
                    {
                        { Lang.en, "The e-mail address and/or password you provided are not correct." }
                    }
                },
                {
                    "login_student_code_placeholder", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Student code*" }
                    }
                },
				{
                    "privacy_policy", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Your privacy is important to us. It is CALRORIO Class’ policy to respect your privacy regarding any information we may collect from you across our application, and other apps we own and operate.\n\nWe only ask for personal information when we truly need it to provide a service to you. We collect it by fair and lawful means, with your knowledge and consent. We also let you know why we’re collecting it and how it will be used.\n\nWe only retain collected information for as long as necessary to provide you with your requested service. What data we store, we’ll protect within commercially acceptable means to prevent loss and theft, as well as unauthorised access, disclosure, copying, use or modification.\n\nWe only ask for personal information when we truly need it to provide a service to you. We collect it by fair and lawful means, with your knowledge and consent. We also let you know why we’re collecting it and how it will be used. We only ask for personal information when we truly need it to provide a service to you. We collect it by fair and lawful means, with your knowledge and consent."  }
                    }
                },
                {
                    "privacy_header", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Privacy Policy" }
                    }
                },
                {
                    "privacy_accept1", new Dictionary<Lang, string>
                    {
                        { Lang.en, "I accept CALRORIO Class’ Privacy Policy" }
                    }
                },
                {
                    "privacy_accept2", new Dictionary<Lang, string>
                    {
                        { Lang.en, "I accept CALRORIO Class’ <a href='#'><b><color=#7D2BE6>Terms and Conditions</color></b></a>" }
                    }
                },
                {
                    "privacy_policy_link", new Dictionary<Lang, string>
                    {
                        { Lang.en, "<a href='https:library.example/privacy-policy/'><b><color=#7D2BE6>Privacy Policy</color></b></a>" }
                    }
                },
                {
                    "login_process_modal_title", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Login" }
                    }
                },
                {
                    "resetpw_header", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Reset your password" }
                    }
                },
                {
                    "resetpw_submit", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Reset Password"}
                    }
                },
                {
                    "resetpw_sign_up", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Need an account? <a href='#'><b><color=#7D2BE6>Sign Up</color></b></a>" }
                    }
                },
                {
                    "usertype_header", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Please choose your role!"}
                    }
                },
                {
                    "usertype_parent", new Dictionary<Lang, string>
                    {
                        { Lang.en, "I’m a parent" }
                    }
                },
                {
                    "usertype_teacher", new Dictionary<Lang, string>
                    {
                        { Lang.en, "I’m a teacher" }
                    }
                },
                {
                    "registration_header", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Create your account"}
                    }
                },
                {
                    "registration_name_input_required", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Name*" }
                    }
                },
                {
                    "registration_email_input_required", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Email*" }
                    }
                },
                {
                    "registration_password_input_required", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Password*"}
                    }
                },
                {
                    "create_account", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Create account"}
                    }
                },
                {
                    "registration_redirect_to_login_button", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Already have an account? <b><color='#7D2BE6'>Sign in</color></b>"}
                    }
                },
                {
                    "registration_already_have_account", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Already have an account?" }
                    }
                },
                {
                    "back_to_usertype", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Choose your role" }
                    }
                },
                {
                    "registration_child_header", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Create your child’s account"}
                    }
                },
                {
                    "input_child_name", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Child's name*"}
                    }
                },
                {
                    "input_child_username", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Child's username*"}
                    }
                },
                {
                    "child_birthyear_placeholder", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Child's year of birth*"}
                    }
                },
                {
                    "child_birthyear_required", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Please choose the year of birth of your child*"}
                    }
                },
				{
                    "addchild_header1", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Your account is ready, you can add your children now!"}
                    }
                },
                {
                    "addchild_header2", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Would you like to add a child?" }
                    }
                },
                {
                    "addchild_header3", new Dictionary<Lang, string>
                    {
                        { Lang.en, "'s account is ready!" }
                    }
                },
                {
                    "addchild_header4", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Would you like to add more children?" }
                    }
                },
                {
                    "addchild_header5", new Dictionary<Lang, string>
                    {
                        { Lang.en, "You've reached the maximum number of child accounts!" }
                    }
                },
                {
                    "addchild_button", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Add Child" }
                    }
                },
                {
                    "choose_parent_plan", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Choose your plan as a parent"}
                    }
                },
                {
                    "try_as_a_teacher", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Try the app as a teacher"}
                    }
                },
                {
                    "free_trial", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Free Trial"}
                    }
                },
                {
                    "enjoy_full_access_of_title", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Enjoy the full access of:"}
                    }
                },
                {
                    "enjoy_full_access_of_features_list", new Dictionary<Lang, string>
                    {
                        { Lang.en, "CALRORIO Class App\nCALRORIO Class Desktop App\nTeacher Daskboard" }
                    }
                },
                {
                    "subscription_start_trial", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Start Trial"}
                    }
                },
                {
                    "subscription_restore", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Restore Subscription" }
                    }
                },
                {
                    "subscription_restore_lower", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Restore subscription" }
                    }
                },
                {
                    "subscription_terms_and_conditions", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Terms of Use" }
                    }
                },
                {
                    "subscription_terms_and_conditions_url", new Dictionary<Lang, string>
                    {
                        { Lang.en, "http:readers.example/terms-of-use/" }
                    }
                },
				{
                    "profileselect_header", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Select a profile to enter the Library"}
                    }
                },
                {
                    "manage_children_button", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Manage children" }
                    }
                },
                {
                    "max_child_amount_reached", new Dictionary<Lang, string>
                    {
                        { Lang.en, "You’ve reached the limit of adding children. You can add another child after deleting one or more child account on your “My Family” page." }
                    }
                },
                {
                    "favourite_topics_header_question", new Dictionary<Lang, string>
                    {
                        { Lang.en, "What are your favourite topics?"}
                    }
                },
                {
                    "favourite_topics_subheader", new Dictionary<Lang, string>
                    {
                        { Lang.en, "You can choose more than one from the following list."}
                    }
                },
                {
                    "avatar_hi", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Hi"}
                    }
                },
                {
                    "avatar_please_select", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Please select your avatar."}
                    }
                },
                {
                    "avatar_please_select_reg", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Which character would you like to be?"}
                    }
                },
                {
                    "avatar_picker_reg_next_button", new Dictionary<Lang, string>
                    {
                        { Lang.en, "I’ll decide later, <b><color=#7D2BE6>show me the books!</color></b>"}
                    }
                },
                {
                    "avatar_picker_small_description", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Pick one from the following list."}
                    }
                },
                {
                    "pick_character", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Pick Character"}
                    }
                },
                {
                    "all", new Dictionary<Lang, string>
                    {
                        { Lang.en, "All"}
                    }
                },
                {
                    "my_books", new Dictionary<Lang, string>
                    {
                        { Lang.en, "My Books"}
                    }
                },
                {
                    "topic_interests", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Interests"}
                    }
                },
                {
                    "favourites", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Favourites"}
                    }
                },
                {
                    "offline", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Offline"}
                    }
                },
                {
                    "keep_streak", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Keep your streaks coming with just 20 minutes of reading each day!"}
                    }
                },
                {
                    "your_favourite_books_will_appear_here", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Your favourite books will appear here."}
                    }
                },
                {
                    "the_books_your_teacher_assigned_to_you", new Dictionary<Lang, string>
                    {
                        { Lang.en, "The books your teacher assigned to you will appear here."}
                    }
                },
                {
                    "popular_books", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Popular series"}
                    }
                },
                {
                    "recommended_by_parent_books", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Recommended by your parent"}
                    }
                },
                {
                    "recommended_books", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Recommended"}
                    }
                },
                {
                    "assigned_by_teacher_books", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Assigned by your teacher(s)"}
                    }
                },
                {
                    "availabe_offline", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Available Offline"}
                    }
                },
                {
                    "child_tutorial_first_slide", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Tap the play button. Turn the narration and the text highlighting on or off.\nTap Pause and jump to other pages."}
                    }
                },
                {
                    "like_and_save_for_later", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Like and save for later"}
                    }
                },
                {
                    "child_tutorial_second_slide", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Add a heart to the books you like. The books you have started are saved under Continue."}
                    }
                },
                {
                    "read_a_book_a_day", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Read a book a day!"}
                    }
                },
                {
                    "child_tutorial_last_slide", new Dictionary<Lang, string>
                    {
                        { Lang.en, "See how many coins and badges you have collected in 'My Profile'."}
                    }
                },
                {
                    "browse_the_library", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Browse the library"}
                    }
                },
                {
                    "student_slideshow_first_slide", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Here are your bookshelves. Looking for a book? Use the search option."}
                    }
                },
                {
                    "student_slideshow_second_slide", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Check which books your teachers have assigned to you."}
                    }
                },
                {
                    "earn_coins", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Earn Coins!"}
                    }
                },
                {
                    "after_reading_a_book_collect", new Dictionary<Lang, string>
                    {
                        { Lang.en, "After reading a book collect a coin and a badge. Check how many you have!"}
                    }
                },
                {
                    "find_books_based_on_topics_and_levels", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Find books based on topics and levels in the library view. Looking for a book? Use the search option."}
                    }
                },
                {
                    "parent_slideshow_second_slide", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Tap the play button. Turn the narration and the text highlighting on or off. Tap on Pause and jump forward to other pages."}
                    }
                },
                {
                    "my_family", new Dictionary<Lang, string>
                    {
                        { Lang.en, "My Family"}
                    }
                },
                {
                    "parent_slideshow_add_a_child_slide", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Add a child to your account by filling out their data. Follow their progress under 'My Family'."}
                    }
                },
                {
                    "unlimited_reading_for_your_kids", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Unlimited reading for your kids!"}
                    }
                },
                {
                    "parent_slideshow_subscribe_text", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Subscribe to CALRORIO Class and enjoy all the books in our amazing library."}
                    }
                },
                {
                    "make_reading_a_habit", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Make reading a habit!"}
                    }
                },
                {
                    "teacher_slideshow_subscribe_text", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Subscribe to CALRORIO Class and enjoy all the books in our amazing library. Bring the joy of reading to your classroom as well!"}
                    }
                },
                {
                    "no_books_found_text", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Oops, we didn’t find any books."}
                    }
                },
                {
                    "try_another_search", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Try another search!"}
                    }
                },
                {
                    "search_field_placeholder", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Search..."}
                    }
                },
                {
                    "topic_selector_dropdown_default_value", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Topics"}
                    }
                },
                {
                    "similar_books_lower", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Similar books"}
                    }
                },
                {
                    "similar_books", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Similar Books"}
                    }
                },
                {
                    "similar_text", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Similar"}
                    }
                },
                {
                    "author", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Author: "}
                    }
                },
                {
                    "level_one_text_for_query", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Level 1"}
                    }
                },
                {
                    "loading_all_capital", new Dictionary<Lang, string>
                    {
                        { Lang.en, "LOADING"}
                    }
                },
                {
                    "tap_to_hear_the_words", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Tap to hear the words."}
                    }
                },
				{
                    "change_avatar_header", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Change your avatar"}
                    }
                },
                {
                    "profile_change_avatar", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Change Avatar" }
                    }
                },
                {
                    "parent_profile", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Parent Profile" }
                    }
                },
                {
                    "log_out", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Log Out" }
                    }
                },
                {
                    "my_profile", new Dictionary<Lang, string>
                    {
                        { Lang.en, "My Profile" }
                    }
                },
                {
                    "app_intro_text", new Dictionary<Lang, string>
                    {
                        { Lang.en, "App Intro" }
                    }
                },
                {
                    "log_in", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Log In"}
                    }
                },
                {
                    "level_text", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Level"}
                    }
                },
                {
                    "you_havent_completed_placement_test", new Dictionary<Lang, string>
                    {
                        { Lang.en, "You haven't completed the placement test yet."}
                    }
                },
                {
                    "test_your_knowledge", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Test Your Knowledge" }
                    }
                },
                {
                    "dashboard_tokens_collected", new Dictionary<Lang, string>
                    {
                        { Lang.en, "You collected:"}
                    }
                },
                {
                    "dashboard_badges", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Badges"}
                    }
                },
                {
                    "badges_colon_text", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Badges:"}
                    }
                },
                {
                    "dashboard_today", new Dictionary<Lang, string>
                    {
                        { Lang.en, "You've read in a row:"}
                    }
                },
                {
                    "time_spent_reading", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Time spent reading:"}
                    }
                },
                {
                    "interest", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Interest" }
                    }
                },
                {
                    "show_all_interests", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Show All Interests" }
                    }
                },
                {
                    "dashboard_notifications", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Notifications"}
                    }
                },
                {
                    "dashboard_subscription", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Subscription"}
                    }
                },
                {
                    "dashboard_settings", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Settings"}
                    }
                },
                {
                    "dashboard_help", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Help"}
                    }
                },
                {
					"family", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Family"}
                    }
                },
                {
                    "children", new Dictionary<Lang, string>
                    {
                        { Lang.en, "children"}
                    }
                },
                {
                    "child", new Dictionary<Lang, string>
                    {
                        { Lang.en, "child"}
                    }
                },
                {
                    "manage_text", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Manage" }
                    }
                },
                {
                    "you_havent_added_any_children", new Dictionary<Lang, string>
                    {
                        { Lang.en, "You haven't added any children"}
                    }
                },
                {
                    "add_children_lower", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Add children"}
                    }
                },
                {
                    "subscription_renewal_lower", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Subscription renewal"}
                    }
                },
                {
                    "subscription_renewal_lower_colon", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Subscription renewal:"}
                    }
                },
                {
                    "you_dont_have_a_subscription_yet", new Dictionary<Lang, string>
                    {
                        { Lang.en, "You don't have a subscription yet."}
                    }
                },
                {
                    "subscribe_text", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Subscribe" }
                    }
                },
                {
                    "save_name_text", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Save Name" }
                    }
                },
                {
                    "email_colon_text", new Dictionary<Lang, string>
                    {
                        { Lang.en, "email:"}
                    }
                },
                {
                    "dashboard_change_password", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Change Password" }
                    }
                },
                {
                    "dashboard_change_password_lower", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Change password" }
                    }
                },
                {
                    "save_changes", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Save Changes" }
                    }
                },
                {
                    "edit_child_profile", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Edit Child Profile" }
                    }
                },
                {
                    "name_hasnt_completed_the_placement_test_yet", new Dictionary<Lang, string>
                    {
                        { Lang.en, "hasn’t completed the placement test yet."}
                    }
                },
                {
                    "progress_text", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Progress"}
                    }
                },
                {
                    "coins_colon_text", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Coins:"}
                    }
                },
                {
                    "day_streak_colon_text", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Day streak:"}
                    }
                },
                {
                    "view_notifications", new Dictionary<Lang, string>
                    {
                        { Lang.en, "View Notifications"}
                    }
                },
                {
                    "manage_children_upper_initials", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Manage Children"}
                    }
                },
                {
                    "dashboard_nochildren", new Dictionary<Lang, string>
                    {
                        { Lang.en, "You don't have any child accounts to manage."}
                    }
                },
                {
                    "add_child_lower_text", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Add child"}
                    }
                },
                {
                    "subscription_details_upper_initials", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Subscription Details"}
                    }
                },
                {
                    "dashboard_subscription_status", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Subscription status:" }
                    }
                },
                {
                    "trial_started", new Dictionary<Lang, string>
                    {
                        { Lang.en, "School trial started"}
                    }
                },
                {
                    "trial_not_started", new Dictionary<Lang, string>
                    {
                        { Lang.en, "School trial not started yet"}
                    }
                },
                {
                    "trial_active_school_subscription", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Active license" }
                    }
                },
                {
                    "active", new Dictionary<Lang, string>
                    {
                        { Lang.en, "<b>Active</b>"}
                    }
                },
                {
                    "expiration_time", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Expiration Time"}
                    }
                },
                {
                    "subscription_renewal_date", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Renewal Date:" }
                    }
                },
                {
                    "dashboard_manage_subscription", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Manage subscription"}
                    }
                },
                {
                    "simple_active", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Active"}
                    }
                },
                {
                    "school_trial_status_text", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Status:"}
                    }
                },
                {
                    "try_now_text", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Try Now"}
                    }
                },
                {
                    "subscribe_to_enjoy_the_full_experience", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Subscribe to enjoy the full experience"}
                    }
                },
                {
                    "privacy_policy_link_href", new Dictionary<Lang, string>
                    {
                        { Lang.en, "https://library.example/privacy-policy/"}
                    }
                },
                {
                    "privacy_policy_link_unformatted", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Privacy Policy"}
                    }
                },
                {
                    "choose_plan_text", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Choose Plan" }
                    }
                },
                {
                    "renew_subscription_text", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Renew Subscription" }
                    }
                },
                {
                    "dashboard_storage", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Storage"}
                    }
                },
                {
                    "dashboard_total_storage", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Total storage:"}
                    }
                },
                {
                    "dashboard_free_space", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Free space:"}
                    }
                },
                {
                    "dashboard_manage_storage", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Manage Storage"}
                    }
                },
                {
                    "dashboard_narration", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Auto Narration"}
                    }
                },
                {
                    "dashboard_highlighting", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Text highlighting"}
                    }
                },
                {
                    "dashboard_resume_reading", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Resume Reading"}
                    }
                },
                {
                    "dashboard_ui_sounds", new Dictionary<Lang, string>
                    {
                        { Lang.en, "UI Sounds"}
                    }
                },
                {
                    "dashboard_page_turn", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Page turn"}
                    }
                },
                {
                    "app_version", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Version:"}
                    }
                },
                {
                    "terms_and_conditions_text", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Your privacy is important to us. It is CALRORIO Class’ policy to respect your privacy regarding any information we may collect from you across our application, and other apps we own and operate.\n\nWe only ask for personal information when we truly need it to provide a service to you. We collect it by fair and lawful means, with your knowledge and consent. We also let you know why we’re collecting it and how it will be used.\n\nWe only retain collected information for as long as necessary to provide you with your requested service. What data we store, we’ll protect within commercially acceptable means to prevent loss and theft, as well as unauthorised access, disclosure, copying, use or modification.\n\nWe only ask for personal information when we truly need it to provide a service to you. We collect it by fair and lawful means, with your knowledge and consent. We also let you know why we’re collecting it and how it will be used. We only ask for personal information when we truly need it to provide a service to you. We collect it by fair and lawful means, with your knowledge and consent."  }
                    }
                },
                {
                    "terms_and_conditions_link", new Dictionary<Lang, string>
                    {
                        { Lang.en, "<a href='https:library.example/terms-of-use/'><b><color=#7D2BE6>Terms of use</color></b></a>" }
                    }
                },
                {
                    "terms_and_conditions_link_href", new Dictionary<Lang, string>
                    {
                        { Lang.en, "https://library.example/terms-of-use/" }
                    }
                },
                {
                    "dashboard_help_header", new Dictionary<Lang, string>
                    {
                        { Lang.en, "How can we help?"}
                    }
                },
                {
                    "read_calrorio_methodology_to_learn", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Read CALRORIO’s methodology to learn more about us."}
                    }
                },
                {
                    "read_methodology", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Read methodology"}
                    }
                },
                {
                    "sales_colon_text", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Sales:"}
                    }
                },
                {
                    "support_colon_text", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Support:"}
                    }
                },
                {
                    "for_additional_support", new Dictionary<Lang, string>
                    {
                        { Lang.en, "For additional support please contact the following:"}
                    }
                },
                {
                    "watch_app_intro_text", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Watch app introduction"}
                    }
                },
                {
                    "notification_no_child_added", new Dictionary<Lang, string>
                    {
                        { Lang.en, "You haven't added a child yet. Go to Dashboard / My Kids menu to add one."}
                    }
                },
                {
                    "reg_adult_error_conflict", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Error:\nThe email is already registered."}
                    }
                },
                {
                    "reg_child_error_conflict", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Error:\nThe username is already registered."}
                    }
                },
                {
                    "notification_read_streak", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Don't give up! Read for another {min} minutes and claim daily streak!" }
                    }
                },
                {
                    "favourite_books", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Favourite"}
                    }
                },
                {
                    "read_later_books", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Read Later"}
                    }
                },
                {
                    "continue_reading_books", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Continue Reading"}
                    }
                },
                {
                    "restore_alert_head", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Alert"}
                    }
                },
                {
                    "restore_alert_text", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Other subscribed users who use the same ID won't be able to use the subscription you are about to restore."}
                    }
                },
                {
                    "restore_alert_text_apple", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Other subscribed users who use the same Apple ID won't be able to use the subscription you are about to restore."}
                    }
                },
                {
                    "restore_alert_text_android", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Other subscribed users who use the same Google Account won't be able to use the subscription you are about to restore."}
                    }
                },
                { "child_age_placeholder", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Child's age*"}
                    }
                },
                {
                    "day_text", new Dictionary<Lang, string>
                    {
                        {Lang.en, "day"}
                    }
                },
                {
                    "days_text", new Dictionary<Lang, string>
                    {
                        {Lang.en, "days"}
                    }
                },
                {
                    "checking_your_test_text", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Checking your test"}
                    }
                },
                {
                    "your_at_level_level", new Dictionary<Lang, string>
                    {
                        {Lang.en, "You are at Level"}
                    }
                },
                {
                    "lexile_check_internet_and_try_again", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Something went wrong. Check your internet and try again."}
                    }
                },
                {
                    "start_test_text", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Start Test"}
                    }
                },
                {
                    "test_your_knowledge_text", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Test your knowledge!"}
                    }
                },
                {
                    "lexile_test_general_info_text", new Dictionary<Lang, string>
                    {
                        {Lang.en, "The test contains 30 questions.\nChoose the right answer to each question then tap \"Next\".\nTap \"Submit\" at the end of the test."}
                    }
                },
                {
                    "skip_for_now_text", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Skip for now"}
                    }
                },
                {
                    "quit_test_text", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Quit test"}
                    }
                },
                {
                    "well_done_after_test_text", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Well done, you’ve finished the test!"}
                    }
                },
                {
                    "sorry_we_couldnt_save_your_result_text", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Sorry, we couldn't save your result..."}
                    }
                },
                {
                    "cool_we_saved_your_result", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Cool we saved your result!"}
                    }
                },
                {
                    "go_to_the_library", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Go to the Library"}
                    }
                },
                {
                    "is_a", new Dictionary<Lang, string>
                    {
                        {Lang.en, "is a"}
                    }
                },
                {
                    "level_lexile_learner", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Level Lexile learner"}
                    }
                },
                {
                    "lexile_learner_level_text", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Lexile learner Level"}
                    }
                },
                {
                    "student_code_info_text", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Student code is a 7 digit access code you’ve got from your school teacher."}
                    }
                },
                {
                    "pgate_header", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Grown-ups only!"}
                    }
                },
                {
                    "pgate_body", new Dictionary<Lang, string>
                    {
                        { Lang.en, "Please solve the following problem to continue:"}
                    }
                },
                {
                    "terms_and_conditions_title", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Terms & conditions"}
                    }
                },
                {
                    "calrorio_methodology_title", new Dictionary<Lang, string>
                    {
                        {Lang.en, "CALRORIO's methodology"}
                    }
                },
                {
                    "reading_aloud_to_children_at_an_early_age", new Dictionary<Lang, string>
                    {
                        {Lang.en, "<b>Reading aloud to children at an early age is the most effective way to boost their imagination, expand their vocabulary, and teach them to recognize written words. Later on, children who have developed strong reading skills perform better in school and have a healthier self-image.</b>"}
                    }
                },
                {
                    "calrorio_methodology_first_paragraph", new Dictionary<Lang, string>
                    {
                        {Lang.en, "They are more likely to become lifelong learners and sought-after employees. Reading also expands children’s understanding of the world and how they can cope with difficulties, challenges, as well as differences between people, ideas, and cultures. It’s both possible and important to include reading in our everyday lives in all stages of childhood: when children focus on literacy activities they enjoy, reading will be seen as a treat, not a chore."}
                    }
                },
                {
                    "calrorio_methodology_second_paragraph", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Simultaneously, the impact of new technological mediums on the young population is indisputable, as well as the growing popularity of digital devices. Available sources of media content have multiplied and the range of mass media “storytellers” has expanded, which affect young children’s reading habits, and the way they listen to stories."}
                    }
                },
                {
                    "calrorio_methodology_third_paragraph", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Kids read less than ever before. Therefore, studies have shown that they are likely to have more text interpretation and reading comprehension problems. It is the creators’, publishers’, developers’, researchers’, and education experts’ responsibility to identify and develop new potential 21st century educational strategies that support better reading education. CALRORIO Kids‘ reading apps help achieve this goal by communicating classic storybooks in new, more engaging ways while also building on contemporary children’s literature and illustration trends."}
                    }
                },
                {
                    "storage_header", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Manage storage"}
                    }
                },
                {
                    "storage_title", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Book title"}
                    }
                },
                {
                    "storage_size", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Size"}
                    }
                },
                {
                    "storage_total_size", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Total size:"}
                    }
                },
                {
                    "storage_delete_all", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Delete All"}
                    }
                },
                {
                    "delete", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Delete"}
                    }
                },
                {
                    "no_child_added_yet", new Dictionary<Lang, string>
                    {
                        {Lang.en, "You haven’t added any children yet."}
                    }
                },
                {
                    "wow_streak_text_before", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Wow, you’ve read minimum 20 minutes for"}
                    }
                },
                {
                    "wow_streak_text_after", new Dictionary<Lang, string>
                    {
                        {Lang.en, "days!  You earned:"}
                    }
                },
                {
                    "coins_text", new Dictionary<Lang, string>
                    {
                        {Lang.en, "coins"}
                    }
                },
                {
                    "new_book_assignment", new Dictionary<Lang, string>
                    {
                        {Lang.en, "New book assignment"}
                    }
                },
                {
                    "read_book", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Read book"}
                    }
                },
                {
                    "topic_interests_choose_more", new Dictionary<Lang, string>
                    {
                        {Lang.en, "You can find your chosen topics here. Change them or choose more."}
                    }
                },
                {
                    "tap_to_hear_the_words_exclamation_mark", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Tap to hear the words!"}
                    }
                },
                {
                    "good_job_exclamation_mark", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Good job!"}
                    }
                },
                {
                    "correct_answers_colon_text", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Correct answers:"}
                    }
                },
                {
                    "unknown_error_please_try_again", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Unknown error. Please try again!"}
                    }
                },
                {
                    "network_error_please_try_again", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Network error. Please try again!"}
                    }
                },
                {
                    "no_server_response_error_please_try_again", new Dictionary<Lang, string>
                    {
                        {Lang.en, "No response from the server. Please try again!"}
                    }
                },
                {
                    "no_speech_was_recorded_please_try_again", new Dictionary<Lang, string>
                    {
                        {Lang.en, "No speech was recorded. Please try again!"}
                    }
                },
                {
                    "the_recording_was_incomplete_please_try_again", new Dictionary<Lang, string>
                    {
                        {Lang.en, "The recording was incomplete. Please try again!"}
                    }
                },
                {
                    "please_try_again_with_the_specified_words", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Please try again with the specified word(s)!"}
                    }
                },
                {
                    "working_please_wait", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Working, please wait."}
                    }
                },
                {
                    "your_score_is_colon", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Your score is:"}
                    }
                },
                {
                    "something_went_wrong_try_again", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Something went wrong, please try again!"}
                    }
                },
                {
                    "go_to_library", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Go to Library"}
                    }
                },
                {
                    "book_rewards_coins", new Dictionary<Lang, string>
                    {
                        {Lang.en, "coin(s)"}
                    }
                },
                {
                    "badge_text", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Badge"}
                    }
                },
                {
                    "your_badge_text", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Your badge"}
                    }
                },
                {
                    "book_rewards_earned", new Dictionary<Lang, string>
                    {
                        {Lang.en, "You earned:"}
                    }
                },
                {
                    "you_may_also_like_these_books", new Dictionary<Lang, string>
                    {
                        {Lang.en, "You may also like these books:"}
                    }
                },
                {
                    "add_or_remove_children", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Add or remove children"}
                    }
                },
                {
                    "edit_child_profile_title", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Edit child's profile"}
                    }
                },
                {
                    "not_selected_text", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Not Selected"}
                    }
                },
                {
                    "lexile_info_window_long_text", new Dictionary<Lang, string>
                    {
                        {Lang.en, "A Lexile learner measure is the numeric representation of a learner’s ability to read English. Ranging from beginning learner measures below 0L to above 1600L for advanced abilities. Connecting students with books in their Lexile range – 100L below to 50L above their reported Lexile measure – provides an ideal level of reading challenge."}
                    }
                },
                {
                    "narration", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Narration"}
                    }
                },
                {
                    "text_highlight", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Text Highlighting"}
                    }
                },
                {
                    "manage_your_subscription_header_text", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Manage your subsription"}
                    }
                },
                {
                    "slash_year", new Dictionary<Lang, string>
                    {
                        {Lang.en, "/year"}
                    }
                },
                {
                    "slash_month", new Dictionary<Lang, string>
                    {
                        {Lang.en, "/month"}
                    }
                },
                {
                    "choose_a_plan_to_read_this_book_text", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Choose a plan to read this book!"}
                    }
                },
                {
                    "for_2_weeks_with_5_students", new Dictionary<Lang, string>
                    {
                        {Lang.en, "For 2 weeks with 5 students!"}
                    }
                },
                {
                    "privacy_policy_error_modal_title", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Error"}
                    }
                },
                {
                    "simple_modal_body", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Unspecified ERROR message. Description goes here.\nFor help please visit: <b>www.help.example</b>"}
                    }
                },
                {
                    "cancel", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Cancel"}
                    }
                },
                {
                    "privacy_policy_error_modal_body", new Dictionary<Lang, string>
                    {
                        {Lang.en, "You need to consent to our privacy policy to register!"}
                    }
                },
                {
                    "subscription_error_header", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Unfortunately your purchase have failed."}
                    }
                },
                {
                    "subscription_load_header", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Purchase"}
                    }
                },
                {
                    "subscription_load_text", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Please wait"}
                    }
                },
                {
                    "subscription_complete_header", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Purchase successful!"}
                    }
                },
                {
                    "subscription_restore_text", new Dictionary<Lang, string>
                    {
                        {Lang.en, "You have restored your previous subscription on this device."}
                    }
                },
                {
                    "subscription_complete_text", new Dictionary<Lang, string>
                    {
                        {Lang.en, "You have unlocked all books and features. Thank you for your purchase!"}
                    }
                },
                {
                    "to_the_library", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Take me to the Library"}
                    }
                },
                {
                    "start_trial_modal_title", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Starting School Trial"}
                    }
                },
                {
                    "something_went_wrong", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Something went wrong."}
                    }
                },
                {
                    "start_trial_ok", new Dictionary<Lang, string>
                    {
                        {Lang.en, "School trial started.\nPlease check your mail for further actions"}
                    }
                },
                {
                    "start_trial_failed", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Error:\nCheck your internet connection."}
                    }
                },
                {
                    "restore_continue", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Continue restore"}
                    }
                },
                {
                    "restore_cancel", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Cancel"}
                    }
                },
                {
                    "buy_subscription_header", new Dictionary<Lang, string>
                    {
                        {Lang.en, "You don't have a subscription!"}
                    }
                },
                {
                    "buy_subscription_register", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Please register and purchase a subscription to be able to open this book."}
                    }
                },
                {
                    "buy_subscription_child", new Dictionary<Lang, string>
                    {
                        {Lang.en, "If you want to read this book ask for an adult to subscribe for you."}
                    }
                },
                {
                    "buy_subscription_adult", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Please purchase a subscription to be able to open this book."}
                    }
                },
                {
                    "buy_subscription_register_button_text", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Register"}
                    }
                },
                {
                    "no_children_header", new Dictionary<Lang, string>
                    {
                        {Lang.en, "No children available!"}
                    }
                },
                {
                    "no_children_body", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Your account has no children attached. To recommend books please add a child!"}
                    }
                },
                {
                    "delete_child_alert_text", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Are you sure you want to delete your child's account?"}
                    }
                },
                {
                    "delete_child_alert_head", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Alert"}
                    }
                },
                {
                    "delete_child_process_modal_title", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Child account deletion in progress"}
                    }
                },
                {
                    "delete_child_process_deleted", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Child account deleted"}
                    }
                },
                {
                    "delete_child_process_error", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Failed to delete child account.\nCheck your internet connection and try again."}
                    }
                },
                {
                    "lexile_measures_are_recognized_as_the_most_widely", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Lexile measures are recognized as the most widely used reading metric. It provides learners of all ages with a way to monitor their progress toward learning standards and goals. Based on the Lexile measure CALRORIO Class places you in a level that fits your knowledge and skills."}
                    }
                },
                {
                    "would_you_like_to_try_it_again", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Would you like to try it again?"}
                    }
                },
                {
                    "not_now", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Not now"}
                    }
                },
                {
                    "subscription_error_button", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Try Again"}
                    }
                },
                {
                    "try_again_lower", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Try again"}
                    }
                },
                {
                    "name_is_invalid_error_text", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Name is invalid"}
                    }
                },
                {
                    "please_enter_valid_data_error_text", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Please enter valid data"}
                    }
                },
                {
                    "pwd_recovery_modal_title", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Check your mailbox!"}
                    }
                },
                {
                    "pwd_recovery_ok", new Dictionary<Lang, string>
                    {
                        {Lang.en, "We just sent you an email with a temporary password."}
                    }
                },
                {
                    "wrong_password_mismatch_process_modal_error", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Wrong password"}
                    }
                },
                {
                    "please_provide_your_old_password_correctly", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Please provide your old password correctly."}
                    }
                },
                {
                    "adult_password_change_success", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Your password has changed successfully."}
                    }
                },
                {
                    "simple_process_modal_error_wrong_username", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Wrong username"}
                    }
                },
                {
                    "simple_process_modal_error_username_already_exists", new Dictionary<Lang, string>
                    {
                        {Lang.en, "The username is already exists in our database."}
                    }
                },
                {
                    "simple_process_modal_error_username_is_invalid", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Username is invalid"}
                    }
                },
                {
                    "simple_process_modal_error_password_is_invalid", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Password is invalid"}
                    }
                },
                {
                    "simple_process_modal_birth_year_is_invalid", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Birth year is invalid"}
                    }
                },
                {
                    "child_details_updated_successfully_text", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Child details updated successfully"}
                    }
                },
                {
                    "thanks_for_starting_free_trial", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Thank you for your interest in our free trial!"}
                    }
                },
                {
                    "you_are_now_only_one_step_away_from_teaching", new Dictionary<Lang, string>
                    {
                        {Lang.en, "You are now only one step away from teaching with interactive, engaging stories and games! We will be in touch with you soon with the details via email."}
                    }
                },
                {
                    "parental_gate_error_modal_title", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Invalid answer"}
                    }
                },
                {
                    "parental_gate_error_modal_body", new Dictionary<Lang, string>
                    {
                        {Lang.en, "The answer you submitted is wrong. Are you sure you are supposed to be here?"}
                    }
                },
                {
                    "hide", new Dictionary<Lang, string>
                    {
                        {Lang.en, "hide"}
                    }
                },
                {
                    "show", new Dictionary<Lang, string>
                    {
                        {Lang.en, "show"}
                    }
                },
                {
                    "next", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Next"}
                    }
                },
                {
                    "skip", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Skip"}
                    }
                },
                {
                    "confirm", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Confirm"}
                    }
                },
                {
                    "finish", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Finish"}
                    }
                },
                {
                    "back", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Back"}
                    }
                },
                {
                    "continue", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Continue"}
                    }
                },
                {
                    "please_wait", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Please wait..."}
                    }
                },
                {
                    "submit", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Submit"}
                    }
                },
                {
                    "select", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Select"}
                    }
                },
                {
                    "close", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Close"}
                    }
                },
                {
                    "unknown_error_exclamation_mark", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Unknown Error!"}
                    }
                },
                {
                    "choose", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Choose"}
                    }
                },
                {
                    "yes", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Yes"}
                    }
                },
                {
                    "completed", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Completed"}
                    }
                },
                {
                    "simple_ask_please_try_again_text", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Please try again"}
                    }
                },
                {
                    "not_registered", new Dictionary<Lang, string>
                    {
                        {Lang.en, "Not Registered"}
                    }
                },
                { "me", new Dictionary<Lang, string>
                    {
                        {Lang.en, "ME"}
                    }
                },
                { "data_not_available", new Dictionary<Lang, string>
                    {
                        {Lang.en, "N/A"}
                    }
                },
                {
                    "mins", new Dictionary<Lang, string>
                    {
                        {Lang.en, "mins"}
                    }
                },
                {
                    "m", new Dictionary<Lang, string>
                    {
                        {Lang.en, "m"}
                    }
                },
                {
                    "h", new Dictionary<Lang, string>
                    {
                        {Lang.en, "h"}
                    }
                },
                {
                    "welcome_header", new Dictionary<Lang, string>
                        {
                            {Lang.en, "Welcome"}
                        }
                },
                {
                    "any", new Dictionary<Lang, string>
                        {
                            {Lang.en, "Any"}
                        }
                },
                {
                    "tap_here_formatted", new Dictionary<Lang, string>
                        {
                            {Lang.en, "<b><color='#7D2BE6'>Tap here</color></b>"}
                        }
                },
                {
                    "tap_here_unformatted", new Dictionary<Lang, string>
                        {
                            {Lang.en, "Tap here"}
                        }
                },
                {
                    "and", new Dictionary<Lang, string>
                        {
                            {Lang.en, "and"}
                        }
                },
                {
                    "and_others", new Dictionary<Lang, string>
                        {
                            {Lang.en, "and others"}
                        }
                },
                {
                    "and_more", new Dictionary<Lang, string>
                        {
                            {Lang.en, "and more"}
                        }
                },
                {
                    "assigned_you", new Dictionary<Lang, string>
                        {
                            {Lang.en, "assigned you"}
                        }
                },
                { "student_code_not_correct", new Dictionary<Lang, string>
                {
                    {Lang.en, "Student code is not correct"}
                }
                },
                { "pwd_recovery_failed", new Dictionary<Lang, string>
                {
                    {Lang.en, "We can’t find your e-mail address."}
                }
                },
                { "too_many_requests", new Dictionary<Lang, string>
                {
                    {Lang.en, "Too many requests. Please wait a bit and try again."}
                }
                },
                { "registration_email_error", new Dictionary<Lang, string>
                {
                    {Lang.en, "E-mail address already exists in our database."}
                }
                },
                { "reg_child_already_exists", new Dictionary<Lang, string>
                {
                    {Lang.en, "Username already exists in our database."}
                }
                },
                {
                    "input_username", new Dictionary<Lang, string>
                        {
                            {Lang.en, "Username or email*"}
                        }
                },
                {
                    "input_password", new Dictionary<Lang, string>
                        {
                            {Lang.en, "Password*"}
                        }
                },
                {
                    "input_name", new Dictionary<Lang, string>
                        {
                            {Lang.en, "Name"}
                        }
                },
                {
                    "input_email", new Dictionary<Lang, string>
                        {
                            {Lang.en, "E-mail Address"}
                        }
                },
                {
                    "input_email_required", new Dictionary<Lang, string>
                        {
                            {Lang.en, "E-mail Address*"}
                        }
                },
                {
                    "input_school", new Dictionary<Lang, string>
                        {
                            {Lang.en, "School"}
                        }
                },
                {
                    "input_age", new Dictionary<Lang, string>
                        {
                            {Lang.en, "Child's age*"}
                        }
                },
                {
                    "input_confirm_pw", new Dictionary<Lang, string>
                        {
                            {Lang.en, "Confirm Password"}
                        }
                },
                {
                    "input_old_password", new Dictionary<Lang, string>
                        {
                            {Lang.en, "Old Password"}
                        }
                },
                {
                    "input_new_password", new Dictionary<Lang, string>
                        {
                            {Lang.en, "New Password"}
                        }
                },
                {
                    "input_change_password", new Dictionary<Lang, string>
                        {
                            {Lang.en, "Change Child's Password"}
                        }
                },
                {
                    "input_access_code", new Dictionary<Lang, string>
                        {
                            {Lang.en, "Access Code"}
                        }
                },
                {
                    "input_answer", new Dictionary<Lang, string>
                        {
                            {Lang.en, "Answer"}
                        }
                },
                {
                    "input_username_or_email", new Dictionary<Lang, string>
                        {
                            {Lang.en, "Username or email*"}
                        }
                },
                {
                    "registration_school_input_required", new Dictionary<Lang, string>
                        {
                            {Lang.en, "School / Institution*"}
                        }
                },
                {
                    "input_wrong_format", new Dictionary<Lang, string>
                        {
                            {Lang.en, "This value is not in a valid format!"}
                        }
                },
                {
                    "input_name_wrong_format", new Dictionary<Lang, string>
                        {
                            {Lang.en, "This value must be at least 2 characters long and can only contain letters!"}
                        }
                },
                {
                    "input_username_wrong_format", new Dictionary<Lang, string>
                        {
                            {Lang.en, "The minimum length is 6 characters and the value can't contain special characters!"}
                        }
                },
                {
                    "input_password_wrong_format", new Dictionary<Lang, string>
                        {
                            {Lang.en, "The min. length is 6 characters and must contain 1 lowercase letter, 1 uppercase letter, and 1 number."}
                        }
                },
                {
                    "input_password_mismatch", new Dictionary<Lang, string>
                        {
                            {Lang.en, "The passwords do not match!"}
                        }
                },
                {
                    "input_email_wrong_format", new Dictionary<Lang, string>
                        {
                            {Lang.en, "That's not a valid e-mail address!"}
                        }
                },
                 {
                    "input_username_or_email_wrong_format", new Dictionary<Lang, string>
                        {
                            {Lang.en, "Please enter a valid email address or username!"}
                        }
                },
                {
                    "input_school_wrong_format", new Dictionary<Lang, string>
                        {
                            {Lang.en, "This value must be at least 6 characters long!"}
                        }
                },
                {
                    "input_age_wrong_format", new Dictionary<Lang, string>
                        {
                            {Lang.en, "Age must be between 1 and 18"}
                        }
                },
                {
                    "input_access_code_wrong_format", new Dictionary<Lang, string>
                        {
                            {Lang.en, "The Access Code must be at least 6 characters long!"}
                        }
                },
                {
                    "input_error_mismatch", new Dictionary<Lang, string>
                        {
                            {Lang.en, "Wrong format!"}
                        }
                },
                {
                    "input_error_mismatch_mismatch", new Dictionary<Lang, string>
                        {
                            {Lang.en, "Mismatch!"}
                        }
                }
            };

            // Created as a new dictionary rather than reusing a source map, so the merged table
            // and translations01 stay separate objects; only the inner per-key dictionaries are
            // shared between them.
            translations = new Dictionary<string, Dictionary<Lang, string>>();
            translations.Clear();
            // Copies translations01 first. Dictionary.Add throws ArgumentException when the key
            // already exists, so the merge enforces that every key is unique across all three
            // source maps. A repeated key never overwrites the earlier copy; it makes the
            // constructor fail instead.
            foreach(var item in translations01)
            {
                // Stores a reference to the same inner dictionary, not a copy, so changing
                // translations[key][lang] afterwards also changes the entry seen through the
                // source map, and the other way round.
                translations.Add(item.Key, item.Value);
            }
            // Second pass, run after the first so that each key placed in translations02 is
            // checked against the keys already copied from translations01.
            foreach(var item in translations02)
            {
                // With the empty map built above, this body never runs.
                translations.Add(item.Key, item.Value);
            }
            // Last pass, which copies every string defined in this class. When it finishes,
            // translations holds as many keys as the three source maps together, because each Add
            // either inserts a new key or throws.
            foreach(var item in translations03)
            {
                // Throws if a translations03 key was already copied from either earlier map, which
                // aborts the whole static constructor.
                translations.Add(item.Key, item.Value);
            }
        }

        /// <summary>
        /// Builds a text dump of the merged table and writes it to the Unity console in a single
        /// Debug.Log call. It reads translations at call time, so entries changed through the
        /// public map after construction show up in the dump. Being private, it can be called only
        /// from inside this class.
        /// </summary>
        private static void DebugLocalizations()
        {
            // Accumulates the whole dump. Each entry appends by creating a new string, so the work
            // grows with the total size of the table.
            string str = "";

            // Walks the key/value pairs of the merged map in the Dictionary's own enumeration
            // order; the dump is not sorted.
            foreach (var item in translations)
            {
                // Skips keys without an English value instead of letting the indexer below throw.
                // Every entry built in this class carries English, so this check filters only
                // entries added from elsewhere through the public map.
                if (item.Value.ContainsKey(Lang.en))
                {
                    // Writes the key and the English value, each in double quotes, separated by a
                    // tab and ending with a newline. Each line break inside a value becomes the
                    // two characters backslash and n, so one entry stays on one output line. For
                    // example, start_trial_failed holds Error:, a line break, then Check your
                    // internet connection. It is written as the quoted key, a tab, and the quoted
                    // value with that break shown as backslash-n. Double quotes already inside a
                    // value are written unchanged.
                    str += "\"" + item.Key + "\"\t\"" +  item.Value[Lang.en].Replace("\n", "\\n") + "\"\n";
                }
            }
            // Adds a header line and logs the whole dump as one message. If translations has no
            // English entries, only the header is logged.
            UnityEngine.Debug.Log("Localization:\n" + str);
        }

    }
}

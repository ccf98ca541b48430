/*
 * One user profile for display: name, username, monogram, avatar, user-type flags, list position
 * and reading level, each bound under a key equal to its property name. isMainProfile gets a
 * default of false through the Defaults override.
 */
using System.Collections.Generic;

namespace Calrorio.DataConnection.Presenter
{
    public class Profile : UIModel
    {
        /// <summary>
        /// The dictionary is static, so every Profile shares the same instance; changing an entry
        /// changes the default for all profiles.
        /// </summary>
        private static Dictionary<string, object> defaults = new Dictionary<string, object>
        {
            {"isMainProfile", false}
        };

        protected override Dictionary<string, object> Defaults => defaults;

        public string name
        {
            get => this.GetBinding<string>("name");
            set => this.SetBinding("name", value);
        }

        public string username
        {
            get => this.GetBinding<string>("username");
            set => this.SetBinding("username", value);
        }

        public string monogram
        {
            get => this.GetBinding<string>("monogram");
            set => this.SetBinding("monogram", value);
        }

        public string id
        {
            get => this.GetBinding<string>("id");
            set => this.SetBinding("id", value);
        }

        public bool active
        {
            get => this.GetBinding<bool>("active");
            set => this.SetBinding("active", value);
        }
        
        public bool dashboardActive
        {
            get => this.GetBinding<bool>("dashboardActive");
            set => this.SetBinding("dashboardActive", value);
        }

        /// <summary>
        /// hasAvatar and avatarImage are bound independently; this class does not derive one from
        /// the other.
        /// </summary>
        public bool hasAvatar
        {
            get => this.GetBinding<bool>("hasAvatar");
            set => this.SetBinding("hasAvatar", value);
        }

        public bool isMainProfile
        {
            get => this.GetBinding<bool>("isMainProfile");
            set => this.SetBinding("isMainProfile", value);
        }

        public DynamicImage avatarImage
        {
            get => this.GetBinding<DynamicImage>("avatarImage");
            set => this.SetBinding("avatarImage", value);
        }
        public string typeText
        {
            get => this.GetBinding<string>("typeText");
            set => this.SetBinding("typeText", value);
        }
        
        /// <summary>
        /// child, adult and teacher are three separate flags; nothing here keeps them exclusive, so
        /// more than one can be true at once.
        /// </summary>
        public bool child
        {
            get => this.GetBinding<bool>("child");
            set => this.SetBinding("child", value);
        }
        
        public bool adult
        {
            get => this.GetBinding<bool>("adult");
            set => this.SetBinding("adult", value);
        }
        
        public bool teacher
        {
            get => this.GetBinding<bool>("teacher");
            set => this.SetBinding("teacher", value);
        }

        /// <summary>
        /// canEditPassword is a stored flag only; this class does not tie it to the user-type
        /// flags.
        /// </summary>
        public bool canEditPassword
        {
            get => this.GetBinding<bool>("canEditPassword");
            set => this.SetBinding("canEditPassword", value);
        }
        
        /// <summary>
        /// isFirst and isLast are stored as given; the class does not compute them from any list
        /// position.
        /// </summary>
        public bool isFirst
        {
            get => this.GetBinding<bool>("isFirst");
            set => this.SetBinding("isFirst", value);
        }

        public bool isLast
        {
            get => this.GetBinding<bool>("isLast");
            set => this.SetBinding("isLast", value);
        }

        /// <summary>
        /// level and lexile are strings, so no numeric range or parsing is applied here.
        /// </summary>
        public string level
        {
            get => this.GetBinding<string>("level");
            set => this.SetBinding("level", value);
        }
        public string lexile
        {
            get => this.GetBinding<string>("lexile");
            set => this.SetBinding("lexile", value);
        }
        /// <summary>
        /// lexileTestPassed is stored apart from lexile and lexileInfoText; setting one does not
        /// change the others.
        /// </summary>
        public bool lexileTestPassed
        {
            get => this.GetBinding<bool>("lexileTestPassed");
            set => this.SetBinding("lexileTestPassed", value);
        }

        public string lexileInfoText
        {
            get => this.GetBinding<string>("lexileInfoText");
            set => this.SetBinding("lexileInfoText", value);
        }

        /// <summary>
        /// birthYear is a string; this class does not check its form or range.
        /// </summary>
        public string birthYear
        {
            get => this.GetBinding<string>("birthYear");
            set => this.SetBinding("birthYear", value);
        }
    }
}

/*
 * View models for showing user data. UserBase exposes a user's identity, profile text, avatar,
 * role and subscription flags, progress counters and platform flags; Welcome carries a header and
 * a streak flag and picture. Every property is stored in UIModel's binding dictionary under its
 * own name, so each get and set pair is only a typed wrapper, and the string key must match the
 * name any binding uses. UserBase overrides Defaults with its own dictionary, which starts empty,
 * so unset strings read null, flags false and counters 0.
 */
using Calrorio.DataConnection.LocalDb;
using Calrorio.DataConnection.Model;
using NaughtyAttributes;
using System.Collections.Generic;
using UnityEngine;

namespace Calrorio.DataConnection.Presenter {
    public class UserBase : UIModel {
        protected override Dictionary<string, object> Defaults => defaults;
        /// <summary>
        /// Kept separate from UIModel's shared defaults, so entries added here apply only to
        /// UserBase.
        /// </summary>
        readonly static Dictionary<string, object> defaults = new();

        public string name {
            get => GetBinding<string>("name");
            set => SetBinding("name", value);
        }
        public string username {
            get => GetBinding<string>("username");
            set => SetBinding("username", value);
        }
        public string email {
            get => GetBinding<string>("email");
            set => SetBinding("email", value);
        }

        public string id {
            get => GetBinding<string>("id");
            set => SetBinding("id", value);
        }

        public string monogram {
            get => GetBinding<string>("monogram");
            set => SetBinding("monogram", value);
        }

        /// <summary>
        /// ability, uncertainty and lexileTestDateTime are bound as strings, so any number or date
        /// formatting must happen before assignment.
        /// </summary>
        public string ability {
            get => GetBinding<string>("ability");
            set => SetBinding("ability", value);
        }

        public string uncertainty {
            get => GetBinding<string>("uncertainty");
            set => SetBinding("uncertainty", value);
        }

        public string lexileTestDateTime {
            get => GetBinding<string>("lexileTestDateTime");
            set => SetBinding("lexileTestDateTime", value);
        }

        /// <summary>
        /// hasAvatar and avatarImage are set independently; neither is derived from the other here.
        /// </summary>
        public bool hasAvatar {
            get => GetBinding<bool>("hasAvatar");
            set => SetBinding("hasAvatar", value);
        }

        public DynamicImage avatarImage {
            get => GetBinding<DynamicImage>("avatarImage");
            set => SetBinding("avatarImage", value);
        }

        public bool hasChildren {
            get => GetBinding<bool>("hasChildren");
            set => SetBinding("hasChildren", value);
        }

        public bool loggedIn {
            get => GetBinding<bool>("loggedIn");
            set => SetBinding("loggedIn", value);
        }

        /// <summary>
        /// child, adult and teacher are independent bools. Nothing in this class keeps them
        /// exclusive, so whoever fills the model sets each one.
        /// </summary>
        public bool child {
            get => GetBinding<bool>("child");
            set => SetBinding("child", value);
        }

        public bool adult {
            get => GetBinding<bool>("adult");
            set => SetBinding("adult", value);
        }

        public bool teacher {
            get => GetBinding<bool>("teacher");
            set => SetBinding("teacher", value);
        }

        /// <summary>
        /// subscribed, hasAppSubscription and hasSchoolSubscription are bound separately;
        /// subscribed is not computed from the other two here.
        /// </summary>
        public bool subscribed {
            get => GetBinding<bool>("subscribed");
            set => SetBinding("subscribed", value);
        }

        public bool hasAppSubscription {
            get => GetBinding<bool>("hasAppSubscription");
            set => SetBinding("hasAppSubscription", value);
        }

        public bool hasSchoolSubscription {
            get => GetBinding<bool>("hasSchoolSubscription");
            set => SetBinding("hasSchoolSubscription", value);
        }

        /// <summary>
        /// Read as a float, so fractional values are kept; unset, it reads 0.
        /// </summary>
        public float dailyGoalPercentage {
            get => GetBinding<float>("dailyGoalPercentage");
            set => SetBinding("dailyGoalPercentage", value);
        }

        /// <summary>
        /// tokens, rewardTokens and dayStreak are separate ints that read 0 until set.
        /// </summary>
        public int tokens {
            get => GetBinding<int>("tokens");
            set => SetBinding("tokens", value);
        }

        public int rewardTokens {
            get => GetBinding<int>("rewardTokens");
            set => SetBinding("rewardTokens", value);
        }

        public int dayStreak {
            get => GetBinding<int>("dayStreak");
            set => SetBinding("dayStreak", value);
        }

        public bool canAddChild {
            get => GetBinding<bool>("canAddChild");
            set => SetBinding("canAddChild", value);
        }

        public bool canRestore {
            get => GetBinding<bool>("canRestore");
            set => SetBinding("canRestore", value);
        }

        /// <summary>
        /// The platform flags are bound values, not live checks, so they hold whatever was assigned
        /// when the model was filled.
        /// </summary>
        public bool onIosOrAndroid {
            get => GetBinding<bool>("onIosOrAndroid");
            set => SetBinding("onIosOrAndroid", value);
        }
        public bool onIos {
            get => GetBinding<bool>("onIos");
            set => SetBinding("onIos", value);
        }

        public bool onUWP {
            get => GetBinding<bool>("onUWP");
            set => SetBinding("onUWP", value);
        }
    }

    /// <summary>
    /// Welcome does not override Defaults, so unset properties fall back to UIModel's shared
    /// dictionary.
    /// </summary>
    public class Welcome : UIModel {
        public string header {
            get => GetBinding<string>("header");
            set => SetBinding("header", value);
        }
        /// <summary>
        /// isStreak and streakPicture are bound separately; setting one does not set the other.
        /// </summary>
        public bool isStreak {
            get => GetBinding<bool>("isStreak");
            set => SetBinding("isStreak", value);
        }
        public DynamicImage streakPicture {
            get => GetBinding<DynamicImage>("streakPicture");
            set => SetBinding("streakPicture", value);
        }
    }
}

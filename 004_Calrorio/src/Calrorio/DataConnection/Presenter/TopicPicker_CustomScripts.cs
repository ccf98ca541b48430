/*
 * Models and hooks for picking a child's topics. TopicList and TopicPickerItems hold a target user
 * id alongside their item lists, and TopicPickerItem adds a selected flag to each topic's id,
 * title and image. TopicPickerRequest turns the result of a save into a process response code. On
 * success it moves on according to pickerType: to the dashboard, or to the next onboarding step
 * through ProfileSelector. TopicPicker keeps the child user chosen for the picker in a static
 * property.
 */
using System;
using System.Collections.Generic;
using static Calrorio.DataConnection.Presenter.ProcessResponses;
using Calrorio.DataConnection.Model;
using Calrorio.DataConnection.LocalDb;
using Calrorio.DataConnection.Presenter.CustomScripts;

namespace Calrorio.DataConnection.Presenter {
    public class TopicList : UIModel, IUIModelList<TopicListItem> {
        public string targetUserId {
            get => GetBinding<string>("targetUserId");
            set => SetBinding("targetUserId", value);
        }
    }

    public class TopicListItem : UIModel {
        public string id {
            get => GetBinding<string>("id");
            set => SetBinding("id", value);
        }
        public string title {
            get => GetBinding<string>("title");
            set => SetBinding("title", value);
        }
        public DynamicImage image {
            get => GetBinding<DynamicImage>("image");
            set => SetBinding("image", value);
        }
    }

    public class TopicPickerItems : UIModel, IUIModelList<TopicPickerItem> {
        public string targetUserId {
            get => GetBinding<string>("targetUserId");
            set => SetBinding("targetUserId", value);
        }
    }

    public class TopicPickerItem : UIModel {
        /// <summary>
        /// Gives this class its own defaults dictionary instead of UIModel's shared one. It starts
        /// empty, so selected reads false until set.
        /// </summary>
        protected override Dictionary<string, object> Defaults => defaults;
        readonly static Dictionary<string, object> defaults = new();

        public bool selected {
            get => GetBinding<bool>("selected");
            set => SetBinding("selected", value);
        }
        public string id {
            get => GetBinding<string>("id");
            set => SetBinding("id", value);
        }
        public string title {
            get => GetBinding<string>("title");
            set => SetBinding("title", value);
        }
        public DynamicImage image {
            get => GetBinding<DynamicImage>("image");
            set => SetBinding("image", value);
        }
    }

    public class TopicPickerRequest : UIModel, IProcess {

        public Action<UIModel, ProcessResponseCode> processEnded {
            get => GetBinding<Action<UIModel, ProcessResponseCode>>("processEnded");
            set => SetBinding("processEnded", value);
        }
        /// <summary>
        /// Set per instance to choose where OnSuccess goes. It defaults to Onboarding, the enum's
        /// first value.
        /// </summary>
        public PickerType pickerType;
        public enum PickerType { Onboarding, Dashboard }

        public void OnSuccess(ProcessResponseCode responseCode) {
            if (this.pickerType == PickerType.Dashboard) {
                PresenterNavigator._OpenScreen("Dashboard");
            }
            else if (this.pickerType == PickerType.Onboarding) {
                // Onboarding continues through ProfileSelector, passing the TopicPickerReg entry
                // of its screen order.
                ProfileSelector.ProcessNextScreen(ProfileSelector.ScreenOrder.TopicPickerReg);
            }
        }

        public void OnError(ProcessResponseCode responseCode) {
        }

        public void OnTopicPick(SavedState savedState, long? errorCode) {
            if (savedState != SavedState.Error) {        // If SavedState is not error, screen changes
                this.processEnded?.Invoke(this, ProcessResponses.GetCode(EProcessResponseCode.SuccessTopicPick));
            }
            else {                              // If SavedState is error, error message is shown
                // The server errorCode, which may be null, is attached to the ErrorTopicPick code
                // through ApplyServerErrorCode.
                this.processEnded?.Invoke(this, ProcessResponses.GetCode(EProcessResponseCode.ErrorTopicPick).ApplyServerErrorCode(errorCode));
            }
        }
    }
}

namespace Calrorio.DataConnection.Presenter.CustomScripts {
    /// <summary>
    /// The child whose topics the topic picker shows and saves, as AvatarPicker holds it for the
    /// avatar picker; none means the active user.
    /// </summary>
    public class TopicPicker : UnityEngine.MonoBehaviour {
        /// <summary>
        /// Static, so the choice is shared by all TopicPicker components and stays until another
        /// child is set.
        /// </summary>
        public static User currentChild { get; private set; } = null;

        /// <summary>
        /// Follows the same rule as AvatarPicker.SetCurrentChild: the id must resolve to a Child,
        /// otherwise the previous value stays. A null id is ignored.
        /// </summary>
        public void SetCurrentChild(StringPresenter stringParam) {
            string childUserId = stringParam.GetPropertyValue<string>();
            if (childUserId != null) {
                User child = DatabaseTables.userProvider.GetUser(childUserId);
                if (child is Child) {
                    TopicPicker.currentChild = child;
                }
            }
        }
    }
}

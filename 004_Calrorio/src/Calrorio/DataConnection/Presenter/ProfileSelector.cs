using Calrorio.DataConnection.LocalDb;
using Calrorio.DataConnection.Model;
using System.Collections.Generic;

namespace Calrorio.DataConnection.Presenter
{
	/// <summary>
	/// List of profiles to choose from.
	/// </summary>
	public class ProfileSelector : UIModel, IUIModelList<Profile>
	{
		/// <summary>
		/// Shared by all instances. Before it is set, canAddChild reads as false, so the add-child
		/// option stays off.
		/// </summary>
		private static Dictionary<string, object> defaults = new Dictionary<string, object>
		{
			{"canAddChild", false}
		};

		protected override Dictionary<string, object> Defaults => defaults;

		public bool canAddChild { get => GetBinding<bool>("canAddChild"); set => SetBinding("canAddChild", value); }

		/// <summary>
		/// The onboarding screens of a child, in the order they come; each is named as its screen.
		/// </summary>
		public enum ScreenOrder
		{
			ProfileSelector,
			AvatarPickerReg,
			TopicPickerReg,
			Library
		}

		/// <summary>
		/// The first screen of a logged-in user: an adult chooses a profile, a child goes on to
		/// what it still lacks.
		/// </summary>
		public static void ProcessLoggedInFirstScreen()
		{
			if (DatabaseTables.userProvider.GetActiveUser() is Child)
			{
				ProcessNextScreen(ScreenOrder.ProfileSelector);
			}
			else
			{
				PresenterNavigator._OpenScreen(ScreenOrder.ProfileSelector.ToString());
			}
		}

		/// <summary>
		/// Opens the screen after the one done: the avatar picker while the child has no avatar,
		/// then the topic picker while it has no topics, then the library.
		/// </summary>
		public static void ProcessNextScreen(ScreenOrder done)
		{
			Child child = DatabaseTables.userProvider.GetActiveUser() as Child;
			ScreenOrder next = ScreenOrder.Library;
			if (child != null && done < ScreenOrder.AvatarPickerReg && (child.avatar == null || child.avatar.id == ""))
			{
				next = ScreenOrder.AvatarPickerReg;
			}
			else if (child != null && done < ScreenOrder.TopicPickerReg && (child.interestedTopics == null || child.interestedTopics.Length == 0))
			{
				next = ScreenOrder.TopicPickerReg;
			}
			PresenterNavigator._OpenScreen(next.ToString());
		}
	}
}

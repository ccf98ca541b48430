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
	}
}

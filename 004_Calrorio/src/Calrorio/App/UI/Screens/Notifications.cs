/*
 * Animated screen whose Start only hands over to the AnimatedScreen base.
 */
using Calrorio.DataConnection.Presenter;
using UnityEngine;

namespace Calrorio.App.UI.Screens
{
	public class Notifications : AnimatedScreen
	{
		protected override void Start()
		{
			base.Start();
		}

		void OnEnable()
		{
		}

		private void OnPermissionResult()
		{
		}
	}
}

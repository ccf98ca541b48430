using UnityEngine;
using Calrorio.DataConnection.Presenter;

namespace Calrorio.App.UI.Screens
{
	/// <summary>
	/// Declares a close event that nothing here raises yet.
	/// </summary>
	public class ResetPassword : MonoBehaviour
    {
		public delegate void Callback(bool aSuccess);
		public event Callback EventClosed;
		
		// Start is called before the first frame update
		void Start()
        {
        }

		private void OnClosed()
        {
			
		}
	}
}

/*
 * Exposes FindNextPage, which sends a topic-picker request through Query with an empty parameter
 * dictionary and does nothing else.
 */
namespace Calrorio.App.UI
{
	using UnityEngine;
	using Calrorio.DataConnection;
	using Calrorio.DataConnection.Presenter;
	using Calrorio.DataConnection.Model;
	using Calrorio.DataConnection.LocalDb;
	using System.Collections.Generic;

	public class AvatarPickerRegNextButton : MonoBehaviour
	{
		public void FindNextPage()
		{
			Query.TopicPickerRequest (new Dictionary<string, object> ());
		}
	}
}

/*
 * Wires the two buttons of the rewards view to navigation: Back reopens the BookDetails screen
 * with the current book's id as its bookId parameter, and Library opens the Library screen without
 * parameters.
 */
using UnityEngine;
using Calrorio.DataConnection.Presenter;
using UnityEngine.UI;

namespace Calrorio.App.UI
{
	public class BookRewards : MonoBehaviour
	{
		public Button mButtonBack;
		public Button mButtonLibrary;

		void Start()
		{
			mButtonBack?.onClick.AddListener(OnButtonBackClicked);
			mButtonLibrary?.onClick.AddListener(OnButtonLibraryClicked);
		}

		private void OnButtonBackClicked()
		{
			QueryParamList queryList = new QueryParamList();
			queryList.AddParam("BookDetails", "bookId", Book.Instance.BookID);
			PresenterNavigator._OpenScreen("BookDetails", queryList);
		}

		private void OnButtonLibraryClicked()
		{
			PresenterNavigator._OpenScreen("Library", null);
		}
	}
}

using Calrorio.App.UI;
using Calrorio.DataConnection.LocalDb;
using Calrorio.DataConnection.Model;
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio.DataConnection.Presenter
{
    using Book = Calrorio.DataConnection.Model.Book; // a bare Book here would be the reader (Calrorio.Book)
	[AddComponentMenu("Presenter/App Url Open Presenter")]
	public class AppUrlOpenPresenter : Presenter
	{
		public AnimatedScreen animatedScreen;
		private Button buttonComponent;

		[PresenterProperty(PresenterPropertyAttribute.PropertyType.Text)]
		public PresenterPropertyProperty urlToOpen;

		public override void AddStateChangedAction()
		{
			//No curret implement
		}

		public override PresenterPropertyProperty GetSourceProperty()
		{
			return urlToOpen;
		}

		protected override void UIRefreshDerived()
		{
			//Nothing here at the moment
		}

		private void Start()
		{
			buttonComponent = transform.GetComponent<Button>();

			if (buttonComponent != null)
				buttonComponent.onClick.AddListener(OpenUrl);
		}

		void OpenUrl()
		{
			if (urlToOpen == null)
			{
				Close();
				return;
			}

			string url = this.GetPropertyValue<string>();
			string bookId = "";

			if (url != null && url.StartsWith("app://book/"))
			{
				bookId = url.Replace("app://book/", "");
				url = "app://book";
			}

			if (string.IsNullOrEmpty(url))
			{
				Close();
				return;
			}

			if (url.StartsWith("app://"))
			{
				switch (url)
				{
					case "app://subscribe":
						PresenterNavigator._OpenScreen("Dashboard", null, 3);
						break;

					case "app://login":
						// If a user is already logged in, nothing opens and the screen is hidden
						// instead.
						if (DatabaseTables.userProvider.GetLoggedInUser() == null)
						{
							PresenterNavigator._OpenScreen("Login");
						}
						else
						{
							Close();
						}
						break;

					case "app://book":

						// If no book matches the parsed id, the screen closes instead of opening
						// details.
						Book book = DatabaseTables.bookTable.SelectItem<int>((Book b) => b.id == bookId);

						if (book == null)
						{
							Close();
							return;
						}

						QueryParamList queryParams = new QueryParamList();
						queryParams.AddParam("BookDetails", "bookId", book.id);

						PresenterNavigator._OpenScreen("BookDetails", queryParams);
						break;

					default:

						Close();
						break;
				}
				return;
			}

			if (
				 url.StartsWith("http://") ||
			     url.StartsWith("https://")
				)
			{
				Application.OpenURL(url);
				return;
			}

			Close();
		}

		/// <summary>
		/// Prefers the animated hide when an AnimatedScreen is assigned; otherwise it deactivates
		/// the owning screen's GameObject.
		/// </summary>
		void Close()
		{
			if (animatedScreen != null)
			{
				animatedScreen.Hide();
			}
			else if (screen != null)
			{
				screen.gameObject.SetActive(false);
			}
		}
	}
}

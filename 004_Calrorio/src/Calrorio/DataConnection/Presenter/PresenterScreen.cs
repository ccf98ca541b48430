/*
 * Loads and refreshes a screen made of Presenter components. Load finds every presenter under the
 * screen, including inactive ones, and assigns each its screen and tab. For presenters on the
 * current tab or outside any tab, it collects distinct query names and merges state callbacks and
 * permanent params into the query parameters. It then runs each query once through
 * PresenterSourceManager and raises EventLoaded. OnLoaded, always the first listener, marks the
 * screen loaded, refreshes it, starts lazy loading and raises EventDisplayed. UIRefresh rebuilds
 * list presenters to match their data, then initialises and refreshes presenters on the current
 * tab.
 */
using Calrorio.App.UI;
using Calrorio.DataConnection.LocalDb;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Calrorio.DataConnection.Presenter
{
	[AddComponentMenu("Presenter/Presenter Screen")]
	public class PresenterScreen : MonoBehaviour
	{
		protected Presenter[] presenters;
		/// <summary>
		/// Only Screen resets the lazy loader in OnLoaded; Window and Modal keep its state.
		/// </summary>
		public Type type = Type.Screen;

		/// <summary>
		/// A presenter's tab number is its nearest PresenterTab's position in this list; a tab
		/// missing from the list counts as no tab.
		/// </summary>
		public List<PresenterTab> presenterTabs;
		public TabHandler tabHandler;
		/// <summary>
		/// Changed only when Load receives a tabIndex other than -1, so the selected tab carries
		/// over to later loads.
		/// </summary>
		private int currentTab = 0;

		private UnityEngine.Events.UnityEvent<PresenterScreen> EventLoaded;
		private UnityEngine.Events.UnityEvent<PresenterScreen> EventDisplayed;
		public UnityEngine.Events.UnityEvent<BeforeLoadState> BeforeLoadScreen;

		public bool IsLoaded { get; private set; }
		public bool useLoadingScreen = true;
		public bool hideAnywayOnOpenScreen = true;

		private float loadStartTime;
		public int lazyLoadCount = 5;

		public virtual void Load(QueryParamList queryParams, UnityEngine.Events.UnityAction<PresenterScreen> OnLoadedCallback, int tabIndex = -1, UnityEngine.Events.UnityAction<PresenterScreen> OnDisplayedCallback = null)
		{
			// UIRefresh returns early until OnLoaded sets this back to true.
			IsLoaded = false;
			if (EventLoaded == null)
			{
				EventLoaded = new UnityEngine.Events.UnityEvent<PresenterScreen>();
			}

			if (EventDisplayed == null)
			{
				EventDisplayed = new UnityEngine.Events.UnityEvent<PresenterScreen>();
			}
			// Clearing listeners stops callbacks from an earlier Load from firing again; OnLoaded
			// is added before the caller's callback.
			EventLoaded.RemoveAllListeners();
			EventDisplayed.RemoveAllListeners();
			EventLoaded.AddListener(OnLoaded);

			if (OnLoadedCallback != null)
			{
				EventLoaded.AddListener(OnLoadedCallback);
			}

			if (OnDisplayedCallback != null)
			{
				EventDisplayed.AddListener(OnDisplayedCallback);
			}

			if (tabIndex != -1)
			{
				currentTab = tabIndex;
			}

			loadStartTime = Time.realtimeSinceStartup;

			Debug.Log("-------------------------------------------- SCREEN LOADING ----------------------------");

			presenters = transform.GetComponentsInChildren<Presenter>(true);
			List<string> queries = new List<string>();
			foreach (Presenter presenter in presenters)
			{
				presenter.screen = this;
				// The first entry is the nearest tab, because the search starts at the presenter
				// itself and moves up through its parents.
				PresenterTab[] tabs = presenter.GetComponentsInParent<PresenterTab>(true);
				int presenterTabIndex = -1;

				if (tabs.Length > 0)
				{
					presenterTabIndex = presenterTabs.IndexOf(tabs[0]);
				}

				presenter.Tab = null;

				if (presenterTabIndex >= 0)
				{
					presenter.Tab = tabs[0];
					presenter.Tab.index = presenterTabIndex;
				}

				// Presenters on other tabs add no query, so their data is not fetched for this
				// load.
				if (presenterTabIndex == currentTab || presenter.Tab == null)
				{
					presenter.AddStateChangedAction();

					if (presenter.StateChangeCallback != null && queryParams != null)
					{

						// Callbacks are stored per query under "stateCallbacks" and combined with
						// +=, so several presenters sharing a query are all notified.
						Action stateCallbacks = (Action)queryParams.GetParam(presenter.GetSourceProperty().queryMethodName, "stateCallbacks");

						if (stateCallbacks == null)
							queryParams.AddParam(presenter.GetSourceProperty().queryMethodName, "stateCallbacks", stateCallbacks);

						stateCallbacks += presenter.StateChangeCallback;

						queryParams.AddParam(presenter.GetSourceProperty().queryMethodName, "stateCallbacks", stateCallbacks);
					}

					// A default pair means the source has no params; otherwise each entry is added
					// under the pair's key, creating the parameter list if needed.
					if (presenter is IPermanentParamSource permanentParamSource)
					{
						KeyValuePair<string, Dictionary<string, System.Object>> permanentParam = permanentParamSource.GetParams();

						if (!permanentParam.Equals(default(KeyValuePair<string, Dictionary<string, System.Object>>)))
						{
							foreach (KeyValuePair<string, System.Object> paramItem in permanentParam.Value)
							{
								if (queryParams == null)
									queryParams = new QueryParamList();

								queryParams.AddParam(permanentParam.Key, paramItem.Key, paramItem.Value);
							}
						}
					}

					// Deduplicated so a query shared by many presenters runs only once.
					if (!queries.Exists((string e) => e == presenter.GetSourceProperty().queryMethodName))
					{
						queries.Add(presenter.GetSourceProperty().queryMethodName);
					}
				}

			}

			if (queryParams == null)
			{
				queryParams = new QueryParamList();
			}

			foreach (string queryMethodName in queries)
			{
				PresenterSourceManager.RunQuery(queryMethodName, queryParams.GetParams(queryMethodName));
			}

			// BuildListPresenters uses this list during UIRefresh to decide which list presenters
			// to rebuild.
			latestQueries = queries;

			Debug.Log("[Load Time Queries]:" + (Time.realtimeSinceStartup - loadStartTime));

			EventLoaded?.Invoke(this);
		}

		private List<string> latestQueries = new List<string>();

		/// <summary>
		/// A presenter with no tab always counts as being on the current tab.
		/// </summary>
		public bool PresenterOnCurrentTab(Presenter presenter)
		{
			int atTabIndex = presenterTabs.IndexOf(presenter.Tab);
			return currentTab == atTabIndex || presenter.Tab == null;
		}

		/// <summary>
		/// Resizes a list's item presenters to the number of data items, instantiating
		/// listItemPrefab for new slots and destroying extras. It then gives each item's matching
		/// presenters the parent's listIndexes plus the item position; for example, parent [2] and
		/// item 1 give [2,1]. Nested lists found this way are rebuilt recursively.
		/// </summary>
		private void BuildListPresenter(ListPresenter listPresenter, int depth)
		{
			if (listPresenter.listItemPrefab == null)
			{
				return;
			}

			listPresenter.GetListItems();

			var listItems = listPresenter.listItems ?? new List<IUIModel>();

			int count = listItems.Count;

			FlexListPresenter flexListPresenterItem;

			if ((flexListPresenterItem = listPresenter as FlexListPresenter) != null)
			{
				// For example, 12 items with maxItems 8 build only 8 children.
				if (count > flexListPresenterItem.maxItems)
				{
					count = flexListPresenterItem.maxItems;
				}

				flexListPresenterItem.GeneratePlaces(listItems);
			}

			for (int i = 0; i < count; i++)
			{
				// Existing children are reused; only slots beyond the current count are
				// instantiated.
				if (i >= listPresenter.childPresenters.Count)
				{
					listPresenter.childPresenters.Add(Instantiate(
							listPresenter.listItemPrefab,
							listPresenter.transform
								).GetComponent<ListItemPresenter>());
					Presenter[] childpres = listPresenter.childPresenters[i].gameObject.GetComponentsInChildren<Presenter>(true);
					foreach (Presenter childpre in childpres)
					{
						// Nested presenters in a new item that use the item's query at this depth
						// are linked to the list as their parent.
						if (!childpre.Equals(listPresenter.childPresenters[i]))
						{
							childpre.screen = listPresenter.screen;
							childpre.Tab = listPresenter.Tab;
							if (childpre.hasQuery(listPresenter.childPresenters[i].GetSourceProperty().queryMethodName, depth, false))
							{
								childpre.parentPresenter = listPresenter;
							}
						}
					}
				}

				listPresenter.childPresenters[i].parentPresenter = listPresenter;
				listPresenter.childPresenters[i].screen = listPresenter.screen;
				listPresenter.childPresenters[i].Tab = listPresenter.Tab;

				List<Presenter> childPresenters = listPresenter.childPresenters[i].GetComponentsInChildren<Presenter>(true).ToList<Presenter>();
				if (!childPresenters.Contains(listPresenter.childPresenters[i]))
					childPresenters.Insert(0, listPresenter.childPresenters[i]);

				foreach (Presenter childPresenter in childPresenters)
				{
					if (PresenterOnCurrentTab(childPresenter) && childPresenter.hasQuery(listPresenter.GetSourceProperty().queryMethodName, depth, false))
					{
						// GetRange copies the parent's path so that appending i does not change
						// the parent's list.
						childPresenter.listIndexes = listPresenter.listIndexes.GetRange(0, listPresenter.listIndexes.Count);
						childPresenter.listIndexes.Add(i);
					}
				}
			}

			// For extra items, add their GameObjects to the Destroy List and remove them
			List<GameObject> destroyList = new List<GameObject>();
			// Extras are collected first, removed from childPresenters, then destroyed, so no
			// destroyed object stays in the list.
			for (int i = count; i < listPresenter.childPresenters.Count; i++)
			{
				destroyList.Add(listPresenter.childPresenters[i].gameObject);
			}

			if (listPresenter.childPresenters.Count > count)
			{
				listPresenter.childPresenters.RemoveRange(count, (listPresenter.childPresenters.Count - count));
			}

			foreach (GameObject destroyObj in destroyList)
			{
				DestroyImmediate(destroyObj);
			}

			//if the list items are listpresenters; then it has childpresenters itself
			//so we will re-generate those too

			List<ListPresenter> listOfListPresenters = new List<ListPresenter>();

			// Every distinct parent list of these children goes through BuildListPresenters once
			// more.
			foreach (ListItemPresenter child in listPresenter.childPresenters)
			{
				if (child.parentPresenter != null && !listOfListPresenters.Contains(child.parentPresenter))
				{
					listOfListPresenters.Add(child.parentPresenter);
				}
			}


			foreach (ListPresenter deepListPresenter in listOfListPresenters)
			{
				BuildListPresenters(deepListPresenter);
			}

		}

		/// <summary>
		/// With a null root, it searches the whole screen at depth 1; otherwise it searches under
		/// root at root's listDepth plus 1 and skips root itself. The check runs for each latest
		/// query, so a list matching several queries is built once for each.
		/// </summary>
		private void BuildListPresenters(ListPresenter root)
		{
			ListPresenter[] listPresenters =
				root == null ? transform.GetComponentsInChildren<ListPresenter>(true) :
				root.transform.GetComponentsInChildren<ListPresenter>(true);

			foreach (string queryMethodName in latestQueries)
			{
				foreach (ListPresenter listPresenter in listPresenters)
				{
					int depth = root == null ? 1 : root.GetSourceProperty().listDepth + 1;

					if (PresenterOnCurrentTab(listPresenter) && listPresenter.hasQuery(queryMethodName, depth, true))
					{
						if (listPresenter != root)
						{
							BuildListPresenter(listPresenter, depth);
						}
					}
				}
			}
		}

		public void UIRefresh()
		{
			if (!IsLoaded)
			{
				return;
			}

			BuildListPresenters(null);

			// Collected after list building, so newly created item presenters are included.
			Presenter[] presenterChilds = transform.GetComponentsInChildren<Presenter>(true);

			//First, initialize any presenters
			foreach (Presenter item in presenterChilds)
			{
				if (PresenterOnCurrentTab(item))
				{
					// All initialisation runs in one pass before any presenter refreshes in the
					// second.
					if (item is MoreItemPresenter moreItemPresenter)
					{
						moreItemPresenter.InitItems();
					}

					if (item is ImageStackListPresenter imageStackListPresenter)
					{
						imageStackListPresenter.InitItems();
					}
				}
			}

			foreach (Presenter item in presenterChilds)
			{
				if (PresenterOnCurrentTab(item))
				{
					item.UIRefresh();
				}
			}

			if (tabHandler != null)
			{
				// The tab is shown after its presenters have been refreshed.
				tabHandler.ShowTab(currentTab);
			}
		}

		public virtual void OnLoaded(PresenterScreen screen)
		{
			IsLoaded = true;
			
			if (screen.type == Type.Screen)
			{
				LazyLoader.ResetLazyLoad();
			}

			UIRefresh();

			LazyLoader.StartLazyLoad(4);

			Debug.Log("[Load Time with UI Refresh]:" + (Time.realtimeSinceStartup - loadStartTime));

			// Collected again because UIRefresh may have created or destroyed item presenters
			// since Load.
			presenters = transform.GetComponentsInChildren<Presenter>(true);

			foreach (Presenter item in presenters)
			{
				UnityEngine.Events.UnityAction<PresenterScreen> displAction = item.GetScreenDisplayedAction();
				if (displAction != null)
				{
					EventDisplayed.AddListener(displAction);
				}
			}

			hasScreenDisplayed = true;

			hasScreenDisplayed = false;

			// Fires with both the caller's OnDisplayedCallback and the actions supplied by the
			// presenters.
			EventDisplayed?.Invoke(this);
			Debug.Log("-------------------------------------------- SCREEN LOADED ----------------------------");
		}

		public void OpenScreen(string screenName)
		{
			PresenterNavigator._OpenScreen(screenName);
		}

		public int GetActiveTab()
		{
			return currentTab;
		}

		public enum Type
		{
			Screen,
			Window,
			Modal
		}

		/// <summary>
		/// Payload for BeforeLoadScreen; listeners can set redirected.
		/// </summary>
		public class BeforeLoadState
		{
			public bool redirected = false;
		}

		void Update()
		{

		}
		bool hasScreenDisplayed = false;
	}

}

/*
 * Keeps one PresenterSourceModel for each query method of Query, shared through a static
 * singleton. On Awake, the first instance rebuilds the list from Query.GetQueries(). It keeps
 * priority and persistent from serialized entries with the same name and drops entries for queries
 * that no longer exist. Init then binds each model to its Query method by reflection. RunQuery
 * stores the returned IUIModel in the model, and the static getters read it back by query name,
 * following an index path into nested lists. Every static helper returns null, default or an empty
 * dictionary when there is no instance or no matching query.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Calrorio.DataConnection.Presenter
{
	[AddComponentMenu("Presenter/Main/Presenter Source Manager")]
	public class PresenterSourceManager : MonoBehaviour
	{
		public static PresenterSourceManager Instance;
		public PresenterSourceModels sources = new PresenterSourceModels();

		private void Awake()
		{
			// Later instances return here without registering, so the first manager to wake stays
			// the one used.
			if (Instance != null)
			{
				return;
			}

			Instance = this;
			// The sources are repaired before Init so that Init binds the rebuilt list.
			RepairSources();
			Init();
		}

		private void Start()
		{
		}

		void Init()
		{
			foreach (PresenterSourceModel sourceModel in sources.items)
			{
				sourceModel.Init();
			}
		}

		public static PresenterSourceModel GetSourceModel(string query)
		{
			if (Instance == null)
			{
				return null;
			}

			int index = Instance.sources.items.FindIndex(e => e.queryMethodName == query);

			if (index < 0)
			{
				return null;
			}

			return Instance.sources.items[index];
		}

		public static T GetSourceData<T>(string query, List<int> listIndex, string field)
		{
			if (Instance == null)
			{
				return default;
			}

			int index = Instance.sources.items.FindIndex(e => e.queryMethodName == query);

			if (index < 0)
			{
				return default;
			}

			return Instance.sources.items[index].GetPropertyValue<T>(listIndex, field);
		}

		public static List<IUIModel> GetSourceList(string query, List<int> listIndex)
		{
			if (Instance == null)
			{
				return null;
			}

			int index = Instance.sources.items.FindIndex(e => e.queryMethodName == query);

			if (index < 0)
			{
				return null;
			}

			return Instance.sources.items[index].GetList(listIndex);
		}

		public static void RunQuery(string query, Dictionary<string, System.Object> queryParams)
		{
			if (Instance == null)
			{
				return;
			}

			int index = Instance.sources.items.FindIndex(e => e.queryMethodName == query);

			if (index < 0)
			{
				return;
			}

			Instance.sources.items[index].RunQuery(queryParams);
		}

		private void RepairSources()
		{
			List<PresenterSourceModel> newSources = new List<PresenterSourceModel>();

			// Collect new queries
			List<string> queries = Query.GetQueries();

			foreach (string queryMethodName in queries)
			{
				newSources.Add(new PresenterSourceModel()
				{
					queryMethodName = queryMethodName
				});
			}

			// Copy from old queries
			foreach (PresenterSourceModel originalitem in sources.items)
			{
				int indexNewItem = newSources.FindIndex(e => e.queryMethodName == originalitem.queryMethodName);

				if (indexNewItem >= 0)
				{
					// Migrate old state to new state

					// Migrate priority from old state
					newSources[indexNewItem].priority = originalitem.priority;
					newSources[indexNewItem].persistent = originalitem.persistent;
				}
			}

			sources.items = newSources;
		}

		/// <summary>
		/// Returns a new empty dictionary when nothing is stored; otherwise it returns the stored
		/// lastParams object itself.
		/// </summary>
		public static Dictionary<string, System.Object> GetLastParam(string queryMethodName)
		{
			Dictionary<string, System.Object> defaPar = new Dictionary<string, object>();

			if (Instance == null)
			{
				return defaPar;
			}

			if (Instance.sources == null)
			{
				return defaPar;
			}

			if (Instance.sources.items == null)
			{
				return defaPar;
			}

			PresenterSourceModel foundItem = Instance.sources.items.Find(s => s.queryMethodName == queryMethodName);

			if (foundItem != null && foundItem.lastParams != null)
			{
				defaPar = foundItem.lastParams;
			}

			return defaPar;
		}
	}

	[System.Serializable]
	public class PresenterSourceModel
	{
		public string queryMethodName;
		public bool persistent;
		public Dictionary<string, System.Object> lastParams;
		private IUIModel data;
		private QueryMethodCallback queryMethod;

		public int priority = 10;

		public void Init()
		{
			// If Query has no public method with this name, queryMethod stays null, and RunQuery
			// then sets data to null.
			MethodInfo mi = typeof(Query).GetMethod(queryMethodName);

			if (mi != null)
			{
				// The method must be static and match QueryMethodCallback's signature, or
				// CreateDelegate throws.
				queryMethod = (QueryMethodCallback)mi.CreateDelegate(typeof(QueryMethodCallback));
			}
		}

		/// <summary>
		/// For persistent sources, keys from the previous run fill in the ones the new call leaves
		/// out. For example, last {page:2, filter:x} and new {page:3} give {page:3, filter:x}. Keys
		/// are added to the caller's dictionary, which is then stored as lastParams.
		/// </summary>
		public void RunQuery(Dictionary<string, System.Object> queryParams)
		{
			//An initial idea for persistenace was to give the param list from the
			//previous query if the new query doen't include it

			if (persistent)
			{
				if (lastParams != null)
				{
					foreach (KeyValuePair<string, System.Object> valueItem in lastParams)
					{
						if (queryParams == null)
						{
							queryParams = new Dictionary<string, object>();
							queryParams.Add(valueItem.Key, valueItem.Value);
						}
						else if (!queryParams.ContainsKey(valueItem.Key))
						{
							queryParams.Add(valueItem.Key, valueItem.Value);
						}
					}
				}

				lastParams = queryParams;
			}

			data = queryMethod?.Invoke(queryParams);
		}

		public T GetPropertyValue<T>(List<int> listIndex, string propertyName)
		{
			IUIModel dataRoot = GetUIModelFromList(listIndex);

			if (dataRoot != null)
			{
				return dataRoot.GetPropertyValue<T>(propertyName);
			}

			return default;
		}

		/// <summary>
		/// A null or empty path returns the root data; path [1,3] returns
		/// data.GetItems()[1].GetItems()[3].
		/// </summary>
		public IUIModel GetUIModelFromList(List<int> listIndex)
		{
			if (listIndex == null)
			{
				return data;
			}

			if (listIndex.Count < 1)
			{
				return data;
			}

			IUIModel dataRoot = data;

			for (int i = 0; i < listIndex.Count; i++)
			{
				if (dataRoot != null)
				{
					dataRoot = dataRoot.GetItems()[listIndex[i]];
				}
			}

			return dataRoot;
		}

		/// <summary>
		/// Unlike GetUIModelFromList, this returns the child list at the end of the path: an empty
		/// path gives the top-level items, and [1] gives data.GetItems()[1].GetItems().
		/// </summary>
		public List<IUIModel> GetList(List<int> listIndex)
		{
			List<IUIModel> dataRoot = data?.GetItems();

			for (int i = 0; i < listIndex.Count; i++)
			{
				if (dataRoot != null)
				{
					dataRoot = dataRoot[listIndex[i]].GetItems();
				}
			}

			return dataRoot;
		}


		public List<IUIModel> GetItems()
		{
			if (data?.GetItems() != null)
			{
				return data.GetItems();
			}

			return null;
		}

		/// <summary>
		/// The signature every bound Query method must have: query parameters in, IUIModel out.
		/// </summary>
		private delegate IUIModel QueryMethodCallback(Dictionary<string, System.Object> queryParams);
	}

	[System.Serializable]
	public class PresenterSourceModels
	{
		public List<PresenterSourceModel> items;
	}
}

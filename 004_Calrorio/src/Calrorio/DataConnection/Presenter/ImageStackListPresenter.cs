/*
 * Reveals the items of a linked ListPresenter in batches: InitItems shows the first showItemsFirst
 * items and deactivates the rest with refresh blocked on them and their nested presenters. Update
 * starts UpdateAsync every frame; the loading flag makes overlapping runs exit at once. While
 * hidden items remain, a run raises the visible count by loadMoreItemCount, refreshes newly
 * revealed items one per frame and rebuilds the content layout, and after the last batch one more
 * rebuild follows eight runs later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace Calrorio.DataConnection.Presenter {
	public class ImageStackListPresenter : Presenter {

		[PresenterProperty(PresenterPropertyAttribute.PropertyType.ListItem)]
		public PresenterPropertyProperty field;
		public RectTransform content;
		public ListPresenter listPresenter;
		public int showItemsFirst = 20;
		public int loadMoreItemCount = 10;
		private int visibleItemCount;
		private int allItemCount;
		private bool loading = false;
		private int delayedRebuild;

		public override void AddStateChangedAction() { }
		public override PresenterPropertyProperty GetSourceProperty() {
			return field;
		}

		protected override void UIRefreshDerived() {

		}
		public void InitItems() {
			StopAllCoroutines();
			loading = false;
			visibleItemCount = showItemsFirst;
			UpdatePreventUIRefresh();
		}
		/// <summary>
		/// allItemCount ends as the highest index seen, not a count, which is why UpdateAsync
		/// compares with &lt;=. Only items switching from blocked to allowed are returned, so
		/// visible items are not refreshed again. Example: 25 items give 24, so a visible count of
		/// 20 grows to 30, and 30 &lt;= 24 then stops further batches.
		/// </summary>
		private List<Presenter> UpdatePreventUIRefresh() {
			allItemCount = 0;
			List<Presenter> presenters = new List<Presenter>();
			int depth = listPresenter.GetSourceProperty().listDepth - 1;
			string query = listPresenter.GetSourceProperty().queryMethodName;
			foreach (ListItemPresenter child in listPresenter.childPresenters) {
				if (child.GetSourceProperty().queryMethodName != query) continue;
				if (child.listIndexes == null) continue;
				if (depth > child.listIndexes.Count - 1) continue;
				int index = child.listIndexes[depth];
				if (index > allItemCount) allItemCount = index;
				if (index >= visibleItemCount) {
					child.preventUIRefresh = true;
				}
				else {
					if (child.preventUIRefresh == true) {
						child.preventUIRefresh = false;
						presenters.Add(child);
					}
				}
				child.gameObject.SetActive(!child.preventUIRefresh);
				foreach (Presenter childPresenter in child.GetComponentsInChildren<Presenter>()) {
					childPresenter.preventUIRefresh = child.preventUIRefresh;
				}
			}
			return presenters;
		}
		private void Update() {
			StartCoroutine("UpdateAsync");
		}
		/// <summary>
		/// The check comes before loading is set, so the coroutines started on later frames end
		/// while one run is still yielding.
		/// </summary>
		private IEnumerator UpdateAsync() {
			if (loading) yield break;
			loading = true;
			if (visibleItemCount <= allItemCount) {
				visibleItemCount += loadMoreItemCount;
				List<Presenter> prs = UpdatePreventUIRefresh();
				if (prs.Count > 0) {
					foreach (Presenter presenter in prs) {
						yield return null;
						presenter.UIRefresh();
						foreach (Presenter pr in presenter.GetComponentsInChildren<Presenter>()) {
							pr.UIRefresh();
						}
					}
				}
				yield return null;
				if (content != null) LayoutRebuilder.ForceRebuildLayoutImmediate(content);
				// Counted down once per run that reaches the code below, so the final rebuild
				// happens eight such runs later.
				if (visibleItemCount >= allItemCount) delayedRebuild = 8;
			}
			if (delayedRebuild != 0 && delayedRebuild > 0) {
				delayedRebuild--;
				if (delayedRebuild == 0 && content != null) LayoutRebuilder.ForceRebuildLayoutImmediate(content);
			}
			loading = false;
		}
	}
}

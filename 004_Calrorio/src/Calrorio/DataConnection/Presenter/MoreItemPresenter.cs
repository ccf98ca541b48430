/*
 * Reveals the items of a linked ListPresenter page by page: InitItems shows the first
 * showItemsFirst items, and LoadMoreItem adds loadMoreItemCount more, refreshing only the newly
 * revealed ones. With content and scrollRect set, Update calls LoadMoreItem once scrolling nears
 * the end of the content, horizontally or vertically; with either unset, Update never loads and
 * moreButton visibility tracks whether hidden items remain. After each reveal this object moves to
 * the last sibling so it stays after the items, and a layout rebuild follows eight Update calls
 * later.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace Calrorio.DataConnection.Presenter {
    /// <summary>
    /// Rendezni kell a ListItemPresenter-ek után, hogy azok előbb egy érvényes értéket kapjanak a listIndexes-be
    /// </summary>
    public class MoreItemPresenter : Presenter {
        [PresenterProperty(PresenterPropertyAttribute.PropertyType.ListItem)]
        public PresenterPropertyProperty field;
        public ListPresenter listPresenter;
        public RectTransform scrollRect;
        public RectTransform content;
        public GameObject moreButton;
        public int showItemsFirst = 8;
        public int loadMoreItemCount = 4;
        public bool horizontal = true;
        /// <summary>
        /// -1 selects the default vertical rule; any other value is a pixel threshold for the space
        /// left below the viewport.
        /// </summary>
        public float verticalTolerance = -1f;
        private int visibleItemCount;
        private int allItemCount;
        private bool loading = false;
        private int delayedRebuild;

        public void Update() {
            if (!loading && content != null && scrollRect != null) {
                if (horizontal) {
                    // anchoredPosition.x turns negative as content scrolls left. Example: content
                    // 3000 wide in an 800 wide view loads more once scrolled past 3000 - 1200 =
                    // 1800.
                    if (content.anchoredPosition.x * -1f > ((content.sizeDelta.x - scrollRect.sizeDelta.x * 1.5f))) LoadMoreItem();
                }
                else {
                    if (verticalTolerance == -1f) {
                        // Example: content 2000 high in a 500 high view loads more once the offset
                        // passes 2000 - 700 = 1300.
                        if ((content.anchoredPosition.y + scrollRect.rect.height * 1.4f) > content.rect.height) LoadMoreItem();
                    }
                    else {
                        // Loads when the content left below the viewport's bottom is smaller than
                        // the tolerance.
                        if (content.rect.height - (scrollRect.rect.height + content.anchoredPosition.y) < verticalTolerance) LoadMoreItem();
                    }
                }
            }
            // Runs whether or not a load happened, counting the rebuild delay down once per frame.
            if (delayedRebuild != 0 && delayedRebuild > 0) {
                delayedRebuild--;
                if (delayedRebuild == 0 && content != null) {
                    LayoutRebuilder.ForceRebuildLayoutImmediate(content);
                }
            }
        }

        public override void AddStateChangedAction() { }
        public override PresenterPropertyProperty GetSourceProperty() {
            return field;
        }

        protected override void UIRefreshDerived() {

        }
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
                // Holds the highest index plus one (the item count), so the button stays on while
                // visibleItemCount is below it.
                if (index + 1 > allItemCount) allItemCount = index + 1;
                // Items past the visible count are deactivated with refresh blocked; only items
                // switching back are returned, so shown items are not refreshed twice.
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
        public void InitItems() {
            visibleItemCount = showItemsFirst;
            UpdatePreventUIRefresh();
            // Example: showItemsFirst 8 and 10 items give allItemCount 10, so the button is turned
            // on.
            ButtonSetActive(visibleItemCount < allItemCount);
            transform.SetAsLastSibling();
        }
        /// <summary>
        /// Only acts when content or scrollRect is unset, that is when Update's scroll-based
        /// loading is off.
        /// </summary>
        private void ButtonSetActive(bool active) {
            if (content == null || scrollRect == null) {
                if (moreButton != null) {
                    moreButton.SetActive(active);
                }
            }
        }
        public void LoadMoreItem() {
            loading = true;
            visibleItemCount += loadMoreItemCount;
            List<Presenter> prs = UpdatePreventUIRefresh();
            // When no item was newly revealed, the button, sibling order and rebuild delay stay as
            // they were.
            if (prs.Count > 0) {
                foreach (Presenter presenter in prs) {
                    presenter.UIRefresh();
                    foreach (Presenter pr in presenter.GetComponentsInChildren<Presenter>()) {
                        pr.UIRefresh();
                    }
                }
                ButtonSetActive(visibleItemCount < allItemCount);
                transform.SetAsLastSibling();
                delayedRebuild = 8;
            }
            loading = false;

        }
    }
}

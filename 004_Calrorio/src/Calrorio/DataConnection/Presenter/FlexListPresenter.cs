/*
 * Lays out a list's items as a masonry of equal-width columns and binds child presenters only to a
 * window of items around the scroll position, reusing the rest. GeneratePlaces must run first: it
 * measures every item, stores one Place per item, sizes this RectTransform to the tallest column
 * and sets realSize, which Update checks before doing anything. Each frame Update turns the scroll
 * position into an index window, keeps child presenters already inside it, and rebinds the others
 * to the missing indexes by rewriting their listIndexes and refreshing them. The viewport's
 * world-space center is kept in the static Center, shared by all instances.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

namespace Calrorio.DataConnection.Presenter {
    /// <summary>
    /// Ezt a presentert egy dinamikus gridbe generált UI-khoz lehet rátenni
    /// A dinamikusan generálódó grid-eknél a fix grid vertical layoutos és gridos verziója nem működik úgy ahogy kéne, ezért más megoldást kell találni.
    /// Azt nem vettem észre hogy lista elemei minden frissítés után önmaguktól igazodtak volna, de a grid ezt mindig megcsinálta.
    /// Ez a lista meg a belerakott minden elemet vízszintes vagy függőleges irányba úgy igazít ahogy kell, és utána csak azokat az elemeket rajzolja ki ami éppen látszik (a scrollScreenben)
    /// </summary>
    [AddComponentMenu("Presenter/Flex List Presenter")]
    public class FlexListPresenter : ListPresenter {
        /// <summary>
        /// Number of items laid out by the last GeneratePlaces call; Update does nothing while it
        /// is zero or less.
        /// </summary>
        public int realSize = 0;
        /// <summary>
        /// Its rect width decides how many columns fit, and its sizeDelta.x becomes this object's
        /// width.
        /// </summary>
        public RectTransform content = null;
        public RectTransform viewport = null;
        /// <summary>
        /// Read every Update while realSize is positive, and reset to the top when a different
        /// instance laid out last.
        /// </summary>
        public ScrollRect scrollRect = null;
        private float fullHeight = 0f;
        /// <summary>
        /// Upper bound on how many consecutive indexes Update keeps bound to presenters at once.
        /// </summary>
        public int maxItems = 30;
        /// <summary>
        /// One entry per laid-out item, in list order, so places[i] belongs to list index i.
        /// </summary>
        private List<Place> places = new List<Place>();
        /// <summary>
        /// Shared across instances, so the scroll jumps to the top only when a different list is
        /// laid out, not when the same one is laid out again.
        /// </summary>
        private static FlexListPresenter lastFlex = null;
        /// <summary>
        /// Filled by the first SetCenter call of any instance and not replaced afterwards.
        /// </summary>
        public static Vector2? Center { get; private set; }
        /// <summary>
        /// UIPresenter által hívott callback. Elkülöníti a visible/invisible elemeket, és kiszámolja a teljes méretet.
        /// </summary>
        /// <param name="uIModelList">UI elem listája</param>
        public void GeneratePlaces(List<IUIModel> uIModelList) {
            // Set before the early returns; the zero-width and zero-column cases below reset it to
            // 0, which turns Update off, and an empty list leaves it at 0 as well.
            realSize = uIModelList.Count;
            this.places.Clear();
            fullHeight = 0;
            float columnWidth = 0;
            float columnPadding = 0f;
            float[] cols = new float[0];
            for (int i = 0; i < realSize; i++) {
                Place place = new Place();
                float itemWidth = uIModelList[i].GetPropertyValue<float>("customCoverWidth");
                float itemHeight = uIModelList[i].GetPropertyValue<float>("customCoverHeight");
                // The first item's width fixes the column width for the whole list; later items
                // keep their own size but are placed on this grid. Example: content width 1000 and
                // item width 300 give 3 columns and padding (1000 - 900) / 4 = 25, so the columns
                // start at x 25, 350 and 675.
                if (i == 0) {
                    columnWidth = itemWidth;
                    if (columnWidth < 0.1f) { realSize = 0; return; }
                    int columns = Mathf.FloorToInt(content.rect.width / columnWidth);
                    columnPadding = (content.rect.width - columnWidth * columns) / (float)(columns + 1);
                    if (columns <= 0) { realSize = 0; return; }
                    cols = new float[columns];
                    for (int k = 0; k < columns; ++k) {
                        cols[k] = 0;
                    }
                }
                // Each item goes to the currently shortest column, which keeps the column heights
                // balanced.
                int smallestColumn = SelectSmallestColumn(cols);
                place.position = new Vector2(columnWidth * smallestColumn + columnPadding * (smallestColumn + 1), cols[smallestColumn]);
                place.size = new Vector2(itemWidth, itemHeight);
                place.visible = false;
                // Items stack with no vertical gap: the column grows by exactly the item height.
                cols[smallestColumn] += itemHeight;
                this.places.Add(place);
            }
            // The tallest column is the scrollable height; with no items it stays 0.
            fullHeight = CalculateFullHeight(cols);
            // Runs after the loop because the relative center needs the final full height.
            foreach (Place place in this.places) {
                place.SetCenterYRelative(fullHeight);
            }
            // Positions are measured downward from the top, so this height must cover the tallest
            // column for the last items to be reachable.
            GetComponent<RectTransform>().sizeDelta = new Vector2(content.sizeDelta.x, fullHeight);
            if (scrollRect != null && lastFlex != this) scrollRect.verticalNormalizedPosition = 1f;
            lastFlex = this;

            // Called on every layout, but only the first call across all instances fills Center.
            SetCenter();
        }

        public void ScrollToTop() {
            if (scrollRect != null) scrollRect.verticalNormalizedPosition = 1f;
        }
        /// <summary>
        /// ScrollScreeenenként hívódik meg, és ez dönti el hogy melyik elem látszódjon, melyik ne.
        /// </summary>
        private void Update() {
            if (realSize <= 0) {
                return;
            }
            // v of 1 is the top and 0 the bottom, so the first item is estimated from the scrolled
            // fraction, treating items as evenly spread over the height. Example: 100 items at v
            // 0.75 give index 25, and v 0 gives 100, which the next line caps to 99.
            float v = scrollRect.verticalNormalizedPosition;
            v = Mathf.Clamp01(v);
            int firstItem = Mathf.RoundToInt((1f - v) * realSize);
            if (firstItem >= realSize) firstItem = realSize - 1;

            // The window grows outward from firstItem, upward on odd steps and downward on even
            // ones, switching sides when one side hits a list end, until it spans maxItems indexes
            // or the whole list. Example: firstItem 25 and maxItems 30 give 15 steps up and 14
            // down, so indexes 11 to 40.
            int downField = firstItem;
            int upField = firstItem;
            for (int i = 1; i < this.maxItems; ++i) {
                if (i % 2 == 0) {
                    if (downField > 0) {
                        downField--;
                    }
                    else if (upField < realSize - 1) {
                        upField++;
                    }
                }
                else {
                    if (upField < realSize - 1) {
                        upField++;
                    }
                    else if (downField > 0) {
                        downField--;
                    }
                }
            }
            int index = downField;

            // Position inside listIndexes that holds this list's item index; the entries before it
            // belong to enclosing lists.
            int depth = this.GetSourceProperty().listDepth - 1;
            List<int> childIndexes = new List<int>();

            // Presenters already showing an index inside the window keep it and are only moved;
            // all others go to a pool for reuse.
            List<ListItemPresenter> cachedPresenters = new List<ListItemPresenter>();
            foreach (ListItemPresenter presenter in this.childPresenters) {
                int listIndex = presenter.listIndexes[depth];
                if (listIndex >= downField && listIndex <= upField) {
                    Place place = this.places[listIndex];
                    childIndexes.Add(listIndex);
                    // Place y grows downward from the top while anchored y grows upward, hence the
                    // negation.
                    presenter.GetComponent<RectTransform>().anchoredPosition = new Vector2(place.position.x, -1f * place.position.y);
                }
                else {
                    cachedPresenters.Add(presenter);
                }
            }
            // The loop counter only caps the iterations; index walks the window, skipping indexes
            // already shown, and the loop ends once it passes upField. Each filled index takes one
            // pooled presenter, so the pool must hold one for every unfilled index.
            for (int i = downField; i <= upField; ++i) {
                while (childIndexes.Contains(index)) {
                    index++;
                }
                if (index > upField) break;
                ListItemPresenter presenter = cachedPresenters[0];
                cachedPresenters.RemoveAt(0);
                List<Presenter> componentsOfPresenter = presenter.GetComponentsInChildren<Presenter>(true).ToList();

                // Makes sure the item's own presenter is rebound too, putting it at the front if
                // it had to be added.
                if (!componentsOfPresenter.Contains(presenter))
                    componentsOfPresenter.Insert(0, presenter);
                foreach (Presenter prs in componentsOfPresenter) {
                    
                    // Only presenters on the current tab that query this list at this depth are
                    // rebound; their indexes become a copy of this list's own indexes followed by
                    // the new item index, so this list's indexes stay unchanged.
                    if (screen.PresenterOnCurrentTab(prs) && prs.hasQuery(GetSourceProperty().queryMethodName, depth, false)) {
                        prs.listIndexes = listIndexes.GetRange(0, listIndexes.Count);
                        prs.listIndexes.Add(index);
                    }
                }
                Place place = this.places[index];
                presenter.GetComponent<RectTransform>().anchoredPosition = new Vector2(place.position.x, -1f * place.position.y);
                // Refresh runs after all indexes are rewritten and the item is moved, so nested
                // presenters read data for the new index.
                foreach (Presenter prs in componentsOfPresenter) {
                    if (screen.PresenterOnCurrentTab(prs) && prs.hasQuery(GetSourceProperty().queryMethodName, depth, false)) {
                        prs.UIRefresh();
                    }
                }
                // After each rebound item, the lazy loader is told to move to its next entry.
                if (LazyLoader.Instance != null) {
                    LazyLoader.Instance.lazyLoadItems.OrderBy(e => e.priority);
                    LazyLoader.Instance.NextLazyLoad();
                }
                index++;
            }
        }
        /// <summary>
        /// Strict comparison sends ties to the leftmost column, so equal columns fill from left to
        /// right.
        /// </summary>
        private int SelectSmallestColumn(float[] cols) {
            int min = 0;
            for (int i = 0; i < cols.Length; ++i) {
                if (cols[i] < cols[min]) {
                    min = i;
                }
            }
            return min;
        }
        /// <summary>
        /// Returns the largest column height, or 0 when there are no columns.
        /// </summary>
        private float CalculateFullHeight(float[] cols) {
            float height = 0;
            for (int i = 0; i < cols.Length; ++i) {
                if (cols[i] > height) height = cols[i];
            }
            return height;
        }

        /// <summary>
        /// Corners 0 and 2 from GetWorldCorners are bottom-left and top-right, so their midpoint is
        /// the viewport's world center; z is dropped when stored. The log line runs on every call.
        /// </summary>
        public void SetCenter() {
            Vector3[] viewportWorldToCorner = new Vector3[4];
            viewport.GetComponent<RectTransform>().GetWorldCorners(viewportWorldToCorner);

            if (Center == null) Center = new Vector3(viewportWorldToCorner[0].x + ((viewportWorldToCorner[2].x - viewportWorldToCorner[0].x) / 2f), viewportWorldToCorner[0].y + ((viewportWorldToCorner[2].y - viewportWorldToCorner[0].y) / 2f));

            Debug.Log("FlexListPresenter Center: " + Center?.x + ", " + Center?.y);
        }

        /// <summary>
        /// Layout result for one item: position holds x from the left edge and y downward from the
        /// top of the list, and size holds the item's own width and height.
        /// </summary>
        public class Place {
            public Vector2 position;
            public Vector2 size;
            public float centerYRelative;
            public bool visible;
            public void SetCenterYRelative(float fullHeight) {
                // Fraction of the full height at which the item's vertical center lies. Example: y
                // 200, height 100 and full height 1000 give 0.25.
                this.centerYRelative = (this.position.y + this.size.y / 2f) / fullHeight;
            }
        }


    }
}

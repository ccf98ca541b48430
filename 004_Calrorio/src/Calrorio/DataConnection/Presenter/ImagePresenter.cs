/*
 * Shows a remote picture in a child image created on demand, with an optional loader instance
 * while it downloads. Each refresh first cancels and dequeues any pending request, then reads a
 * DynamicImage; a URL equal to the last loaded one just reshows the existing picture, while a new
 * one resets the child image and builds a Davinci request with callbacks. The request is not run
 * here but added to the LazyLoader queue with a priority built from the list position. Success
 * records loadedImageUrl so the next refresh with the same URL skips the download, and both
 * success and error advance the lazy queue.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio.DataConnection.Presenter {
    /// <summary>
    /// Ez a UI-n egy képet tudunk megjeleníteni. Csak DynamicImage típusú modellel lehet tölteni.
    /// </summary>
    [AddComponentMenu("Presenter/Image Presenter")]
    public class ImagePresenter : Presenter {
    

        [PresenterProperty(PresenterPropertyAttribute.PropertyType.Image)]
        public PresenterPropertyProperty imageField;
        public GameObject loaderPrefab;
        public Material displayMaterial;
        private GameObject displayImage;
        private GameObject loaderImage;
        private DynamicImage dImage;
        public float fadeTime = 2f;
        public bool preserveAspect = true;
        /// <summary>
        /// URL of the last texture that finished loading; empty means no picture counts as loaded.
        /// </summary>
        public string loadedImageUrl = "";
        /// <summary>
        /// Non-null only while a request is queued or running; cleared on texture load, on error
        /// and on cancellation.
        /// </summary>
        public Davinci davinciQuerypart { get; private set; }

        public override PresenterPropertyProperty GetSourceProperty() {
            return imageField;
        }

        public override void AddStateChangedAction() { }

        /// <summary>
        /// Removes the queued entry so the lazy loader no longer holds it, then stops the request.
        /// </summary>
        private void OnDestroy() {
            if (this.davinciQuerypart != null) {
                this.loadedImageUrl = "";
                LazyLoader.Instance.lazyLoadItems.RemoveAll(li => li.davinci == this.davinciQuerypart);
                this.davinciQuerypart.Stop();
                this.davinciQuerypart = null;
            }
        }
        protected override void UIRefreshDerived() {

            bool download = true;
            // Cancelling also clears loadedImageUrl, so an interrupted download is never taken for
            // a finished one and the same URL is requested again below.
            if (this.davinciQuerypart != null) {
                this.loadedImageUrl = "";
                LazyLoader.Instance.lazyLoadItems.RemoveAll(li => li.davinci == this.davinciQuerypart);
                this.davinciQuerypart.Stop();
                this.davinciQuerypart = null;
            }
            dImage = GetPropertyValue<DynamicImage>();
            // Same URL as the finished download: the existing picture is shown again without a new
            // request.
            if (dImage != null && this.dImage.url != null && this.dImage.url != "" && this.loadedImageUrl == this.dImage.url) {
                GOSetActive(displayImage, true);
                download = false;
                return;
            }
            else {
                // Covers null images and empty URLs too: both child objects are hidden and, for
                // those cases, nothing is requested.
                GOSetActive(displayImage, false);
                GOSetActive(loaderImage, false);
            }
            if (dImage != null && download && dImage.url != "") {
                // Resetting the child image makes it transparent, inactive and spriteless, so the
                // old picture disappears until the new texture arrives.
                CreateDisplayImage();
                CreateLoader();
                this.davinciQuerypart = Davinci
                    .get()
                    .load(dImage.url);
                // When the download starts, the child image becomes opaque and the loader is
                // shown.
                this.davinciQuerypart = this.davinciQuerypart.withStartAction(() => {
                    displayImage.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
                    GOSetActive(loaderImage, true);
                });
                this.davinciQuerypart = this.davinciQuerypart.withDownloadedAction(() => {
                });
                // Recording the URL here is what lets a later refresh with the same image skip
                // downloading.
                this.davinciQuerypart = this.davinciQuerypart.withTextureLoadedAction(() => {
                    GOSetActive(displayImage, true);
                    GOSetActive(loaderImage, false);
                    this.loadedImageUrl = dImage.url;
                    this.davinciQuerypart = null;
                    if (LazyLoader.Instance != null) LazyLoader.Instance.NextLazyLoad();
                });
                // Failure advances the lazy queue as success does, and clears the URL so a later
                // refresh tries again.
                this.davinciQuerypart = this.davinciQuerypart.withErrorAction((string e) => {
                    if (LazyLoader.Instance != null) LazyLoader.Instance.NextLazyLoad();
                    loadedImageUrl = "";
                    this.davinciQuerypart = null;
                    GOSetActive(loaderImage, false);
					GOSetActive(displayImage, false);
                });
                this.davinciQuerypart = this.davinciQuerypart.withLoadedAction(() => {
                    if (displayMaterial != null) {
                        displayImage.GetComponent<Image>().material = displayMaterial;
                    }
                });
                // This presenter's own Image serves as the placeholder while loading.
                this.davinciQuerypart = this.davinciQuerypart.setLoadingPlaceholder(GetComponent<Image>());
                this.davinciQuerypart = this.davinciQuerypart.setFadeTime(fadeTime);
                this.davinciQuerypart = this.davinciQuerypart.into(displayImage.GetComponent<Image>());
                // Priority is listDepth times 1000 plus the last list index within that depth, or
                // 0 without indexes. Example: listDepth 2 and listIndexes [3, 7] give 2007.
                int priority = imageField.listDepth * 1000;
                int listIndex = 0;
                if (listIndexes != null) for(int i=0;i< imageField.listDepth; ++i) {
                    if(i<listIndexes.Count) listIndex = listIndexes[i];
                }
                priority += listIndex;
                // Queues the configured request; nothing in this method starts it.
                LazyLoader.Instance.lazyLoadItems.Add(new LazyLoadItem() { davinci = this.davinciQuerypart, priority = priority});
            }
        }
        /// <summary>
        /// Creates the child image once and reuses it; each call stretches it over the parent with
        /// zero offsets and leaves it transparent and inactive.
        /// </summary>
        private void CreateDisplayImage() {
            if (displayImage == null) {
                displayImage = new GameObject("DisplayImage");
                displayImage.transform.parent = transform;
                displayImage.AddComponent<Image>();
                if (displayImage.GetComponent<RectTransform>() == null) displayImage.AddComponent<RectTransform>();
                displayImage.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
            }
            RectTransform rectTransform = displayImage.GetComponent<RectTransform>();
            rectTransform.localPosition = new Vector3(0f, 0f, 0f);
            rectTransform.sizeDelta = new Vector3(0f, 0f);
            rectTransform.anchorMin = new Vector2(0, 0);
            rectTransform.anchorMax = new Vector2(1, 1);
            rectTransform.pivot = new Vector2(0.5f, 0.5f);
            rectTransform.anchoredPosition3D = new Vector3(0f, 0f, 0f);
            rectTransform.localScale = new Vector3(1f, 1f, 1f);
            Image image = displayImage.GetComponent<Image>();
            if (image != null) {
                image.preserveAspect = preserveAspect;
                image.sprite = null;
                image.color = new Color(1f, 1f, 1f, 0f);
            }
            displayImage.SetActive(false);
        }
        /// <summary>
        /// Does nothing without a prefab; otherwise instantiates one loader child, stretched over
        /// the parent, scaled to 30 percent and active.
        /// </summary>
        private void CreateLoader() {
            if (loaderPrefab != null) {
                if (loaderImage == null) {
                    loaderImage = Instantiate(loaderPrefab, transform);
                    if (loaderImage.GetComponent<RectTransform>() == null) loaderImage.AddComponent<RectTransform>();

                }
                RectTransform rectTransform = loaderImage.GetComponent<RectTransform>();
                rectTransform.localPosition = new Vector3(0f, 0f, 0f);
                rectTransform.sizeDelta = new Vector3(0f, 0f);
                rectTransform.anchorMin = new Vector2(0, 0);
                rectTransform.anchorMax = new Vector2(1, 1);
                rectTransform.pivot = new Vector2(0.5f, 0.5f);
                rectTransform.anchoredPosition3D = new Vector3(0f, 0f, 0f);
                rectTransform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
                loaderImage.SetActive(true);
			}
        }
		/// <summary>
		/// Null-safe, since the loader never exists without a prefab and the display image only
		/// after the first download.
		/// </summary>
		private void GOSetActive(GameObject go, bool active) {
			if (go != null) go.SetActive(active);
		}
    }
}

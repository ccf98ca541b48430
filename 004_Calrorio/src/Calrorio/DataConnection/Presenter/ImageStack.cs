/*
 * Decides which image URLs get loaded, in what order, and when the finished images are shown, for
 * the ImageStackPresenters that register with it. It keeps a single active instance, with one
 * ImageStackItem per distinct URL in stackItems. Every sixth frame CheckLoads rebuilds that list
 * from the presenters, nearest first, capped at maxStackItem. It unloads items that are no longer
 * wanted and starts new loads while the in-progress count allows. Every half second DisplayLoads
 * hands finished sprites to their presenters in batches. The static filePath set in Awake is the
 * cache directory that ImageStackItem reads and writes.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.IO;

namespace Calrorio.DataConnection.Presenter
{
    public class ImageStack : MonoBehaviour
    {
        public static ImageStack Instance { get; private set; } = null;
        /// <summary>
        /// Set only by the first SetCenterAndHeight call that finds it null and kept after that,
        /// while Height is recomputed on every call.
        /// </summary>
        public static Vector2? Center { get; private set; } = null;
        public static float Height { get; private set; } = float.MaxValue;
        /// <summary>
        /// Ends with a separator so ImageStackItem builds cache paths by appending its hash; it
        /// stays unset until a surviving instance has run Awake.
        /// </summary>
        public static string filePath { get; private set; }

        private static List<ImageStackItem> stackItems = new List<ImageStackItem>();
        private static List<ImageStackPresenter> imageStackPresenters = new List<ImageStackPresenter>();

        /// <summary>
        /// Checked in CheckLoads before each unstarted item is loaded: starting stops once the
        /// in-progress count exceeds this value.
        /// </summary>
        public int maxThreadCount = 8;
        /// <summary>
        /// Caps the distinct URLs kept in one CheckLoads pass; a presenter whose URL would add an
        /// item beyond the cap gets no item that pass.
        /// </summary>
        public int maxStackItem = 40;
        public float displayDistance = 1.5f;

        private float lastRefresh;
        private int frameCount;

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            if (Instance != this)
            {
                // Only this component is destroyed, not its GameObject, and the early return keeps
                // a duplicate from resetting filePath.
                Destroy(this);
                return;
            }
            filePath = Path.Combine(Application.persistentDataPath, "imageStack") + "/";
        }

        private void Start()
        {
            SetCenterAndHeight();
        }

        public void Load(string url, ImageStackPresenter target)
        {
            // Moves the existing item for this URL to the front of the list, or creates one there,
            // so this path never adds a second item for the same URL.
            ImageStackItem item = stackItems.Find(s => s.Url == url);
            if (item == null)
            {
                item = ImageStackItem.GetNew(transform);
                item.SetUrl(url);
            }
            else
            {
                int index = stackItems.FindIndex(s => s.Url == url);
                stackItems.RemoveAt(index);
            }
            stackItems.Insert(0, item);
            item.AddTargetImage(target);
        }

        public static void AddPresenter(ImageStackPresenter imageStackPresenter)
        {
            if (!imageStackPresenters.Contains(imageStackPresenter))
            {
                imageStackPresenters.Add(imageStackPresenter);
            }
        }

        public static void RemovePresenter(ImageStackPresenter imageStackPresenter)
        {
            imageStackPresenters.RemoveAll(a => a == imageStackPresenter);
        }

        public void SetCenterAndHeight()
        {
            Vector3[] v = new Vector3[4];
            GetComponent<RectTransform>().GetWorldCorners(v);
            if (Center == null)
            {
                // Uses the midpoint of world corners 0 and 2 from GetWorldCorners, the bottom-left
                // and top-right corners: corners (0,0) and (4,2) give Center (2,1) and Height 2.
                Center = new Vector3(v[0].x + (v[2].x - v[0].x) / 2f, v[0].y + (v[2].y - v[0].y) / 2f, 0);
            }
            Height = v[2].y - v[0].y;

            for (int i = 0; i < 4; i++)
            {
                Debug.Log("ImageStack Center [" + i + "]: " + v[i].x + ", " + v[i].y + ", " + v[i].z);
            }
            Debug.Log("ImageStack Center: " + Center?.x + ", " + Center?.y);
        }

        private void Update()
        {
            frameCount++;
            CheckLoads();
            DisplayLoads();
        }

        private void CheckLoads()
        {
            // Runs on frames 6, 12, 18 and so on, because Update increments frameCount before
            // calling this.
            if (frameCount % 6 != 0)
            {
                return;
            }

            List<ImageStackItem> targetItems = new List<ImageStackItem>();
            foreach (ImageStackPresenter presenter in imageStackPresenters.OrderBy(p => p.Distance))
            {
                // A presenter with no image or URL is skipped; presenters after it are still
                // visited.
                if (presenter.dImage == null)
                {
                    continue;
                }
                if (string.IsNullOrEmpty(presenter.dImage.url))
                {
                    continue;
                }

                string url = presenter.dImage.url;

                // A URL already taken this pass just gains another presenter and does not count
                // toward maxStackItem, so ten presenters sharing one URL use a single slot.
                int addedTargetItemIndex = targetItems.FindIndex(s => s.Url == url);
                if (addedTargetItemIndex == -1)
                {
                    int targetItemIndex = stackItems.FindIndex(s => s.Url == url);
                    if (targetItemIndex == -1)
                    {
                        // A URL not yet in stackItems gets a new item, created as a child of this
                        // transform, only while the cap has room.
                        if (targetItems.Count < maxStackItem)
                        {
                            var newItem = ImageStackItem.GetNew(transform);
                            newItem.SetUrl(url);
                            newItem.AddTargetImage(presenter);
                            targetItems.Add(newItem);
                        }
                    }
                    else
                    {
                        if (targetItems.Count < maxStackItem)
                        {
                            stackItems[targetItemIndex].AddTargetImage(presenter);
                            targetItems.Add(stackItems[targetItemIndex]);
                        }
                    }
                }
                else
                {
                    targetItems[addedTargetItemIndex].AddTargetImage(presenter);
                }
            }

            // Items left out of this pass are unloaded before the list is replaced, so each URL
            // still in use keeps its existing item and loading state.
            foreach (ImageStackItem targetItem in stackItems)
            {
                if (!targetItems.Contains(targetItem))
                {
                    targetItem.UnLoad();
                }
            }
            stackItems.Clear();
            stackItems.AddRange(targetItems);

            int loadingItems = 0;
            foreach (ImageStackItem targetItem in stackItems)
            {
                if (targetItem.Started && !targetItem.Error && !targetItem.Loaded) loadingItems++;
            }
            foreach (ImageStackItem targetItem in stackItems)
            {
                // With maxThreadCount 8 and 3 items already loading, unstarted items are started
                // until the count reaches 9, and the next iteration returns.
                if (loadingItems > maxThreadCount) return;
                if (!targetItem.Started)
                {
                    targetItem.Load();
                    loadingItems++;
                }
            }
        }

        private void DisplayLoads()
        {
            // Uses realtimeSinceStartup, so the half-second throttle does not depend on
            // Time.timeScale.
            if (Time.realtimeSinceStartup - lastRefresh < .5f)
            {
                return;
            }
            lastRefresh = Time.realtimeSinceStartup;

            int loadedTargets = 0;
            int loadingTargets = 0;

            foreach (ImageStackItem targetItem in stackItems)
            {
                loadedTargets += targetItem.GetLoadedTargetCount();
                loadingTargets += targetItem.GetLoadingTargetCount();
            }

            // Swaps sprites in batches: with 4 targets ready and 2 still loading it waits, but
            // once nothing is loading, or 10 or more are ready, every loaded item applies its
            // sprite.
            if (loadedTargets >= 10 || loadingTargets == 0)
            {
                foreach (ImageStackItem item in stackItems)
                {
                    item.ApplyLoadedTextures();
                }
            }
        }
    }
}

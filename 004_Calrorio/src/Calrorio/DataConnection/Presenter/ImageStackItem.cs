/*
 * Holds one image URL and the presenters waiting for it, loads the image once, and passes the
 * result to those presenters. Load reads the cached file at ImageStack.filePath plus UniqueHash.
 * If that file is missing, it first downloads the file and writes it there. The Started, Error and
 * Loaded flags it sets are what ImageStack reads to limit concurrent loads and batch display.
 * ApplyLoadedTextures gives the sprite to the pending presenters. UnLoad frees the texture, hides
 * and detaches every presenter ever added, and destroys the item's GameObject shortly afterwards.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.IO;

namespace Calrorio.DataConnection.Presenter
{
    public class ImageStackItem : MonoBehaviour
    {
        public string Url { get; private set; } = "";

        public string UniqueHash { get; private set; } = "";

        public bool Started { get; private set; } = false;

        public bool Error { get; private set; } = false;

        public bool Loaded { get; private set; } = false;

        /// <summary>
        /// Presenters still waiting for the sprite; it is emptied by ApplyLoadedTextures, while
        /// targetsAdded keeps every presenter so UnLoad can detach them all.
        /// </summary>
        private List<ImageStackPresenter> targetsToLoad = new List<ImageStackPresenter>();
        private List<ImageStackPresenter> targetsAdded = new List<ImageStackPresenter>();

        private Sprite sprite;


        public static ImageStackItem GetNew(Transform parent)
        {
            var obj = new GameObject("ImageStackItem");
            ImageStackItem item = obj.AddComponent<ImageStackItem>();
            item.transform.SetParent(parent);
            return item;
        }

        public void SetUrl(string url)
        {
            Url = url;
            // The derived value names the cache file, so items with the same URL share one file on
            // disk; SetUrl must run before Load, which returns early on an empty Url.
            UniqueHash = Davinci.CreateMD5(Url);
        }

        public void AddTargetImage(ImageStackPresenter target)
        {
            if (target == null) return;
            // ImageStack calls this for the same presenter on every pass, and this return keeps an
            // already-served presenter from being queued again.
            if (target.imageStackItem == this) return;
            target.imageStackItem = this;

            if (!targetsAdded.Contains(target))
            {
                targetsAdded.Add(target);
            }

            if (!targetsToLoad.Contains(target))
            {
                targetsToLoad.Add(target);
            }
        }

        public void Load()
        {
            if (string.IsNullOrEmpty(Url)) return;
            if (Started) return;
            if (!Directory.Exists(ImageStack.filePath))
            {
                Directory.CreateDirectory(ImageStack.filePath);
            }
            // Set before any coroutine starts, so a repeated Load call returns at the check above
            // instead of starting a second download.
            Started = true;

            if (File.Exists(ImageStack.filePath + UniqueHash))
            {
                StopAllCoroutines();
                StartCoroutine("LoadFile");
                return;
            }
            StopAllCoroutines();
            StartCoroutine("Downloader");
        }

        private IEnumerator Downloader()
        {
            yield return null;
            var www = new WWW(Url);
            while (!www.isDone)
            {
                // An error seen while the request is still running ends the coroutine with Error
                // set, and LoadFile is never started.
                if (www.error != null)
                {
                    Error = true;
                    yield break;
                }
                yield return null;
            }
            // The bytes are written only without an error; LoadFile still runs, and if no file was
            // written it sets Error.
            if (www.error == null)
            {
                File.WriteAllBytes(ImageStack.filePath + UniqueHash, www.bytes);
            }
            www.Dispose();
            StopAllCoroutines();
            StartCoroutine("LoadFile");
        }

        private IEnumerator LoadFile()
        {
            yield return null;
            Texture2D texture = null;

            if (File.Exists(ImageStack.filePath + UniqueHash))
            {
                // The cached bytes are read back through a file URL, so downloaded and previously
                // cached images decode along the same path.
                string url = "file://" + ImageStack.filePath + UniqueHash;
                UnityWebRequest request = UnityWebRequestTexture.GetTexture(url);
                yield return request.SendWebRequest();
                if (!(request.isNetworkError || request.isHttpError))
                {
                    texture = DownloadHandlerTexture.GetContent(request);
                }
            }

            yield return null;
            if (texture != null)
            {
                texture.wrapMode = TextureWrapMode.Clamp;
                texture.Apply();

                //setting sprite from loaded cache texture here
                sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(.5f, .5f));

                yield return null;
                // Loaded becomes true a frame after the sprite exists, and only then do the count
                // methods and ApplyLoadedTextures treat the item as finished.
                Loaded = true;
            }
            else
            {
                Error = true;
            }
        }

        public void ApplyLoadedTextures()
        {
            if (!Loaded) return;
            foreach (ImageStackPresenter target in targetsToLoad)
            {
                if (target != null)
                {
                    if (target.image != null)
                    {
                        if (target.image.sprite != sprite)
                        {
                            target.image.sprite = sprite;
                        }
                        Color c = target.image.color;
                        c.a = 1f;
                        target.image.color = c;
                    }
                }
            }
            // Clearing the list means each presenter receives the sprite once per queuing, and
            // GetLoadedTargetCount drops to zero for this item.
            targetsToLoad.Clear();
        }

        public int GetLoadedTargetCount()
        {
            if (!Loaded) return 0;
            return targetsToLoad.Count;
        }

        public int GetLoadingTargetCount()
        {
            if (!Started) return 0;
            if (Loaded || Error) return 0;
            // Counts waiting presenters only while a load is in progress, and not once it has
            // finished or failed.
            return targetsToLoad.Count;
        }

        public void UnLoad()
        {
            StopAllCoroutines();
            if (sprite != null)
            {
                if (sprite.texture != null)
                {
                    Destroy(sprite.texture);
                }
            }

            foreach (ImageStackPresenter target in targetsAdded)
            {
                if (target != null)
                {
                    // Detaching makes a later AddTargetImage for this presenter on a new item
                    // proceed instead of returning early, and alpha 0 hides the image that had the
                    // destroyed texture.
                    target.imageStackItem = null;
                    if (target.image != null)
                    {
                        Color c = target.image.color;
                        c.a = 0f;
                        target.image.color = c;
                    }
                }
            }
            // The GameObject is destroyed 0.1 seconds later through Invoke on Destroyer, not
            // immediately.
            Invoke("Destroyer", .1f);
        }

        private void Destroyer()
        {
            Destroy(gameObject);
        }
    }
}

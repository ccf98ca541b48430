/*
 * Queues Davinci loaders with priorities and starts them gradually. StartLazyLoad sorts the queue
 * by ascending priority and starts the first lazyLoadCount loaders. After that, each INextLazyLoad
 * run sets invokedNext, and Update reacts by calling NextLazyLoad, which starts one more loader.
 * This cycle keeps repeating even when the queue is empty. ResetLazyLoad stops every queued loader
 * and clears the queue.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Calrorio.DataConnection.Presenter
{
    public class LazyLoadItem
    {
        public Davinci davinci = null;
        public int priority = 100;
    }

    public class LazyLoader : MonoBehaviour
    {
        public static LazyLoader Instance { get; private set; }
        public List<LazyLoadItem> lazyLoadItems = new List<LazyLoadItem>();

        private int lazyLoadCount = 0;
        private static Coroutine coroutine = null;


        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            if (Instance != this)
            {
                Destroy(gameObject);
            }
        }

        private bool invokedNext = false;

        private void Update()
        {
            if (invokedNext)
            {
                invokedNext = false;
                NextLazyLoad();
            }
        }

        public static void ResetLazyLoad()
        {
            if (Instance == null) return;

            foreach (LazyLoadItem currentItem in Instance.lazyLoadItems)
            {
                if (currentItem.davinci != null)
                {
                    currentItem.davinci.Stop();
                }
            }
            Instance.lazyLoadItems.Clear();
        }

        public static void StartLazyLoad(int lazyLoadCount = 5)
        {
            if (Instance == null) return;

            Instance.StopAllCoroutines();
            Instance.lazyLoadCount = lazyLoadCount;

            // Lower priority values start first, and OrderBy keeps insertion order among equal
            // priorities; StopAllCoroutines above cancels any batch in progress.
            Instance.lazyLoadItems = Instance.lazyLoadItems.OrderBy(e => e.priority).ToList();
            Instance.IStartLazyLoad();
        }

        private void IStartLazyLoad()
        {
            StartCoroutine(INextLazyLoad(true));
        }

        public void NextLazyLoad(bool first = false)
        {
            StartCoroutine(INextLazyLoad(first));
        }

        private IEnumerator INextLazyLoad(bool first = false)
        {
            yield return null;
            // While a hand-off to Update is still pending, nothing is started and the run only
            // sets the flag again.
            if (!invokedNext && lazyLoadItems != null)
            {
                int numOfRuns = first ? lazyLoadCount : 1;
                for (int i = 0; i < numOfRuns; i++)
                {
                    if (lazyLoadItems.Count <= 0)
                    {
                        break;
                    }
                    LazyLoadItem item = lazyLoadItems[0];
                    lazyLoadItems.RemoveAt(0);
                    if (item.davinci != null)
                    {
                        item.davinci.start();
                    }
                    else
                    {
                        // An entry with no loader is dropped without using up a run, so with a
                        // count of 5 and a leading empty entry, five real loaders still start.
                        i--;
                    }
                    yield return null;
                }
            }
            // Setting the flag makes Update call NextLazyLoad next frame, which continues the
            // queue one loader per cycle.
            invokedNext = true;
            yield return null;
        }
    }
}

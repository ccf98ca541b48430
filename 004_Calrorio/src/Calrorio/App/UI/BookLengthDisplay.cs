/*
 * Each time the object is enabled, sums the lengths of the current book's pages that have no
 * gametype, adding the configured end delay to those flagged for it. It then writes the total and
 * the page counts into the Text on the same object.
 */
using Calrorio.DataConnection.LocalDb;
using Xml;
using UnityEngine.UI;
using UnityEngine;
using Newtonsoft.Json;

namespace Calrorio.App.UI
{
    public class BookLengthDisplay : MonoBehaviour
    {
        Text mText;
        void OnEnable()
        {
            if(mText == null)
            {
                mText = GetComponent<Text>();
            }

            if (Book.Instance == null || Book.Instance.mCurrentBook == null)
            {
                // Skip
                return;
            }

            var pages = Book.Instance.mCurrentBook.pages;
            float lengthSum = 0;
            int interactionPages = 0;
            foreach (var page in pages)
            {
                if (string.IsNullOrEmpty(page.gametype))
                {
                    lengthSum += page.length;

                    // A zero-length page gets no end delay even when it is flagged for one.
                    if (page.hasenddelay && page.length > 0)
                    {
                        lengthSum += Config.Instance.mPageEndDelay;
                    }
                }
                else
                {
                    // Field GameType is not empty - page has interaction
                    interactionPages++;
                }
            }

            if (mText != null)
            {
                // Example: pages of 10.4 and 5 seconds plus one page with a gametype, and no
                // delays, give "15s (3 / 1)", since f0 rounds 15.4 to 15.
                mText.text = lengthSum.ToString("f0") + string.Format("s ({0} / {1})", pages.Count, interactionPages);
            }
        }
    }

} // namespace

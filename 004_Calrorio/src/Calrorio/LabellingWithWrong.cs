/*
 * Runs a labelling activity in which some items are marked as wrong answers. Pressing a wrong item
 * still shows its active layer, label and sound, but it never counts toward the score, and each
 * press raises a wrong-attempt counter. Load parses the JSON config, looks up each item's layers
 * on the page and wires presses through Item.OnItemClick to OnItemClicked. There the clicked item
 * is judged, every other label is hidden and correct activated items are recounted. When that
 * count reaches the number of correct items, the game ends at once or after the clicked item's
 * sound, counted down in Update.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;

namespace Calrorio
{
    /// <summary>
    /// Labelling - Kliknutím na objekt se objeví název, pokaždé když je špatný stoupá počet wrongAttempts
    /// </summary>
    public class LabellingWithWrong : Game
    {
        /// <summary>
        /// Shape of the JSON config read by JsonUtility in Load; field names must match the JSON
        /// keys, and layer and effect entries are strings passed to the page's lookup methods.
        /// </summary>
        [Serializable]
        public class Data
        {
            [Serializable]
            public class Item
            {
                public string layernormal = "";
                public string layeractive = "";
                public string effect = "";
                public string layerlabel = "";
                /// <summary>
                /// Read from the JSON key of the same name; false marks an item whose presses count
                /// as wrong attempts.
                /// </summary>
                public bool mCanBeActivated = true;
            }

            /// <summary>
            /// Applies to every item, copied into each Item's mHideNormal during Load.
            /// </summary>
            public bool hidenormal = false;
            public List<Item> items = new List<Item>();
            public bool enablecounter = true;
            public bool hasend = true;
            public string animlabelshow = "";
            /// <summary>
            /// Played on other items' labels when they are hidden; empty, or missing on a layer,
            /// makes that hide instant.
            /// </summary>
            public string animlabelhide = "";
        }

        /// <summary>
        /// Runtime state of one item, built in Load from a Data.Item and driven by presses on its
        /// layers.
        /// </summary>
        [Serializable]
        public class Item
        {
            public Layer mLayerNormal;
            public Layer mLayerActive;
            public AudioEffect mEffect;
            public Layer mLayerLabel;

            /// <summary>
            /// Counted by OnItemClicked; only a correct item can hold true here, and Reset clears
            /// it.
            /// </summary>
            public bool mWasActivated = false;

            public bool mHideNormal = false;
            public bool mCanBeActivated = true;

            public delegate void Callback(Item aItem);

            public event Callback EventClicked;

            /// <summary>
            /// Handler for presses on both the normal and the active layer. Copying mCanBeActivated
            /// means a wrong item is shown like a correct one but never flagged as counted.
            /// </summary>
            public void OnItemClick(Layer aLayer)
            {
                mWasActivated = mCanBeActivated;
                if (mLayerNormal != null)
                {
                    // The normal layer stays visible under the active one unless hidenormal is
                    // set.
                    if (mHideNormal)
                    {
                        mLayerNormal.Active = false;
                    }
                }

                if (mLayerActive != null)
                {
                    mLayerActive.Active = true;
                }

                if (mLayerLabel != null)
                {
                    mLayerLabel.Active = true;
                }

                if (mEffect != null)
                {
                    mEffect.Play();
                }

                EventClicked?.Invoke(this);
            }

            /// <summary>
            /// Returns the item to its loaded look: normal shown, active and label hidden, sound
            /// stopped, and no longer counted.
            /// </summary>
            public void Reset()
            {
                mWasActivated = false;

                if (mLayerNormal != null)
                {
                    mLayerNormal.Active = true;
                }

                if (mLayerActive != null)
                {
                    mLayerActive.Active = false;
                }
                if (mLayerLabel != null)
                {
                    mLayerLabel.Active = false;
                }
                if (mEffect != null)
                {
                    mEffect.Stop();
                }
            }

            public string mAnimHideLabel = "";

            /// <summary>
            /// Does nothing if there is no label or it is already hidden. Without a usable
            /// animation it hides at once; otherwise it plays the animation once and leaves the
            /// layer visible until OnAnimationFinished turns it off.
            /// </summary>
            public void HideLabel(string aAnim = "")
            {
                if (mLayerLabel == null || !mLayerLabel.Active)
                {
                    return;
                }

                if (string.IsNullOrEmpty(aAnim) || !mLayerLabel.HasAnimation(aAnim))
                {
                    mLayerLabel.Active = false;
                    return;
                }


                // Stored so the end handler can tell this animation's end from others on the same
                // layer.
                mAnimHideLabel = aAnim;
                mLayerLabel.EventAnimationEnd += OnAnimationFinished;
                mLayerLabel.PlayAnimation(aAnim, 0.0f, 1.0f, false);
            }

            /// <summary>
            /// Unsubscribes itself before hiding the layer. Ends carrying any other identifier are
            /// ignored and leave the subscription in place.
            /// </summary>
            private void OnAnimationFinished(Layer aLayer, string aGuid)
            {
                if (aGuid != mAnimHideLabel)
                {
                    return;
                }

                Debug.Log("Anim finished! Deactivating layer: " + aLayer.Name);
                aLayer.EventAnimationEnd -= OnAnimationFinished;
                aLayer.Active = false;
            }
        }

        public List<Item> mItems = new List<Item>();
        public Data mData = null;
        public bool mHasEnding = false;
        public int mScore = 0;

        /// <summary>
        /// Raised only in OnItemClicked, once per press on a wrong item, repeated presses included;
        /// Reset and Play leave it unchanged.
        /// </summary>
        public int mNumberOfWrongAtempts = 0;

        /// <summary>
        /// Set when the last correct item's sound must finish before the game ends; mDelayTime
        /// holds the seconds left.
        /// </summary>
        private bool mDelayEnding = false;
        private float mDelayTime = 0.0f;

        /// <summary>
        /// Number of correct items, recomputed by a LINQ pass on each read; wrong items are left
        /// out of the total, the normalized score and the ending check.
        /// </summary>
        public int ItemsCount => mItems.Where(item => item.mCanBeActivated).Count();

        /// <summary>
        /// Built anew on each read, wrapping the base result with correct and wrong attempts and
        /// the correct-item total.
        /// </summary>
        public override GamePlayResult mGamePlayResult => new LabellingWithWrongResult(base.mGamePlayResult)
        {
            mNumberOfCorrectAttempts = mScore,
            mNumberOfWrongAttempts = mNumberOfWrongAtempts,
            mNumberOfElements = ItemsCount
        };

        protected override void Awake()
        {
            base.Awake();
        }

        protected override void Start()
        {
            base.Start();
        }

        /// <summary>
        /// Loading is polled every frame. The countdown runs only while playing and not paused, so
        /// paused time does not shorten the delay before GameOver.
        /// </summary>
        protected override void Update()
        {
            if (mIsLoading)
            {
                if (IsLoadingFinished())
                {
                    OnLoaded();
                }
            }

            if (!mIsPlaying || mIsPaused)
            {
                return;
            }

            if (mDelayEnding)
            {
                mDelayTime -= Time.deltaTime;
                if (mDelayTime <= 0.0f)
                {
                    mDelayEnding = false;
                    GameOver(true);
                }
            }
        }

        /// <summary>
        /// Clears the score and any pending delayed ending, then resets every item; mItems and its
        /// event wiring are kept.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            mScore = 0;
            mDelayEnding = false;
            mDelayTime = 0.0f;
            foreach (Item item in mItems)
            {
                item.Reset();
            }
        }

        /// <summary>
        /// Stops a running game first, then detaches the press and click handlers that Load
        /// attached.
        /// </summary>
        protected override void OnDestroy()
        {
            if (mIsPlaying)
            {
                Stop();
            }

            base.OnDestroy();
            foreach (Item item in mItems)
            {
                if (item == null)
                {
                    continue;
                }

                if (item.mLayerNormal != null)
                {
                    item.mLayerNormal.EventPressed -= item.OnItemClick;
                }

                if (item.mLayerActive != null)
                {
                    item.mLayerActive.EventPressed -= item.OnItemClick;
                }
                item.EventClicked -= OnItemClicked;
            }
        }

        public override void Load(Page aPage, string aData, string aTypeId)
        {
            // Reset runs before the base load reads the data; it does not empty mItems.
            Reset();
            base.Load(aPage, aData, aTypeId);

            mData = JsonUtility.FromJson<Data>(mJsonData);
            if (mData == null)
            {
                return;
            }

            mHasEnding = mData.hasend;

            foreach (Data.Item itemData in mData.items)
            {
                Item item = new Item();
                item.mHideNormal = mData.hidenormal;
                item.mLayerNormal = mPage.GetLayer(itemData.layernormal);
                item.mLayerActive = mPage.GetLayer(itemData.layeractive);
                item.mEffect = mPage.GetAudioEffect(itemData.effect);
                item.mLayerLabel = mPage.GetLayer(itemData.layerlabel);
                item.mCanBeActivated = itemData.mCanBeActivated;

                // An item missing any of its three layers is dropped, whether correct or wrong;
                // the sound is optional.
                if (item.mLayerNormal == null || item.mLayerActive == null || item.mLayerLabel == null)
                {
                    continue;
                }

                item.mLayerNormal.InteractionType = Layer.InteractType.Press;
                // Both clickable layers use press interaction with InteractionLimit 0 and call the
                // same OnItemClick, so a press on either counts as clicking the item.
                item.mLayerNormal.InteractionLimit = 0;
                item.mLayerNormal.EventPressed += item.OnItemClick;
                item.mLayerNormal.StartActive = true;
                item.mLayerNormal.Active = true;

                item.mLayerActive.InteractionType = Layer.InteractType.Press;
                item.mLayerActive.InteractionLimit = 0;
                item.mLayerActive.EventPressed += item.OnItemClick;
                // The start flags and current states set here give the initial look: normal shown,
                // active and label hidden.
                item.mLayerActive.StartActive = false;
                item.mLayerActive.Active = false;

                item.mLayerLabel.StartActive = false;
                item.mLayerLabel.Active = false;

                item.EventClicked += OnItemClicked;

                mItems.Add(item);
            }
        }

        public void OnItemClicked(Item aItem)
        {
            int activeLayerCount = 0;
            // Judged from the clicked item alone, so every press on a wrong item adds one.
            if(!aItem.mCanBeActivated)
            {
                mNumberOfWrongAtempts++;
            }

            foreach (Item item in mItems)
            {
                if (item.mWasActivated)
                {
                    activeLayerCount++;
                }

                // Each other item's label is hidden (animated if configured) and its sound
                // stopped, so only the latest item's label and sound remain.
                if (!item.Equals(aItem))
                {
                    item.HideLabel(mData.animlabelhide);
                    if (item.mEffect != null)
                    {
                        item.mEffect.Stop();
                    }
                }
            }

            // The score notice and ending check run only when the count changes, so pressing a
            // wrong or already counted item just hides other labels. Example with correct A and B
            // and wrong W: W gives one wrong attempt and score 0; A gives 1; A again does nothing;
            // B gives 2, equal to ItemsCount, which starts the ending. With no correct items the
            // count never changes, so the game never ends here.
            if (mScore != activeLayerCount)
            {
                mScore = activeLayerCount;
                OnScoreChanged();
                if (mHasEnding && ItemsCount == activeLayerCount)
                {
                    // With a clip, the end waits its Length in seconds, counted down in Update, so
                    // the last sound can finish.
                    if (aItem.mEffect != null && aItem.mEffect.HasClip)
                    {
                        mDelayEnding = true;
                        mDelayTime = aItem.mEffect.Length;
                    }
                    else
                    {
                        GameOver(true);
                    }
                }
            }
        }

        /// <summary>
        /// Hides active and label layers flagged to start active, then zeroes and reports the score
        /// before the base class starts play.
        /// </summary>
        public override void Play()
        {
            foreach (Item item in mItems)
            {
                if (item == null)
                {
                    continue;
                }

                if (item.mLayerActive != null)
                {
                    if (item.mLayerActive.StartActive)
                    {
                        item.mLayerActive.Active = false;
                    }
                }

                if (item.mLayerLabel != null)
                {
                    if (item.mLayerLabel.StartActive)
                    {
                        item.mLayerLabel.Active = false;
                    }
                }
            }
            mScore = 0;
            OnScoreChanged();

            base.Play();
        }

        public override void Stop()
        {
            base.Stop();
        }

        /// <summary>
        /// False when the config failed to parse or turns the counter off.
        /// </summary>
        public override bool HasScore()
        {
            return mData != null && mData.enablecounter;
        }

        /// <summary>
        /// Fraction of correct items activated, e.g. 1 of 2 gives 0.5; with no correct items this
        /// is a float 0/0, which is NaN.
        /// </summary>
        public override float GetScoreNormalized()
        {
            return (float)mScore / (float)ItemsCount;
        }

        /// <summary>
        /// Score over correct-item total as text, e.g. "1/2"; wrong items are not in the total.
        /// </summary>
        public override string GetScoreText()
        {
            return mScore.ToString() + "/" + ItemsCount.ToString();
        }

        public override void GameOver(bool aVictory = false)
        {
            base.GameOver(aVictory);
        }
    }
}

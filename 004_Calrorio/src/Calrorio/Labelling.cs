/*
 * Runs a labelling activity on a page, where pressing an item reveals its active look, its label
 * and an optional sound. Each item is configured with a normal layer, an active layer, a label
 * layer and the optional sound. Load parses the JSON config, looks up those layers on the page and
 * wires each clickable layer's press event to its Item. The Item's EventClicked then reports to
 * OnItemClicked, which hides every other label and counts activated items as the score. When the
 * ending is enabled and all items are activated, the game ends at once, or after the clicked
 * item's sound, counted down in Update.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Calrorio
{
    /// <summary>
    /// Labelling - Kliknutím na objekt se objeví název
    /// </summary>
    public class Labelling : Game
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
            /// Set by a press and cleared only by Reset; OnItemClicked counts these flags to
            /// compute the score.
            /// </summary>
            public bool mWasActivated = false;

            public bool mHideNormal = false;

            public delegate void Callback(Item aItem);

            public event Callback EventClicked;

            /// <summary>
            /// Handler for presses on both the normal and the active layer. The flag is set before
            /// EventClicked is raised, so the listener's count already includes this item.
            /// </summary>
            public void OnItemClick(Layer aLayer)
            {
                mWasActivated = true;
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
        /// Set when the last item's sound must finish before the game ends; mDelayTime holds the
        /// seconds left.
        /// </summary>
        private bool mDelayEnding = false;
        private float mDelayTime = 0.0f;

        /// <summary>
        /// Built anew on each read, wrapping the base result with the current score and item count.
        /// </summary>
        public override GamePlayResult mGamePlayResult => new LabellingResult(base.mGamePlayResult)
        {
            mNumberOfAttempts = mScore,
            mNumberOfElements = mItems.Count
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

            // A missing or unparsable config leaves mItems empty; HasScore then reports no score
            // because mData stays null.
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

                // An item missing any of its three layers is dropped and does not count toward the
                // total; the sound is optional.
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

        /// <summary>
        /// Recounts from every item's flag rather than incrementing, so pressing an already
        /// activated item leaves the score as it was. Example with three items: presses on A, B and
        /// A give scores 1, 2 and 2; pressing C gives 3, which equals the item count and starts the
        /// ending.
        /// </summary>
        public void OnItemClicked(Item aItem)
        {
            int activeLayerCount = 0;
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

            mScore = activeLayerCount;
            OnScoreChanged();

            if (mHasEnding && mItems.Count == activeLayerCount)
            {
                // With a clip, the end waits its Length in seconds, counted down in Update, so the
                // last sound can finish.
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
        /// Fraction of items activated, e.g. 2 of 4 gives 0.5; with no items this is a float 0/0,
        /// which is NaN.
        /// </summary>
        public override float GetScoreNormalized()
        {
            return (float)mScore / (float)mItems.Count;
        }

        /// <summary>
        /// Score over total as text, e.g. "2/4".
        /// </summary>
        public override string GetScoreText()
        {
            return mScore.ToString() + "/" + mItems.Count.ToString();
        }

        public override void GameOver(bool aVictory = false)
        {
            base.GameOver(aVictory);
        }
    }
}

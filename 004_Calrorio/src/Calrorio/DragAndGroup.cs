/*
 * Runs a sorting exercise in which each source layer is dragged onto one of two target layers, and
 * placed items gather in a layout container on that target. Load parses the JSON settings,
 * attaches the two container RectTransforms to the targets so they fill them, arms each source
 * with its target and subscribes its drag handlers, then starts UpdateLayout to give both
 * containers the same horizontal or vertical layout group. Play enables the items, showing only
 * the first in one-by-one mode, and hides every reveal layer. Each successful drop reveals the
 * item's layer, parks or hides the item, recounts the score and ends the game once all are placed,
 * with GameOver deferred until the item sounds finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Calrorio
{
    public class DragAndGroup : Game
    {
        private RectTransform mTransform;

        public DragAndGroup.Data mData;
        public int mScore = 0;
        public List<Layer> mItems = new List<Layer>();
        /// <summary>
        /// The two target layers resolved from group1 and group2; OnItemInPlace compares a layer's
        /// InteractionTarget against them to pick its container.
        /// </summary>
        public Layer mTarget1;
        public Layer mTarget2;

        /// <summary>
        /// Containers that Load moves under mTarget1 and mTarget2 and stretches to fill them;
        /// placed items are moved into them so that their layout group arranges them.
        /// </summary>
        public RectTransform mGroup1;
        public RectTransform mGroup2;

        public AudioEffect mEffectSuccess;
        public AudioEffect mEffectFailed;

        /// <summary>
        /// Pending game over flag and outcome, set by GameOver and consumed by Update.
        /// </summary>
        public bool mGameOverProcessing = false;
        public bool mGameOverVictory;
        private int mNumberOfWrongAttempts;
        private int mNumberOfCorrectAttempts;

        public override GamePlayResult mGamePlayResult
        {
            get
            {
                // Reports the attempt tallies and counts elements from mItems, which holds only
                // the sources that resolved in Load.
                return new DragAndGroupResult(base.mGamePlayResult)
                {
                    mNumberOfCorrectAttempts = this.mNumberOfCorrectAttempts,
                    mNumberOfWrongAttempts = this.mNumberOfWrongAttempts,
                    mNumberOfElements = this.mItems.Count
                };
            }
        }
        protected override void Awake()
        {
            base.Awake();
            // Cached only; nothing in this class reads it again.
            mTransform = GetComponent<RectTransform>();
        }

        protected override void Start()
        {
            base.Start();
        }

        protected override void Update()
        {
            if (mIsLoading && IsLoadingFinished())
            {
                OnLoaded();
            }

            // Each frame while a game over is pending, it keeps waiting if an audio effect tied to
            // a drag-start or drag-success action of any item is playing; the base GameOver fires
            // on the first frame where none is.
            if (this.mGameOverProcessing)
            {
                bool stillProcessing = false;
                foreach (Layer _layer in mItems)
                {
                    foreach (Xml.LayerAction _action in _layer.mData.actions)
                    {
                        if (_action.eventtype == (int)Xml.LayerEventType.OnDragStart ||
                            _action.eventtype == (int)Xml.LayerEventType.OnDragSuccess)
                        {
                            AudioEffect _effect = mPage.GetAudioEffect(_action.target);
                            if (_effect != null && _effect.IsPlaying)
                            {
                                stillProcessing = true;
                            }
                        }
                    }
                }

                if (!stillProcessing)
                {
                    // Goes to the base class, because the override below would only re-arm the
                    // pending flag.
                    base.GameOver(mGameOverVictory);
                    this.mGameOverProcessing = false;
                }
            }
        }

        public override void Reset()
        {
            base.Reset();
            mScore = 0;
            // Clears a pending game over so Update does not finish a game that has been reset.
            mGameOverProcessing = false;

            foreach (Layer _layer in mItems)
            {
                // Undoes OnItemInPlace: re-enables the Layer component and moves the item from its
                // group container back under the page's layer root, then restores its transform
                // and interaction state.
                _layer.enabled = true;
                _layer.InteractionEnabled = false;
                _layer.Transform.SetParent(mPage.mLayerRoot);
                _layer.ResetTransform();
                _layer.StopInteraction();
                _layer.ResetInteraction();
            }

            if (mPage != null)
            {
                // Re-sorts the page layers, because reparenting changed the items' sibling order.
                mPage.RefreshLayerOrder();
            }
        }

        protected override void OnDestroy()
        {
            foreach (Layer _layer in mItems)
            {
                _layer.EventDragSuccess -= OnItemInPlace;
                _layer.EventDragFailed -= OnDragFailed;
                _layer.EventDragStart -= OnDragStart;
                _layer.EventDragSuccess -= OnDragSuccess;
            }

            // Destroyed explicitly, since Load parented them under the target layers.
            Destroy(mGroup1.gameObject);
            Destroy(mGroup2.gameObject);

            base.OnDestroy();
        }

        public override void Load(Page aPage, string aData, string aTypeId)
        {
            base.Load(aPage, aData, aTypeId);

            mData = JsonUtility.FromJson<DragAndGroup.Data>(mJsonData);
            if (mData == null)
            {
                return;
            }

            // Without both targets Load stops here, so no item is armed and no layout is started.
            mTarget1 = mPage.GetLayer(mData.group1);
            mTarget2 = mPage.GetLayer(mData.group2);
            if (mTarget1 == null || mTarget2 == null)
            {
                return;
            }

            // Anchors of 0 to 1 with zero offsets stretch the container over the whole target
            // rect; identity rotation and unit scale make it line up with its new parent.
            mGroup1.SetParent(mTarget1.Transform);
            mGroup1.localRotation = Quaternion.identity;
            mGroup1.localScale = Vector3.one;
            mGroup1.anchorMin = Vector2.zero;
            mGroup1.anchorMax = Vector2.one;
            mGroup1.offsetMin = Vector2.zero;
            mGroup1.offsetMax = Vector2.zero;

            mGroup2.SetParent(mTarget2.Transform);
            mGroup2.localRotation = Quaternion.identity;
            mGroup2.localScale = Vector3.one;
            mGroup2.anchorMin = Vector2.zero;
            mGroup2.anchorMax = Vector2.one;
            mGroup2.offsetMin = Vector2.zero;
            mGroup2.offsetMax = Vector2.zero;

            Layer _source = null;
            Layer _target = null;
            foreach (DragAndGroup.Item _item in mData.items)
            {
                // A target of 0 selects group1 and any other value selects group2, so 1 and 7 both
                // go to group2; the target layer is looked up again for each item rather than
                // reusing mTarget1 or mTarget2.
                _source = mPage.GetLayer(_item.source);

                // target based on group type
                if (_item.target == 0)
                {
                    _target = mPage.GetLayer(mData.group1);
                }
                else
                {
                    _target = mPage.GetLayer(mData.group2);
                }
                if (_source == null || _target == null)
                {
                    continue;
                }

                // Handlers are attached here, once per load, rather than in Play; OnDestroy
                // detaches them.
                mItems.Add(_source);
                _source.InteractionType = Layer.InteractType.DragAndDrop;
                _source.InteractionTarget = _target;
                _source.EventDragSuccess += OnItemInPlace;
                _source.EventDragFailed += OnDragFailed;
                _source.EventDragStart += OnDragStart;
                _source.EventDragSuccess += OnDragSuccess;
            }

            // Looked up even when a name is empty; the handlers play an effect only when it is not
            // null.
            mEffectSuccess = mPage.GetAudioEffect(mData.successeffect);
            mEffectFailed = mPage.GetAudioEffect(mData.failedeffect);
            // Runs as a coroutine because it has to wait a frame between removing one layout group
            // and adding the other.
            StartCoroutine(UpdateLayout());
        }

        IEnumerator UpdateLayout()
        {
            // A layout of 0 (Vertical, also the value when the field is absent) gives each
            // container a HorizontalLayoutGroup; any other value gives a VerticalLayoutGroup.
            if (mData.layout == (int)Data.LayoutType.Vertical)
            {
                // remove layout
                if (mGroup1.GetComponent<VerticalLayoutGroup>() != null)
                {
                    Destroy(mGroup1.GetComponent<VerticalLayoutGroup>());
                }
                if (mGroup2.GetComponent<VerticalLayoutGroup>() != null)
                {
                    Destroy(mGroup2.GetComponent<VerticalLayoutGroup>());
                }

                // Destroy only takes effect at the end of the frame, so waiting lets the old
                // layout group go before the other kind is added to the same object.
                yield return new WaitForEndOfFrame();

                // set layout
                HorizontalLayoutGroup _hor = mGroup1.GetComponent<HorizontalLayoutGroup>();
                if (_hor == null)
                {
                    _hor = mGroup1.gameObject.AddComponent<HorizontalLayoutGroup>();
                }
                // Children keep their own sizes; the group only positions them with the configured
                // spacing, and the alignment int is cast straight to Unity's TextAnchor.
                _hor.childControlWidth = false;
                _hor.childControlHeight = false;
                _hor.childForceExpandWidth = false;
                _hor.childForceExpandHeight = false;
                _hor.spacing = mData.spacing;
                _hor.childAlignment = (TextAnchor)mData.alignment;

                _hor = mGroup2.GetComponent<HorizontalLayoutGroup>();
                if (_hor == null)
                {
                    _hor = mGroup2.gameObject.AddComponent<HorizontalLayoutGroup>();
                }
                _hor.childControlWidth = false;
                _hor.childControlHeight = false;
                _hor.childForceExpandWidth = false;
                _hor.childForceExpandHeight = false;
                _hor.spacing = mData.spacing;
                _hor.childAlignment = (TextAnchor)mData.alignment;
            }
            else
            {
                // remove layout
                if (mGroup1.GetComponent<HorizontalLayoutGroup>() != null)
                {
                    Destroy(mGroup1.GetComponent<HorizontalLayoutGroup>());
                }
                if (mGroup2.GetComponent<HorizontalLayoutGroup>() != null)
                {
                    Destroy(mGroup2.GetComponent<HorizontalLayoutGroup>());
                }

                yield return new WaitForEndOfFrame();

                // set layout
                VerticalLayoutGroup _ver = mGroup1.GetComponent<VerticalLayoutGroup>();
                if (_ver == null)
                {
                    _ver = mGroup1.gameObject.AddComponent<VerticalLayoutGroup>();
                }
                // Same settings as the horizontal branch, applied to the vertical group.
                _ver.childControlWidth = false;
                _ver.childControlHeight = false;
                _ver.childForceExpandWidth = false;
                _ver.childForceExpandHeight = false;
                _ver.spacing = mData.spacing;
                _ver.childAlignment = (TextAnchor)mData.alignment;

                _ver = mGroup2.GetComponent<VerticalLayoutGroup>();
                if (_ver == null)
                {
                    _ver = mGroup2.gameObject.AddComponent<VerticalLayoutGroup>();
                }
                _ver.childControlWidth = false;
                _ver.childControlHeight = false;
                _ver.childForceExpandWidth = false;
                _ver.childForceExpandHeight = false;
                _ver.spacing = mData.spacing;
                _ver.childAlignment = (TextAnchor)mData.alignment;
            }
        }

        public override void Play()
        {
            base.Play();

            // In one-by-one mode only index 0 starts active, and OnItemInPlace activates the next
            // item after each placement. Every item gets its Layer component and its interaction
            // enabled.
            for (int _itemIndex = 0; _itemIndex < mItems.Count; ++_itemIndex)
            {
                if (mData.onebyone)
                {
                    mItems[_itemIndex].Active = (_itemIndex == 0);
                }
                mItems[_itemIndex].enabled = true;
                mItems[_itemIndex].InteractionEnabled = true;
            }

            if (mData == null || mData.items == null)
            {
                Log.Instance.AddEntry("DragToGroup.Play(): no items list available!", "");
                return;
            }

            // Hides every reveal layer so that each one appears only when its item is placed.
            foreach (DragAndGroup.Item _item in mData.items)
            {
                Layer _show = mPage.GetLayer(_item.toshow);
                if (_show != null)
                {
                    _show.Active = false;
                }
            }

            OnScoreChanged();
        }

        public override void Stop()
        {
            base.Stop();
            // Also resets, which moves placed items back out of the group containers.
            Reset();
        }

        public override bool HasScore()
        {
            return true;
        }

        public override float GetScoreNormalized()
        {
            // Example: 3 of 4 placed gives 0.75; with no armed items 0f/0f is NaN.
            return (float)this.mScore / (float)this.mItems.Count;
        }

        public override string GetScoreText()
        {
            return this.mScore + "/" + this.mItems.Count;
        }

        public void OnItemInPlace(Layer aLayer)
        {
            mNumberOfCorrectAttempts += 1;
            if (this.mEffectSuccess != null)
            {
                this.mEffectSuccess.Play();
            }

            // Finds the first JSON item whose source string equals the placed layer's Guid and
            // reveals its toshow layer; later duplicates are ignored.
            foreach (DragAndGroup.Item _item in mData.items)
            {
                if (_item.source == aLayer.Guid)
                {
                    Layer _show = mPage.GetLayer(_item.toshow);
                    if (_show != null)
                    {
                        _show.Active = true;
                    }
                    break;
                }
            }

            if (!mData.hidelayer)
            {
                // put it in the group
                if (aLayer.InteractionTarget == mTarget1)
                {
                    // Moving the item into the container lets its layout group position it, and
                    // its Layer component stays disabled until Reset turns it back on. With
                    // hidelayer set, the item is deactivated instead.
                    aLayer.Transform.SetParent(mGroup1);
                    aLayer.enabled = false;
                }
                else if (aLayer.InteractionTarget == mTarget2)
                {
                    aLayer.Transform.SetParent(mGroup2);
                    aLayer.enabled = false;
                }
            }
            else
            {
                aLayer.Active = false;
            }

            // Recounts placed items from each layer's own success state rather than incrementing,
            // so mScore reflects the items' state.
            int _score = 0;
            for (int i = 0; i < mItems.Count; ++i)
            {
                if (mItems[i] == null)
                    continue;
                
                if (mItems[i].IsInteractSuccessful)
                {
                    ++_score;
                }
            }

            mScore = _score;
            OnScoreChanged();

            if (mData.onebyone)
            {
                // Example with 3 items: placing index 0 activates index 1, while placing index 2
                // activates nothing because 2 is not below 2.
                int _placedIndex = mItems.IndexOf(aLayer);
                if (_placedIndex < mItems.Count-1)
                {
                    mItems[_placedIndex+1].Active = true;
                }
            }
            
            // GameOver here only marks the game over as pending.
            if (_score == mItems.Count)
            {
                this.GameOver(true);
            }
        }

        public void OnDragFailed(Layer aLayer)
        {
            // Counts a rejected drop and plays the failure sound when one was resolved.
            mNumberOfWrongAttempts += 1;
            // play sound
            if (mEffectFailed != null)
            {
                mEffectFailed.Play();
            }
        }

        public void OnDragStart(Layer aLayer)
        {
            OnDragStartAndSuccess(aLayer, (int)Xml.LayerEventType.OnDragStart);
        }

        public void OnDragSuccess(Layer aLayer)
        {
            OnDragStartAndSuccess(aLayer, (int)Xml.LayerEventType.OnDragSuccess);
        }

        public void OnDragStartAndSuccess(Layer aLayer, int aEventType)
        {
            if (mPage == null)
            {
                return;
            }

            // stop sounds that are assigned in other layers for the drag start and drag success events
            foreach (Layer _layer in mItems)
            {
                // Stops the same-event sounds of every other item and leaves the dragged layer's
                // own sound playing.
                if (_layer == aLayer)
                {
                    continue;
                }

                foreach (Xml.LayerAction _action in _layer.mData.actions)
                {
                    if (_action.eventtype == aEventType)
                    {
                        AudioEffect _effect = mPage.GetAudioEffect(_action.target);
                        if (_effect != null && _effect.IsPlaying)
                        {
                            _effect.Stop();
                        }
                    }
                }
            }
        }

        public override void GameOver(bool aVictory = false)
        {
            // The base GameOver runs later from Update.
            mGameOverProcessing = true;
            mGameOverVictory = aVictory;
        }

        [Serializable]
        public class Data
        {
            public enum LayoutType
            {
                /// <summary>
                /// Vertical is 0 and Horizontal is 1, compared against the layout int from the
                /// JSON.
                /// </summary>
                Vertical,
                Horizontal
            }

            public int layout;
            /// <summary>
            /// Cast to TextAnchor in UpdateLayout.
            /// </summary>
            public int alignment;
            /// <summary>
            /// When true, a placed item is deactivated instead of being moved into its group
            /// container.
            /// </summary>
            public bool hidelayer;
            public bool onebyone = false;
            public string group1 = "";
            public string group2 = "";
            public float spacing = 5f;
            public string successeffect = "";
            public string failedeffect = "";
            public List<DragAndGroup.Item> items = new List<DragAndGroup.Item>();
        }

        [Serializable]
        public class Item
        {
            /// <summary>
            /// 0 means group1; any other value means group2.
            /// </summary>
            public int target;
            public string source = "";
            public string toshow = "";
        }
    }
}

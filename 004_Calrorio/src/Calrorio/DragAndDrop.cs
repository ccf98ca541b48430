/*
 * Runs a drag-and-drop exercise in which each configured source layer must be dropped onto its own
 * target layer on a page. Load parses the JSON settings, resolves the source, target and optional
 * reveal layers through the page, and arms only the sources for dragging; Play then subscribes the
 * drag handlers. Each successful drop recounts the placed items, applies the configured hide
 * action, reveals the paired layer and may end the game. GameOver only raises a pending flag, and
 * Update finishes the game through the base class once no drag-start or drag-success sound of any
 * item is still playing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio
{
    public class DragAndDrop : Game
    {
        /// <summary>
        /// Parsed settings; Load returns early when parsing gives null, and HasScore then reports
        /// false.
        /// </summary>
        public DragAndDrop.Data mData;
        /// <summary>
        /// Optional layer whose successful drop ends the game with victory at once, whatever the
        /// score.
        /// </summary>
        private Layer mLayerLast;
        /// <summary>
        /// Count of placed items, updated only while the counter is on; GetScoreNormalized and
        /// GetScoreText divide it by the number of armed items.
        /// </summary>
        public int mScore;
        public AudioEffect mEffectSuccess;
        public AudioEffect mEffectFailed;
        /// <summary>
        /// Tallies of rejected and accepted drops, reported through mGamePlayResult.
        /// </summary>
        protected int mFailedCount;
        protected int mSuccessCount;
        public override GamePlayResult mGamePlayResult
        {
            get
            {
                // Extends the base result with the attempt tallies. The element count uses every
                // JSON item, including ones Load skipped, while the score uses only armed items:
                // with 5 entries and one unresolved source this reports 5 elements against a score
                // out of 4.
                return new DragAndDropResult(base.mGamePlayResult)
                {
                    mNumberOfWrongAttempts = this.mFailedCount,
                    mNumberOfElements = this.mData.items.Count,
                    mNumberOfCorrectAttempts = this.mSuccessCount
                };
            }
        }
        protected override void Awake()
        {
            base.Awake();
        }

        protected override void Start()
        {
            base.Start();
        }

        /// <summary>
        /// Armed source layers and their reveal layers, filled in step by Load so index i of each
        /// list belongs to the same item; a reveal entry may be null.
        /// </summary>
        public List<Layer> mItems = new List<Layer>();
        public List<Layer> mLayersToShow = new List<Layer>();
        /// <summary>
        /// Set by GameOver; Update holds the real game over until item sounds finish, then passes
        /// mGameOverVictory on.
        /// </summary>
        public bool mGameOverProcessing = false;
        public bool mGameOverVictory;
        protected override void Update()
        {
            if (mIsLoading && IsLoadingFinished())
            {
                OnLoaded();
            }

            // Polled every frame while a game over is pending: any audio effect tied to a
            // drag-start or drag-success action of any item keeps it pending, so the base game
            // over waits until those clips end.
            if (mGameOverProcessing)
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
                    // Calls the base implementation directly, because this class's own GameOver
                    // would only set the pending flag again.
                    base.GameOver(mGameOverVictory);
                    mGameOverProcessing = false;
                }
            }
        }

        protected override void OnDestroy()
        {
            foreach (Layer _layer in mItems)
            {
                _layer.EventDragSuccess -= OnItemDragSuccess;
                _layer.EventDragFailed -= OnItemDragFailed;
                _layer.EventDragStart -= OnDragStart;
                _layer.EventDragSuccess -= OnDragSuccess;
            }
            base.OnDestroy();
        }

        public override void Reset()
        {
            base.Reset();
            mScore = 0;
        }

        public override void Load(Page aPage, string aData, string aTypeId)
        {
            base.Load(aPage, aData, aTypeId);

            mData = JsonUtility.FromJson<DragAndDrop.Data>(mJsonData);
            if (mData == null)
            {
                return;
            }

            // set layers 
            foreach (DragAndDrop.Item _item in mData.items)
            {
                // Items whose source or target does not resolve are skipped entirely, so mItems
                // can be shorter than mData.items; a missing reveal layer is still added as null
                // to keep both lists aligned.
                Layer _source = mPage.GetLayer(_item.source);
                Layer _target = mPage.GetLayer(_item.target);
                Layer _toshow = mPage.GetLayer(_item.toshow);
                if (_source == null || _target == null)
                {
                    continue;
                }

                mItems.Add(_source);
                mLayersToShow.Add(_toshow);
                _source.InteractionType = Layer.InteractType.DragAndDrop;
                _source.InteractionTarget = _target;

                // Targets are made non-interactive so that only sources can be dragged.
                _target.InteractionType = Layer.InteractType.Disabled;
                _target.InteractionTarget = null;
                _target.InteractionEnabled = false;
            }

            if (string.IsNullOrEmpty(mData.lastlayer) == false)
            {
                mLayerLast = mPage.GetLayer(mData.lastlayer);
            }

            // Empty effect names skip the lookup and leave the field as it was.
            if (string.IsNullOrEmpty(mData.successeffect) == false)
            {
                mEffectSuccess = mPage.GetAudioEffect(mData.successeffect);
            }

            if (string.IsNullOrEmpty(mData.failedeffect) == false)
            {
                mEffectFailed = mPage.GetAudioEffect(mData.failedeffect);
            }
        }

        protected override void OnLoaded()
        {
            base.OnLoaded();
        }

        public override void Play()
        {
            // Both OnItemDragSuccess and OnDragSuccess are attached to the same success event: one
            // scores the drop, the other stops the other items' success sounds.
            base.Play();
            mScore = 0;
            foreach (Layer _layer in mItems)
            {
                _layer.EventDragSuccess += OnItemDragSuccess;
                _layer.EventDragFailed += OnItemDragFailed;
                _layer.EventDragStart += OnDragStart;
                _layer.EventDragSuccess += OnDragSuccess;
            }
            // Publishes the zeroed score.
            OnScoreChanged();
        }

        public override void Stop()
        {
            base.Stop();
            foreach (Layer _layer in mItems)
            {
                _layer.EventDragSuccess -= OnItemDragSuccess;
                _layer.EventDragFailed -= OnItemDragFailed;
                _layer.InteractionEnabled = false;
                _layer.ResetTransform();
                _layer.StopInteraction();
                _layer.ResetInteraction();
            }
        }

        public override bool HasScore()
        {
            if (mData == null)
            {
                return false;
            }
            return mData.usecounter;
        }

        public override float GetScoreNormalized()
        {
            // Float division by the armed item count; for example 2 of 4 placed gives 0.5, and
            // with no armed items 0f/0f yields NaN.
            return (float)this.mScore / (float)this.mItems.Count;
        }

        public override string GetScoreText()
        {
            return this.mScore + "/" + this.mItems.Count;
        }

        public void OnItemDragSuccess(Layer aLayer)
        {
            // The score is not incremented here but recounted from scratch by asking every item
            // whether its interaction succeeded, so it reflects current item state rather than the
            // number of events.
            mSuccessCount++;
            if (mEffectSuccess != null)
            {
                mEffectSuccess.Play();
            }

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

            // With the counter off, mScore stays 0. The item-count check below uses the recounted
            // score, so the game still ends once every item is placed.
            if (mData.usecounter)
            {
                mScore = _score;
                OnScoreChanged();
            }

            // The target is the layer Load paired with this source.
            Layer _target = aLayer.InteractionTarget;
            switch (mData.successaction)
            {
                case (int)Data.SuccessAction.BothLayers:
                    aLayer.Active = false;
                    _target.Active = false;
                    break;
                case (int)Data.SuccessAction.TargetLayer:
                    _target.Active = false;
                    break;
                case (int)Data.SuccessAction.SourceLayer:
                    aLayer.Active = false;
                    break;
                // None hides nothing, and neither do unknown values.
                case (int)Data.SuccessAction.None:
                    break;
                default:
                    break;
            }

            // show specific layer
            int _index = mItems.IndexOf(aLayer);
            // Uses the index shared by mItems and mLayersToShow to reveal this item's paired
            // layer; a null entry reveals nothing.
            if (_index >= 0 && _index < mLayersToShow.Count)
            {
                if (mLayersToShow[_index] != null)
                {
                    mLayersToShow[_index].Active = true;
                }
            }

            // check for last layer 
            if (mLayerLast != null && mLayerLast == aLayer)
            {
                // Dropping the configured last layer ends the game with victory even if other
                // items are still unplaced.
                GameOver(true);
                return;
            }

            // With 3 armed items, the third successful placement makes _score 3 and ends the game.
            if (_score == mItems.Count)
            {
                GameOver(true);
            }
        }

        public void OnItemDragFailed(Layer aLayer)
        {
            // Counts each rejected drop and plays the failure sound if one was resolved.
            mFailedCount++;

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
                // The dragged layer's own sound is left alone; only effects bound to the same
                // event type on the other items are stopped, so the current layer's clip is not
                // overlapped by theirs.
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
            // Defers the finish: the base GameOver runs later from Update once the item sounds
            // have stopped. Calls made from OnItemDragSuccess land here as well.
            mGameOverProcessing = true;
            mGameOverVictory = aVictory;
        }

        [Serializable]
        public class Data
        {
            public enum SuccessAction
            {
                /// <summary>
                /// Values start at 1, so a successaction of 0 matches none of them.
                /// </summary>
                BothLayers = 1,
                TargetLayer = 2,
                SourceLayer = 3,
                None = 4
            }

            public int successaction;
            public List<DragAndDrop.Item> items = new List<DragAndDrop.Item>();
            public string lastlayer = "";
            public bool usecounter = true;
            public string successeffect = "";
            public string failedeffect = "";
        }

        [Serializable]
        public class Item
        {
            /// <summary>
            /// Keys passed to mPage.GetLayer; source and target are required, while toshow is
            /// optional.
            /// </summary>
            public string source = "";
            public string target = "";
            public string toshow = "";
        }
    }
}

/*
 * Runs a card-matching game on a page. Load reads pairs of card layer names from JSON, links each
 * card to its partner through InteractionTarget, and collects the cards in mItems. Play subscribes
 * to each card's press and flipped-to-front events. A press turns a face-down card and queues it
 * in mInteractedLayers, which holds at most two cards. When both queued cards show their fronts,
 * OnCardFrontVisible either marks them matched and clears the queue, or leaves them queued so
 * Update turns them back after a delay; the score counts matched pairs and the game ends once
 * every card is matched.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Calrorio
{

    //----------------------------------------------------------------------
    //----------------------------------------------------------------------
    public class MemoryGame : Game
    {
        /// <summary>
        /// JsonUtility fills this from the game's JSON, so the field names must match the JSON keys
        /// and the class must stay Serializable.
        /// </summary>
        [System.Serializable]
        public class Data
        {
            public List<Pair> pairs = new List<Pair>();

            public float fliptime = 1.0f;
            public float flipbackdelay = 1.0f;
            public string effectflip = "";
            public string effectsuccess = "";
            public string effectfailed = "";
        }

        [System.Serializable]
        public class Pair
        {
            public string layer1 = "";
            public string layer2 = "";
        }

        public MemoryGame.Data mData = null;

        /// <summary>
        /// Holds every card from a valid pair, two entries per pair; a layer named in several pairs
        /// is added once per pair.
        /// </summary>
        public List<CardLayer> mItems = new List<CardLayer>();
        /// <summary>
        /// Holds the cards turned in the current attempt: zero, one or two of them.
        /// </summary>
        public List<CardLayer> mInteractedLayers = new List<CardLayer>();
        public AudioEffect mEffectFlipCard = null;
        public AudioEffect mEffectPairFound = null;
        public AudioEffect mEffectFailed = null;

        /// <summary>
        /// Builds a new MemoryGameResult around the base result on each read.
        /// </summary>
        public override GamePlayResult mGamePlayResult
        {
            get { return new MemoryGameResult(base.mGamePlayResult); }
        }

        public int mScore = 0;

        /// <summary>
        /// Seconds a mismatched pair stays face up, counted from mLastFlipTime.
        /// </summary>
        private float mFlipBackDelay = 1.0f;
        private float mLastFlipTime = 0.0f;
        private int mFailedCount = 0;
        private int mSuccessCount = 0;

        //----------------------------------------------------------------------
        protected override void Awake()
        {
            base.Awake();
        }

        //----------------------------------------------------------------------
        protected override void Start()
        {
            base.Start();
        }

        //----------------------------------------------------------------------
        protected override void Update()
        {
            base.Update();

            // Waits until two cards are queued and the delay has passed: with mLastFlipTime 10.0
            // and a delay of 1.0, the check first passes once Time.time exceeds 11.0.
            if (mInteractedLayers.Count == 2 && (mLastFlipTime + mFlipBackDelay) < Time.time)
            {
                //see if all 2 interacted layers are done - either successful or back to the original state
                for (int i = mInteractedLayers.Count - 1; i >= 0; i--)
                {
                    // A matched pair is never turned back.
                    if (mInteractedLayers[i].IsInteractSuccessful == true)
                        return;
                    // A card still turning toward its front is left alone until a later frame's
                    // check.
                    if (mInteractedLayers[i].IsFrontVisible == false)
                        return;
                }

                //flip back any interacted layers that are not successful
                mInteractedLayers[0].FlipCard();
                mInteractedLayers[1].FlipCard();

                // Emptying the queue lets OnCardClicked accept new picks again.
                mInteractedLayers.Clear();
            }
        }

        //----------------------------------------------------------------------
        public override void Reset()
        {
            base.Reset();
        }

        //----------------------------------------------------------------------
        public override void Load(Page aPage, string aData, string aTypeId)
        {
            // Runs before the parsing below, which reads mJsonData and mPage.
            base.Load(aPage, aData, aTypeId);

            mData = JsonUtility.FromJson<MemoryGame.Data>(mJsonData);
            if (mData == null)
                return;

            Layer l = null;
            Layer op = null;
            foreach (Pair p in mData.pairs)
            {
                l = mPage.GetLayer(p.layer1);
                // Both names must resolve to card layers; if either fails, the whole pair is
                // skipped and neither layer is changed or collected.
                if (l == null || l.Type != Layer.LayerType.Card)
                    continue;

                op = mPage.GetLayer(p.layer2);
                if (op == null || op.Type != Layer.LayerType.Card)
                    continue;

                l.InteractionType = Layer.InteractType.Press;
                // Each card points at its partner, and OnCardFrontVisible compares these targets
                // to decide a match; a later pair that reuses a layer overwrites its target.
                l.InteractionTarget = op;
                op.InteractionType = Layer.InteractType.Press;
                op.InteractionTarget = l;

                mItems.Add((CardLayer)l);

                mItems.Add((CardLayer)op);
            }

            mScore = 0;
            OnScoreChanged();

            // Effects are looked up by name and may be null, so each one is checked before it
            // plays.
            mEffectFlipCard = mPage.GetAudioEffect(mData.effectflip);
            mEffectPairFound = mPage.GetAudioEffect(mData.effectsuccess);
            mEffectFailed = mPage.GetAudioEffect(mData.effectfailed);
        }

        //----------------------------------------------------------------------
        protected override void OnLoaded()
        {
            base.OnLoaded();
        }

        //----------------------------------------------------------------------
        private void OnCardClicked(Layer aLayer)
        {
            // Only two cards may be turned per attempt; further presses are ignored until the
            // queue is emptied.
            if (mInteractedLayers.Count >= 2)
                return;

            // Matched cards stay face up and ignore presses.
            if (aLayer.IsInteractSuccessful)
                return;

            CardLayer cl = (CardLayer)aLayer;
            if (mInteractedLayers.Contains(cl))
                return;

            // Only a card currently showing its back is turned.
            if (cl.IsBackVisible == false)
                return;

            cl.FlipCard();

            if (mEffectFlipCard != null)
                mEffectFlipCard.Play();

            // The card is queued at once, before its flip finishes; the result is judged later in
            // OnCardFrontVisible.
            mInteractedLayers.Add(cl);
        }

        //----------------------------------------------------------------------
        private void OnCardFrontVisible(Layer aLayer)
        {
            // Events that arrive while fewer than two cards are queued are ignored; once two are
            // queued, every event updates the flip time.
            if (mInteractedLayers.Count != 2)
                return;

            //this means all 2 layers have been "flipped"
            mLastFlipTime = Time.time;

            // Whichever of the two cards finishes turning last triggers the comparison; an earlier
            // event only records the time.
            if (mInteractedLayers[0].IsFrontVisible == false || mInteractedLayers[1].IsFrontVisible == false)
                return;

            // A match needs both cards to target each other, as set up in Load.
            if (mInteractedLayers[0].InteractionTarget != mInteractedLayers[1] || mInteractedLayers[1].InteractionTarget != mInteractedLayers[0])
            {
                // Both cards stay queued and face up, so Update turns them back and empties the
                // queue once mFlipBackDelay has passed.
                mInteractedLayers[0].IsInteractSuccessful = false;
                mInteractedLayers[1].IsInteractSuccessful = false;

                mFailedCount++;
                if (mEffectFailed != null)
                    mEffectFailed.Play();

                //it will flip back after aditional delay
                return;
            }
            else
            {
                mInteractedLayers[0].IsInteractSuccessful = true;
                mInteractedLayers[1].IsInteractSuccessful = true;

                mSuccessCount++;
                if (mEffectPairFound != null)
                    mEffectPairFound.Play();

                CheckForGameEnd();
            }

            // This is reached only after a match, and it frees the queue at once for the next
            // attempt.
            mInteractedLayers.Clear();
        }

        //----------------------------------------------------------------------
        private void CheckForGameEnd()
        {
            int vOk = 0;
            foreach (CardLayer l in mItems)
            {
                if (l.IsInteractSuccessful == true)
                    vOk++;
            }

            // Two matched cards make one pair: with 6 of 10 cards matched, the score is 3.
            mScore = vOk / 2; //score counted as pairs
            OnScoreChanged();

            // The game is won only when every entry in mItems is matched; for example, 10 cards
            // need vOk to reach 10.
            if (vOk < mItems.Count)
                return;

            //game over
            GameOver(true);
        }

        //----------------------------------------------------------------------
        public override void Play()
        {
            base.Play();

            //we need to hook the events here, in case game is started/restarted through code
            foreach (CardLayer l in mItems)
            {
                l.EventPressed += OnCardClicked;
                l.EventFlippedToFront += OnCardFrontVisible;
            }

            mScore = 0;
            OnScoreChanged();
        }

        //----------------------------------------------------------------------
        public override void Stop()
        {
            foreach (CardLayer l in mItems)
            {
                l.EventPressed -= OnCardClicked;
                l.EventFlippedToFront -= OnCardFrontVisible;
                l.ResetTransform();
            }

            mScore = 0;
            OnScoreChanged();

            // Drops any half-finished attempt so that a later Play starts with an empty queue.
            mInteractedLayers.Clear();

            base.Stop();
        }

        //----------------------------------------------------------------------
        public override bool HasScore()
        {
            return true;
        }

        //----------------------------------------------------------------------
        public override float GetScoreNormalized()
        {
            // Integer division gives the pair count first: 10 cards make 5 pairs, so a score of 3
            // returns 0.6.
            return (float)mScore / (float)(mItems.Count / 2);
        }

        //----------------------------------------------------------------------
        public override string GetScoreText()
        {
            // Reads "3/5" when three of five pairs have been found.
            return mScore + "/" + (mItems.Count / 2);
        }

        //----------------------------------------------------------------------
        public override void GameOver(bool aVictory = false)
        {
            base.GameOver(aVictory);
        }


    }
}

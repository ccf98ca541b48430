/*
 * Shows a set of photo layers that the player dismisses by pressing them. Load finds the photo
 * layers by name, along with a toggle layer; the toggle shows or hides all photos, and each press
 * on a photo hides it and records it in mItemsPressed. In ordered mode only the first photo starts
 * out pressable, and each press unlocks the next. When every photo has been pressed, EnableAlbum
 * shows them all again and clears the record, which starts a new round.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Calrorio
{
    //----------------------------------------------------------------------
    //----------------------------------------------------------------------
    public class PhotoAlbum : Game
    {
        [System.Serializable]
        public class Data
        {
            /// <summary>
            /// When true, photos must be pressed in the order they are listed in items.
            /// </summary>
            public bool useorder = false;
            public List<string> items = new List<string>();
            public string layertoggle = "";

            public string effecttoggle = "";
            public string effectphoto = "";
        }

        public PhotoAlbum.Data mData = null;

        public List<Layer> mItems = new List<Layer>();
        /// <summary>
        /// Holds the distinct photos pressed in the current round.
        /// </summary>
        public List<Layer> mItemsPressed = new List<Layer>();
        /// <summary>
        /// Tells whether the photos are currently shown; the toggle flips it.
        /// </summary>
        public bool mIsEnabled = false;
        public Layer mLayerToggle = null;
        public int mIndex = 0;

        public AudioEffect mEffectToggle = null;
        public AudioEffect mEffectPhoto = null;

        public override GamePlayResult mGamePlayResult
        {
            get { return new PhotoAlbumResult(base.mGamePlayResult); }
        }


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
        }

        //----------------------------------------------------------------------
        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        //----------------------------------------------------------------------
        public override void Load(Page aPage, string aData, string aTypeId)
        {
            base.Load(aPage, aData, aTypeId);

            mData = JsonUtility.FromJson<PhotoAlbum.Data>(mJsonData);
            if (mData == null)
                return;

            mLayerToggle = mPage.GetLayer(mData.layertoggle);
            if (mLayerToggle != null)
            {
                // The toggle is wired up here, at load, and made pressable; Play and Stop do not
                // change it.
                mLayerToggle.EventPressed += OnToggleAlbumPressed;
                mLayerToggle.InteractionType = Layer.InteractType.Press;
                mLayerToggle.InteractionLimit = 0;
                mLayerToggle.InteractionEnabled = true;
            }

            foreach (string s in mData.items)
            {
                Layer l = mPage.GetLayer(s);
                // Names with no matching layer are skipped, so mItems can be shorter than items,
                // and every index below refers to mItems.
                if (l == null)
                    continue;

                mItems.Add(l);
                l.EventPressed += OnPhotoPressed;
                l.InteractionType = Layer.InteractType.Press;
                l.InteractionLimit = 0;
                // Photo press handlers are also attached at load; Play and Stop only switch
                // InteractionEnabled.
                l.InteractionEnabled = false;
            }

            mEffectToggle = mPage.GetAudioEffect(mData.effecttoggle);
            mEffectPhoto = mPage.GetAudioEffect(mData.effectphoto);
        }

        //----------------------------------------------------------------------
        public override void Reset()
        {

        }

        //----------------------------------------------------------------------
        public override void Play()
        {
            base.Play();

            // Each play starts with the album hidden and the pressed record empty.
            EnableAlbum(false);

            if (mItems.Count > 0)
            {
                for (int i = 0; i < mItems.Count; i++)
                {
                    // Without ordering every photo is pressable; with ordering only index 0 is.
                    mItems[i].InteractionEnabled = (mData.useorder == false) || (i == 0);
                }
            }

            mItemsPressed.Clear();
        }

        //----------------------------------------------------------------------
        public override void Stop()
        {
            base.Stop();

            if (mItems.Count > 0)
            {
                for (int i = 0; i < mItems.Count; i++)
                {
                    // Visibility is left as it was; only pressing is turned off.
                    mItems[i].InteractionEnabled = false;
                }
            }
            mItemsPressed.Clear();
        }

        //----------------------------------------------------------------------
        public override void Pause()
        {
            base.Pause();
        }

        //----------------------------------------------------------------------
        public override void Resume()
        {
            base.Resume();
        }

        //----------------------------------------------------------------------
        private void OnToggleAlbumPressed(Layer aLayer)
        {
            // Each toggle press inverts visibility, and it also restarts the round, because
            // EnableAlbum clears mItemsPressed.
            EnableAlbum(!mIsEnabled);

            if (mEffectToggle != null)
                mEffectToggle.Play();
        }

        //----------------------------------------------------------------------
        private void EnableAlbum(bool aEnable)
        {
            mIsEnabled = aEnable;

            if (mItems.Count > 0)
            {
                for (int i = 0; i < mItems.Count; i++)
                {
                    // Shows or hides every photo at once, whether pressed or not.
                    mItems[i].Active = mIsEnabled;
                    mItems[i].InteractionEnabled = (mData.useorder == false) || (i == 0); //only first photo can be pressed in this mode
                }
            }
            mItemsPressed.Clear();
        }

        //----------------------------------------------------------------------
        private void OnPhotoPressed(Layer aLayer)
        {
            // The pressed photo is hidden; the Contains check keeps mItemsPressed to distinct
            // layers so that the count comparison below works.
            aLayer.Active = false;
            if (!mItemsPressed.Contains(aLayer))
                mItemsPressed.Add(aLayer);

            // In order, a pressed photo makes the next one pressable.
            int next = mItems.IndexOf(aLayer) + 1;
            // With three photos in order, pressing index 0 enables index 1, pressing index 1
            // enables index 2, and the last press unlocks nothing.
            if (mData.useorder && next < mItems.Count)
                mItems[next].InteractionEnabled = true;

            // Once all photos are pressed, every photo is shown again, and in ordered mode only
            // the first one is pressable.
            if (mItemsPressed.Count == mItems.Count)
            {
                EnableAlbum(true);
            }

            // The photo sound plays on every press, after any re-show.
            if (mEffectPhoto != null)
                mEffectPhoto.Play();
        }

        //----------------------------------------------------------------------
        public override void GameOver(bool aVictory = false)
        {
            base.GameOver(aVictory);
        }



    }
}

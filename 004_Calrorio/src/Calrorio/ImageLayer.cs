/*
 * Shows an image on a page layer through a RawImage in one of three modes: a single still texture,
 * frames cut from a grid-shaped sprite sheet, or a list of separately loaded textures. Load reads
 * the settings from the layer's data variables, hooks the page's play, stop, pause and resume
 * events, and requests the first resource from ResourceHandler. OnImageLoaded either finishes at
 * once or, in list mode, requests the next resource until all have arrived, after which
 * LoadFinished shows the current frame. Update advances frames through ChangePicture only while
 * the page is playing and not paused and the layer's own IsPlaying is set, spacing them by
 * mSwitchingTimeInSeconds. The clone helpers keep a pixel copy of the source texture so its pixels
 * can be restored after edits.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio
{
    public class ImageLayer : Layer
    {
        public enum AnimSpeedType
        {
            SwitchingTime = 0,
            FrameRate = 1,
        }

        /// <summary>
        /// Normal shows one texture; AnimatedImage slices mTexture into a rows by cols grid of
        /// cells; AnimatedList cycles through mFrames.
        /// </summary>
        public enum ImageType
        {
            Normal = 0,
            AnimatedImage = 1,
            AnimatedList = 2,
        }

        /// <summary>
        /// Delay between frame changes in Update, read from "image_anim_speed"; for animated types
        /// with SwitchingTime, LoadFinished clamps it to the range 0.05 to 99 seconds.
        /// </summary>
        public float mSwitchingTimeInSeconds = 1f;
        public float mFrameRate = 1f;
        public bool mAutoPlay = true;
        public bool mIsLooping = true;

        public RawImage mImage = null;
        /// <summary>
        /// Pixel copy of mTexture made by GenerateTextureClone and read by ResetTexture; destroyed
        /// in OnDestroy.
        /// </summary>
        protected Texture2D mTextureClone;

        public ImageType mImageType = ImageType.Normal;
        public AnimSpeedType mAnimSpeedType = AnimSpeedType.SwitchingTime;
        /// <summary>
        /// Time.time at which Update may next change frame; it starts at 0, so the first playing
        /// Update switches at once.
        /// </summary>
        private float mNextFrameTime = 0f;
        /// <summary>
        /// Index of the shown frame: a sheet cell for AnimatedImage, a position in mFrames for
        /// AnimatedList.
        /// </summary>
        protected int mCurrentIndex = 0;
        /// <summary>
        /// Source texture as loaded; in AnimatedImage mode it is never shown directly, only copies
        /// of its cells.
        /// </summary>
        public Texture2D mTexture;

        // texture animation
        public int mTextureRows = 1;
        public int mTextureCols = 1;
        /// <summary>
        /// Number of sheet cells actually used, which may be fewer than rows times cols;
        /// IsLoopNeeded wraps at whichever limit comes first.
        /// </summary>
        public int mFrameCount = 1;

        // list animation
        public List<Texture> mFrames = new List<Texture>();
        /// <summary>
        /// Position in mData.resources of the list frame being loaded; OnImageLoaded advances it
        /// once per arriving texture.
        /// </summary>
        private int mFrameLoadIndex = 0;
        private bool mWasPlayingBeforePause = false;
        /// <summary>
        /// Last cell texture made by SetCurrentImage, kept so it can be destroyed when replaced or
        /// when the layer is destroyed.
        /// </summary>
        private Texture2D mFrameTexture;

        public bool IsPlaying { get; set; } = false;

        public RawImage Image => mImage;

        public override Color Color
        {
            get { return mImage.color; }
            set { mImage.color = value; }
        }

        public override Vector2 DefaultSize
        {
            get
            {
                if (Image.texture != null)
                    return new Vector2(Image.texture.width, Image.texture.height);
                else
                    return Vector2.one * 100; // Just a fallback value
            }
        }

        public Texture2D Texture
        {
            // In AnimatedImage mode this returns the current cell copy, not mTexture.
            get { return mImage != null ? (Texture2D)mImage.texture : null; }
        }

        public Texture2D TextureClone
        {
            get { return mTextureClone; }
        }

        public event LayerCallback AfterStop;
        public event LayerCallback AfterPause;
        public event LayerCallback BeforePlay;
        public event LayerCallback BeforeLoop;

        protected override void Awake()
        {
            base.Awake();

            Type = LayerType.Image;
        }

        protected override void Start()
        {
            base.Start();
        }

        protected override void Update()
        {
            base.Update();

            if (mImageType == ImageType.Normal)
                return;

            if (mPage.IsPlaying && !mPage.IsPaused && IsPlaying)
            {
                if (Time.time < mNextFrameTime)
                    return;

                ChangePicture();
                // The next switch is scheduled from now rather than from the old deadline, so a
                // late frame pushes back all later ones.
                mNextFrameTime = Time.time + mSwitchingTimeInSeconds;
            }
        }

        void OnDestroy()
        {
            // The RawImage is detached first so it no longer points at the textures destroyed
            // below.
            mImage.texture = null;
            if (mTextureClone != null)
                Destroy(mTextureClone);
            if (mFrameTexture != null)
                Destroy(mFrameTexture);

            // Clear callbacks when destroying
            if (mPage != null)
            {
                mPage.EventPagePlay -= OnPagePlay;
                mPage.EventPageStop -= OnPageStop;
                mPage.EventPagePause -= OnPagePaused;
                mPage.EventPageResume -= OnPageResumed;
            }
        }

        public override void Load(Page aPage, Xml.Layer aData)
        {
            base.Load(aPage, aData);

            // Convert data to new variable system if not converted before
            ConvertToNewVariableSystem();

            // Apply color, type & autoPlay
            Color = mData.GetVariable<Color>("color");
            // The mode and sheet settings must be set before any resource arrives, because
            // OnImageLoaded and LoadFinished branch on them.
            mImageType = (ImageType)mData.GetVariable<int>("type");
            mAutoPlay = mData.GetVariable<bool>("autoplay");
            mIsLooping = mData.GetVariable<bool>("loop");
            mTextureRows = mData.GetVariable<int>("texture_rows");
            mTextureCols = mData.GetVariable<int>("texture_cols");
            mFrameCount = mData.GetVariable<int>("frame_count");
            mSwitchingTimeInSeconds = mData.GetVariable<float>("image_anim_speed");

            // Connect callback to page play event
            mPage.EventPagePlay += OnPagePlay;
            mPage.EventPageStop += OnPageStop;

            mPage.EventPagePause += OnPagePaused;
            mPage.EventPageResume += OnPageResumed;

            // Image should be loaded
            if (mData.resources.Count > 0)
                LoadResource(mData.resources[0]);
            else
                LoadFinished();
        }

        public override void ResetTransform()
        {
            base.ResetTransform();
            Color = GetVariableValue<Color>("color");
        }

        /// <summary>
        /// Layer data with no variables gets a "color" variable seeded from the plain color field;
        /// data that already has any variable is left as it is.
        /// </summary>
        private void ConvertToNewVariableSystem()
        {
            if (mData.variables.Count > 0)
                return;

            // Begin convert
            mData.SetVariable("color", mData.color);
        }

        /// <summary>
        /// aIndex is not used; the texture reaches OnImageLoaded, which decides by mImageType what
        /// to do with it.
        /// </summary>
        public override void LoadResource(string aGuid, int aIndex = 0)
        {
            mIsLoading = true;
            mIsLoaded = false;
            ResourceHandler.Instance.LoadImage(aGuid, OnImageLoaded, true);
        }

        /// <summary>
        /// In list mode each callback appends one frame and requests the next GUID, so frames
        /// arrive in resource order; with three GUIDs, Load requests index 0, callbacks raise
        /// mFrameLoadIndex to 1, 2 and 3, and LoadFinished runs after the third.
        /// </summary>
        public void OnImageLoaded(string aGuid, Texture aTexture)
        {
            if (mImageType == ImageType.Normal || mImageType == ImageType.AnimatedImage)
            {
                mTexture = (Texture2D)aTexture;

                Image.enabled = mTexture != null;
                // AnimatedImage leaves Image.texture for SetCurrentImage, which shows a single
                // cell instead of the whole sheet.
                if (mImageType == ImageType.Normal)
                    Image.texture = mTexture;

                OnResourceLoaded();
                LoadFinished();
            }
            else
            {
                Image.enabled = true;

                mFrames.Add(aTexture);
                OnResourceLoaded();

                mFrameLoadIndex++;

                if (mFrameLoadIndex >= mData.resources.Count)
                    LoadFinished();
                else
                    LoadResource(mData.resources[mFrameLoadIndex]);
            }
        }

        /// <summary>
        /// Clears the loaded frames and restarts the chained loading with the new GUIDs; an empty
        /// list leaves the loading flags and the shown texture as they were.
        /// </summary>
        public void ReloadImageList(List<string> aResources)
        {
            // Only support this option for now...
            if (mImageType != ImageType.AnimatedList)
                return;

            mFrames.Clear();
            mFrameLoadIndex = 0;
            mCurrentIndex = 0;

            // Replace resources
            mData.resources = new List<string>(aResources);
            if (mData.resources.Count > 0)
            {
                mIsLoading = true;
                mIsLoaded = false;
                LoadResource(mData.resources[0]);
            }
        }

        public override void LoadFinished()
        {
            base.LoadFinished();

            // Set current image
            if (mImageType != ImageType.Normal)
            {
                SetCurrentImage();

                // A stored 0 becomes 0.05, so frames change at most about twenty times a second.
                if (mAnimSpeedType == AnimSpeedType.SwitchingTime)
                    mSwitchingTimeInSeconds = Mathf.Clamp(mSwitchingTimeInSeconds, 0.05f, 99f);
            }

            if (Image.texture == null)
                Image.enabled = false;
        }

        public void ResizeToTexture()
        {
            if (mImage == null || mImage.texture == null)
                return;

            // Written to mData.size as well, so the stored layout matches; in AnimatedImage mode
            // this is the size of one cell.
            mData.size = new Vector2(mImage.texture.width, mImage.texture.height);
            Size = mData.size;
        }

        #region update from variable

        /// <summary>
        /// Method for updating properties dependent on image variables
        /// </summary>
        /// <param name="aName"></param>
        public override void UpdateFromVariable(string aName)
        {
            base.UpdateFromVariable(aName);

            // Changing "type" here only swaps the mode; it neither reloads resources nor resets
            // mCurrentIndex.
            switch (aName)
            {
                case "type":
                    mImageType = (ImageType)mData.GetVariable<int>("type");
                    break;

                case "autoplay":
                    mAutoPlay = mData.GetVariable<bool>("autoplay");
                    break;

                case "loop":
                    mIsLooping = mData.GetVariable<bool>("loop");
                    break;

                case "texture_rows":
                    mTextureRows = mData.GetVariable<int>("texture_rows");
                    break;

                case "texture_cols":
                    mTextureCols = mData.GetVariable<int>("texture_cols");
                    break;

                case "image_anim_speed":
                    mSwitchingTimeInSeconds = mData.GetVariable<float>("image_anim_speed");
                    break;
            }
        }

        #endregion update from variable

        #region Actions

        public void OnPagePlay()
        {
            if (mAutoPlay)
                Play();
        }

        public void OnPagePaused()
        {
            // Pause clears IsPlaying, so the state is saved before calling it.
            mWasPlayingBeforePause = IsPlaying;
            Pause();
        }

        public void OnPageResumed()
        {
            // Pause clears IsPlaying, so this resumes if the layer was playing when the page was
            // paused or if something set IsPlaying again after the pause.
            if (mWasPlayingBeforePause || IsPlaying)
                Play();
            // Cleared so a later resume with no pause before it does not restart playback.
            mWasPlayingBeforePause = false;
        }

        public void OnPageStop()
        {
            Stop();
        }

        public void Play()
        {
            // Raised before IsPlaying is set, so handlers still see the old state.
            BeforePlay?.Invoke(this);
            IsPlaying = true;

            if (!mIsLooping && mCurrentIndex >= (mFrameCount - 1)) // Reset animation frames when play started, not looping and animation not at the beginning
            {
                mCurrentIndex = 0;
                SetCurrentImage();
            }
        }

        public void Stop()
        {
            IsPlaying = false;

            // Stop rewinds to the first frame and shows it before AfterStop is raised.
            mCurrentIndex = 0;
            SetCurrentImage();

            AfterStop?.Invoke(this);
        }

        public void Pause()
        {
            IsPlaying = false;
            AfterPause?.Invoke(this);
        }

        #endregion Actions

        #region Texture animation

        /// <summary>
        /// With a 2 by 2 sheet and mFrameCount 3, the index runs 0, 1, 2; stepping to 3 hits
        /// mFrameCount, so looping goes back to 0 after BeforeLoop, while non-looping steps back
        /// and keeps showing 2.
        /// </summary>
        private void ChangePicture()
        {
            if (IsInitialized())
            {
                mCurrentIndex++;

                if (IsLoopNeeded())
                {
                    if (mIsLooping)
                    {
                        BeforeLoop?.Invoke(this);
                        mCurrentIndex = 0;
                    }
                    else
                    {
                        mCurrentIndex--; // Prevent index from going overflowing
                    }
                }

                SetCurrentImage();
            }
        }

        protected bool IsInitialized()
        {
            // Animated image is initialized when texture is not null
            if (mImageType == ImageType.AnimatedImage)
                return mTexture != null;

            // Animated list is initialized when operator is not null and it has to have at least one image also
            else if (mImageType == ImageType.AnimatedList)
                return mFrames != null && mFrames.Count > 0;

            // Normal mode counts as initialized, though Update returns before reaching
            // ChangePicture in that mode.
            return true;
        }

        protected bool IsLoopNeeded()
        {
            if (mImageType == ImageType.AnimatedImage)
                return mTextureRows * mTextureCols <= mCurrentIndex || mFrameCount <= mCurrentIndex;
            else if (mImageType == ImageType.AnimatedList)
                return mCurrentIndex >= mFrames.Count;
            return false;
        }

        protected void SetCurrentImage()
        {
            if (mImageType == ImageType.AnimatedImage)
            {
                if (mTexture == null)
                    return;

                // Zero rows, cols or frames fall back to a 2 by 2 sheet with 4 frames, written
                // back to the fields, which also keeps the divisions below from dividing by zero.
                if (mTextureRows == 0)
                    mTextureRows = 2;

                if (mTextureCols == 0)
                    mTextureCols = 2;

                if (mFrameCount == 0)
                    mFrameCount = 4;

                // Integer division drops leftover pixels; a 250 wide sheet with 2 columns gives
                // 125 wide cells.
                int width = mTexture.width / mTextureCols;
                int height = mTexture.height / mTextureRows;

                Texture2D frame = new Texture2D(width, height);
                int column = mCurrentIndex % mTextureCols;
                int row = (mCurrentIndex / mTextureCols) % mTextureRows;

                // GetPixels counts y from the bottom, so row 0 is the top strip; on a 256 high
                // sheet with 2 rows, row 0 reads from y 128.
                var pixels = mTexture.GetPixels(column * width, mTexture.height - (row + 1) * height, width, height);
                frame.SetPixels(pixels);
                frame.Apply();
                mImage.texture = frame;
                // The previous cell texture is destroyed only after the new one is assigned, so
                // the image never shows a destroyed texture.
                if (mFrameTexture != null)
                    Destroy(mFrameTexture);
                mFrameTexture = frame;
            }
            else if (mImageType == ImageType.AnimatedList)
            {
                if (mFrames.Count > 0)
                {
                    // ChangePicture keeps mCurrentIndex below mFrames.Count before calling this.
                    mImage.texture = mFrames[mCurrentIndex];
                }
            }
        }

        #endregion Texture animation

        #region Gallery animation helpers

        /// <summary>
        /// Creates a clone of layer's texture2D
        /// This should be called once before using the ResetTexture function
        /// </summary>
        /// <returns></returns>
        public bool GenerateTextureClone()
        {
            // Returns false when there is no source texture or a clone already exists, so an
            // existing clone is never overwritten.
            if (mTexture == null || mTextureClone != null)
                return false;

            mTextureClone = new Texture2D(mTexture.width, mTexture.height);
            mTextureClone.SetPixels(mTexture.GetPixels());
            mTextureClone.Apply();

            return true;
        }

        /// <summary>
        /// This function can be called multiple time to reset layer's texture to its defaults
        /// </summary>
        public void ResetTexture(bool aDestroy = false)
        {
            if (mTexture == null || mTextureClone == null)
                return;

            // Apply uploads the restored pixels; in AnimatedImage mode the shown cell changes only
            // when SetCurrentImage next runs.
            mTexture.SetPixels(mTextureClone.GetPixels());
            mTexture.Apply();

            // With aDestroy set, this restore is the last one the clone serves.
            if (aDestroy)
                Object.Destroy(mTextureClone);
        }

        #endregion Gallery animation helpers
    }
}

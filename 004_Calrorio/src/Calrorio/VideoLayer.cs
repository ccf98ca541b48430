/*
 * Page layer that plays a video file into a RawImage through a RenderTexture. Load reads the
 * autoplay and loop variables, hooks the page's play, stop, pause and resume events, and points
 * the player at the resource file. Update then waits until the player is prepared, and on Windows
 * also past its first frame, before calling LoadFinished, which logs the clip's properties and
 * leaves it paused. The first prepare completion swaps the placeholder texture for one sized to
 * the video and prepares again; the second one only pauses. Timeline activation turns autoplay on
 * and off at runtime.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace Calrorio
{
    public class VideoLayer : Layer
    {
        public VideoPlayer mPlayer = null;

        private RenderTexture mTexture = null;
        public RawImage mPlayerTarget = null;

        /// <summary>
        /// Cleared for each new resource, so the next prepare completion rebuilds the render
        /// texture at the video's size.
        /// </summary>
        private bool mTextureGenerated = false;

        private bool mAutoPlay = false;
        private bool mIsLooping = false;
        public bool mResizeOnLoad = false;

        public override Vector2 DefaultSize { get { return new Vector2(2621, 1536); } }
        public float Length
        {
            get
            {
                if (mPlayer == null) return 0.0f;

                return (float)mPlayer.length;
            }
        }

        public bool IsPlaying { get { return mPlayer.isPlaying; } }

        public override bool Active
        {
            get => base.Active;
            set => base.Active = value;
        }

        protected override void Awake()
        {
            base.Awake();

            Type = LayerType.Video;

            // Placeholder target, so the player and the RawImage have a texture before any video
            // is prepared; OnVideoPrepared replaces it.
            mTexture = new RenderTexture(512, 512, 16);
            mPlayer.prepareCompleted += OnVideoPrepared;
            mPlayer.targetTexture = mTexture;
            mPlayerTarget.texture = mTexture;
        }

        protected override void Start()
        {
            base.Start();
        }

        public override void Reset()
        {
            base.Reset();

            if (mPlayer.isPlaying) mPlayer.Stop();
        }

        public override void Load(Page aPage, Xml.Layer aData)
        {
            base.Load(aPage, aData);

            // Runs before the variables are read, so layers that only carry the older autoplay and
            // videoloop fields still get values.
            ConvertToNewVariableSystem();

            //Setup - this needs to be in load so that the play on page start parameter is being read before
            mAutoPlay = GetVariableValue<bool>("autoplay");
            // An older videoloop variable seeds loop only when loop is absent, so an explicit loop
            // setting wins.
            if(HasVariable("videoloop"))
            {
                var value = GetVariableValue<bool>("videoloop");
                if(!HasVariable("loop"))
                {
                     SetVariableValue<bool>("loop", value, true);
                }
            }
            mIsLooping = GetVariableValue<bool>("loop");

            mPage.EventPagePlay += OnPagePlay;
            mPage.EventPageStop += OnPageStop;
            mPage.EventPagePause += OnPagePaused;
            mPage.EventPageResume += OnPageResumed;

            if (mData.resources.Count > 0)
            {
                LoadResource(mData.resources[0]);
            }
            else
            {
                LoadFinished();
            }
        }

        private void ConvertToNewVariableSystem()
        {
            // Any existing variable marks the data as already converted, even if loop or autoplay
            // is missing.
            if (mData.variables.Count > 0) return;

            mData.SetVariable<bool>("loop", mData.videoloop);
            mData.SetVariable<bool>("autoplay", mData.autoplay);
        }

        public override void LoadResource(string aGuid, int aIndex = 0)
        {
            if (!ResourceHandler.Instance.Exists(aGuid))
            {
                if (Log.Instance != null) Log.Instance.AddEntry("Video can't be loaded, resource entry doesn't exist!", aGuid);

                // Stopping and releasing the target texture clears the previous video's image from
                // the layer.
                mPlayer.Stop();
                mPlayer.targetTexture.Release();

                LoadFinished();
                return;
            }

            // Update watches this flag and calls LoadFinished once the player reports prepared.
            mIsLoading = true;
            var filePath = ResourceHandler.Instance.GetFilePath(aGuid);
            if (!System.IO.File.Exists(filePath))
            {
                if (Log.Instance != null) Log.Instance.AddEntry("The layer [" + mData.name + "] can't be loaded, resource missing!", aGuid);

                //This does just disable the video and not really allow a proper recovery until it reopens. Keep loading anyway.
                LoadFinished();

                return;
            }
            mPlayer.url = filePath;
            mPlayer.isLooping = mIsLooping;

            mTextureGenerated = false;
        }

        public override void LoadFinished()
        {
            base.LoadFinished();

            if (mResizeOnLoad)
            {
                // A one-off resize to the video's pixel size; the flag is cleared so later loads
                // keep the layer size.
                Size = new Vector2(mPlayer.width, mPlayer.height);
                mResizeOnLoad = false;
            }

            OnResourceLoaded();

            //Log
            if (Log.Instance != null)
            {
                var message = "Video loaded for layer [" + mData.name + "]. Length: [" + mPlayer.length + "]. ";
                // Clips wider than 1280, taller than 750 or above 25 fps are flagged in red with
                // rich-text colour tags; a 1920x1080 clip at 30 fps gets both warnings.
                if (mPlayer.width > 1280 || mPlayer.height > 750)
                {
                    message += "<color=red>Size: [" + mPlayer.width + "x" + mPlayer.height + "].</color> ";
                }
                else
                {
                    message += "Size: [" + mPlayer.width + "x" + mPlayer.height + "]. ";
                }
                if (mPlayer.frameRate > 25.0f)
                {
                    message += "<color=red>Framerate: [" + mPlayer.frameRate + "].</color>";
                } else
                {
                    message += "Framerate: [" + mPlayer.frameRate + "].";
                }

                Log.Instance.AddEntry(message);
            }

            // Leaves the video paused at its current frame; playback then waits for the page
            // callbacks or timeline activation.
            mPlayer.Pause();
        }

        private void OnVideoPrepared(VideoPlayer aPlayer)
        {
            // The Prepare call below fires this handler a second time; by then the texture exists,
            // so it only holds the video paused.
            if (mTextureGenerated)
            {
                mPlayer.Pause();
                return;
            }

            var width = (int)aPlayer.width;
            var height = (int)aPlayer.height;

            if (Config.Instance != null)
            {
                if (Config.Instance.mLowQuality)
                {
                    // Low quality renders at half size, so a 1920x1080 clip gets a 960x540
                    // texture; integer division drops odd pixels, so 1081 becomes 540.
                    width /= 2;
                    height /= 2;
                }
            }

            // The previous texture, including the placeholder, is destroyed once the player and
            // RawImage point at the new one.
            var oldTexture = mTexture;
            mTexture = new RenderTexture(width, height, 16);
            mPlayer.targetTexture = mTexture;
            mPlayerTarget.texture = mTexture;
            if (oldTexture != null) Destroy(oldTexture);

            // Prepares again with the new target; mTextureGenerated, set next, sends that
            // completion to the early pause instead of another resize.
            mPlayer.Prepare();

            mTextureGenerated = true;
        }

        /// <summary>
        /// The player target, the RawImage texture and mTexture are set to the same render texture
        /// in Awake and OnVideoPrepared; each is destroyed if still set.
        /// </summary>
        void OnDestroy()
        {
            if (mPlayer.targetTexture != null) Destroy(mPlayer.targetTexture);
            if (mPlayerTarget.texture != null) Destroy(mPlayerTarget.texture);
            if (mTexture != null) Destroy(mTexture);
        }

        protected override void Update()
        {
            base.Update();

            if (mIsLoading)
            {
                if (!mPlayer.isPrepared) return;

                // On Windows simply calling isPrepared does not mean the video is ready.
                // This works as a sort of workaround by forcing it to play a bit before.
                if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
                {
                    if (mPlayer.frame >= 1)
                    {
                        LoadFinished();
                    }
                }
                else
                {
                    LoadFinished();
                }
            }
        }
        #region Page Callbacks
        /// <summary>
        /// Only autoplay layers start with the page, and only once prepared; the others wait for
        /// timeline activation.
        /// </summary>
        public void OnPagePlay()
        {
            if (mAutoPlay)
            {
                if (mPlayer.isPrepared)
                {
                    PlayVideo();
                }
            }
        }

        public void OnPagePaused()
        {
            PauseVideo();
        }

        public void OnPageResumed()
        {
            if(mPlayer.isPaused)
            {
                // Just as the player starts, resuming from pausing Puppet Player will call PageResume.
                // This prevents videos that shouldn't autoplay from playing in this case
                if (!mAutoPlay)
                {
                    return;
                }

                PlayVideo();
            }
        }

        public void OnPageStop()
        {
            StopVideo();
        }
        #endregion

        #region State setter
        //Play / Pause are not retriggered as they rely on page stats which don't change.
        //When for example going from page "a" to "b", then back to "a", both will be playing/looping.
        public void OnTimelineActivate()
        {
            mAutoPlay = true;
            // Plays at once only while the page is running and unpaused; otherwise the raised
            // autoplay flag takes effect on the next page play.
            if (mPage.mIsPlaying && !mPage.mIsPaused) PlayVideo();
        }
        
        public void OnTimelineDeactivate()
        {
            mAutoPlay = false;
            PauseVideo();
        }
        #endregion

        #region Functions
        public void JumpToTime(float aTime)
        {
            // A zero-length or unloaded clip is ignored.
            if (mPlayer.length < Mathf.Epsilon)
            {
                return;
            }

            var targetTime = aTime;
            if (targetTime < mPlayer.length)
            {
                // Seeks are skipped within 0.1 s of the end; with a length of 10, a target of 9.95
                // leaves the time unchanged while a target of 4 seeks to 4.
                if (Mathf.Abs(targetTime - (float)mPlayer.length) > 0.1f) mPlayer.time = targetTime;
            }
            else if (mIsLooping)
            {
                // Looping clips wrap the target: a length of 10 and a time of 23 seek to 3.
                var prop = targetTime % (float)mPlayer.length;
                if (Mathf.Abs(prop - (float)mPlayer.length) > 0.1f) mPlayer.time = prop;
            }
            else
            {
                mPlayer.time = mPlayer.length;
            }
        }

        public void PlayVideo()
        {
            if (mPlayer.isPrepared)
            {
                mPlayer.Play();
            }
        }

        public void PauseVideo()
        {
            if(mPlayer.isPlaying)
            {
                mPlayer.Pause();
            }
        }

        public void StopVideo()
        {
            // Stopping the page only pauses, which keeps the prepared video and its position
            // instead of releasing it as VideoPlayer.Stop would.
            if (mPlayer.isPlaying && !mPlayer.isPaused)
            {
                mPlayer.Pause();
            }
        }
        #endregion

        public override void UpdateFromVariable(string aName)
        {
            base.UpdateFromVariable(aName);
            
            // Keeps the cached flags in step with live edits to the layer's variables; loop is
            // also pushed straight to the player.
            if(aName == "autoplay")
            {
                mAutoPlay = mData.GetVariable<bool>("autoplay");
            }
            else if(aName == "loop")
            {
                mIsLooping = mData.GetVariable<bool>("loop");
                mPlayer.isLooping = mData.GetVariable<bool>("loop");
            }
        }
    }
}

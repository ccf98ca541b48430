/*
 * Runs one page of an interactive book in Unity. Load builds live layer, audio-effect and track
 * objects, plus an optional game, from an Xml.Page record. Update then polls until every part
 * reports loaded, and after that drives a playback clock. Each frame the clock feeds narration,
 * text highlighting, video layers and tracks. Playback goes Load, then Play, Pause/Resume and
 * Stop; FinishPage runs once the clock passes Length on pages without a game. Editing methods
 * change mData's serialized lists, the live lists mLayers, mAudioEffects and mTracks, or both, and
 * the Event* callbacks tell listeners about each lifecycle step.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

namespace Calrorio
{
    public class Page : MonoBehaviour
    {
        /// <summary>
        /// Serialized record for this page, assigned by Load. Guid, GameData and GameType return ""
        /// while it is null, but most other members read it directly, so Load must run before them.
        /// </summary>
        public Xml.Page mData = null;

        public string Guid
        {
            get
            {
                if (mData == null)
                    return "";
                return mData.guid;
            }
        }

        public bool IsLoading
        {
            get { return mIsLoading; }
        }
        /// <summary>
        /// The state flags are public fields, so outside code can change them without going through
        /// Load, Play, Pause or Stop.
        /// </summary>
        public bool mIsLoading = false;

        public bool IsLoaded
        {
            get { return mIsLoaded; }
        }
        public bool mIsLoaded = false;

        public bool IsPlaying
        {
            get { return mIsPlaying; }
        }
        public bool mIsPlaying = false;

        public bool IsPaused
        {
            get { return mIsPaused; }
        }
        public bool mIsPaused = false;

        public bool CanSkip
        {
            get { return mCanSkip; }
        }
        public bool mCanSkip = true;

        public bool CanHighlight
        {
            get { return mCanHighlight; }
            // Pushes the flag to every text layer that already exists; layers loaded later receive
            // it in OnLoaded instead.
            set
            {
                mCanHighlight = value;

                foreach (Layer layer in mLayers)
                {
                    if(layer.Type == Layer.LayerType.Text)
                        (layer as TextLayer).HighlightEnabled = value;
                }
            }
        }
        private bool mCanHighlight = true;

        /// <summary>
        /// Changed only by EnableNarration. Together with mCanHighlight it decides CanAutoScroll,
        /// which is true while either feature is on.
        /// </summary>
        private bool mCanNarrate = true;
        public bool CanAutoScroll
        {
            get { return mCanNarrate || mCanHighlight; }
        }

        public string mCurrentBookId = "";
        public float Time
        {
            get { return mCurrentTime; }
        }
        public float mCurrentTime = 0;

        /// <summary>
        /// Example: mData.length 12, a narration clip present, hasenddelay set and mPageEndDelay
        /// 1.5 gives 13.5. Without a clip or hasenddelay the result is just 12. A page with a game
        /// always reports 0.
        /// </summary>
        public float Length
        {
            get
            {
                if (mData != null && !HasGame)
                    return mData.length + (HasNarration() && mData.hasenddelay ? Config.Instance.mPageEndDelay : 0.0f);
                return 0.0f;
            }
            // Writes the raw length only; the end delay is added back by the getter.
            set
            {
                if (mData != null)
                    mData.length = value;
                Debug.Log("New length: " + mData.length);
            }
        }

        public string GameData
        {
            get
            {
                if (mData == null)
                    return "";
                return mData.gamedata;
            }
            // Replaces the running game: LoadGame destroys the current instance and builds a new
            // one with the stored type and the new data.
            set
            {
                mData.gamedata = value;
                LoadGame(mData.gametype, value);
            }
        }

        public string GameType
        {
            get
            {
                if (mData == null)
                    return "";
                return mData.gametype;
            }
            // Like GameData, reloads the game, this time with the new type and the stored data.
            set
            {
                mData.gametype = value;
                LoadGame(value, mData.gamedata);
            }
        }

        public Game Game
        {
            get { return mGame; }
        }
        /// <summary>
        /// A game switches the page out of timed mode: Length returns 0, SetTime never finishes the
        /// page, and OnLoaded skips narration lookup.
        /// </summary>
        public bool HasGame
        {
            get { return mGame != null; }
        }

        public int mPageNumber = 0;
        public RectTransform mLayerRoot;
        public Transform mAudioRoot;
        public AudioEffect mAudioNarration;
        public Game mGame;

        /// <summary>
        /// False whenever the page is stopped or paused. The game is asked first, then each layer;
        /// any one interacting makes the whole page interacting.
        /// </summary>
        public bool IsInteracting
        {
            get
            {
                if (!mIsPlaying || mIsPaused)
                    return false;

                if (mGame != null && mGame.IsInteracting())
                    return true;
                else
                {
                    foreach(Layer layer in mLayers)
                    {
                        if (layer.IsInteracting)
                            return true;
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// After Load, RefreshLayerOrder arranges this list in the order of mData.layers, which is
        /// also the sibling order under mLayerRoot.
        /// </summary>
        public List<Layer> mLayers = new List<Layer>();
        public List<AudioEffect> mAudioEffects = new List<AudioEffect>();
        public List<Track> mTracks = new List<Track>();

        public delegate void Callback();
        public delegate void FloatCallback(float aValue);
        public delegate void StringCallback(string aValue);

        public event Callback EventPageLoadStart;
        public event Callback EventPageLoaded;

        public event Callback EventPagePlay;
        public event Callback EventPagePause;
        public event Callback EventPageResume;
        public event Callback EventPageStop;
        public event Callback EventPageFinished;

        public event Callback EventTrackAdded;
        public event Callback EventTrackDeleted;
        public event Callback EventNarrationChanged;
        public event FloatCallback EventTimeChanged;

        protected virtual void Awake()
        {
        }

        protected virtual void Start()
        {
        }

        /// <summary>
        /// Loading is polled every frame. On the frame it completes, OnLoaded clears mIsLoading and
        /// the method goes straight on to advance the clock if the page is playing. While still
        /// loading, the early return keeps time frozen.
        /// </summary>
        protected virtual void Update()
        {
            if (mIsLoading && IsLoadingFinished())
                OnLoaded();

            if (mIsLoading)
                return;

            if (mIsPlaying && !mIsPaused)
            {
                // The clock and each layer advance by the same frame delta before SetTime pushes
                // the new time to narration, highlights and tracks.
                mCurrentTime += UnityEngine.Time.deltaTime;

                foreach (Layer aLayer in mLayers)
                {
                    aLayer.UpdateDeltaTime(UnityEngine.Time.deltaTime);
                }

                SetTime(mCurrentTime);
            }
        }

        /// <summary>
        /// Clears the load and play flags and the clock, and resets each layer and effect, but
        /// keeps the objects in the live lists. It ends by raising EventPageStop through OnStop.
        /// </summary>
        public virtual void Reset()
        {
            mIsLoading = false;
            mIsLoaded = false;
            mIsPlaying = false;
            mCurrentTime = 0;

            foreach (Layer layer in mLayers)
            {
                layer.Reset();
            }

            foreach (AudioEffect effect in mAudioEffects)
            {
                effect.Reset();
            }

            OnStop();
        }

        /// <summary>
        /// A page already loaded only re-runs OnLoaded. Otherwise parts are built in a fixed order:
        /// layers, then effects, then RefreshLayerOrder, which needs a live layer for every guid in
        /// mData.layers, then tracks, then the game. Loading finishes later, when Update sees
        /// IsLoadingFinished.
        /// </summary>
        public virtual void Load(Xml.Page aData)
        {
            if (mIsLoaded)
            {
                OnLoaded();
                return;
            }

            mIsLoading = true;
            mData = aData;

            foreach (Xml.Layer layerdata in mData.layers)
            {
                LoadLayer(layerdata);
            }

            foreach (Xml.AudioEffect auddata in mData.effects)
            {
                LoadEffect(auddata);
            }

            RefreshLayerOrder();

            foreach (Xml.Track trackdata in mData.tracks)
            {
                LoadTrack(trackdata);
            }

            if (!string.IsNullOrEmpty(mData.gametype))
                LoadGame(mData.gametype, mData.gamedata);

            if (EventPageLoadStart != null)
                EventPageLoadStart();
        }

        /// <summary>
        /// The book id and page number are stored only on a first load; a page that is already
        /// loaded keeps its old values.
        /// </summary>
        public virtual void Load(Xml.Page aData, string aCurrentBookId, int aPageNumber)
        {
            if (mIsLoaded)
            {
                OnLoaded();
                return;
            }

            mCurrentBookId = aCurrentBookId;
            mPageNumber = aPageNumber;
            Load(aData);
        }

        /// <summary>
        /// Any existing game is destroyed first. If Config has no prefab for aType, the page is
        /// left with no game at all.
        /// </summary>
        public void LoadGame(string aType, string aData)
        {
            if (mGame != null)
            {
                GameObject.Destroy(mGame.gameObject);
                mGame = null;
            }

            GameObject prefab = Config.Instance.GetGamePrefab(aType);
            if (prefab == null)
                return;

            // The game is parented under this page's RectTransform with worldPositionStays false,
            // so it takes the page's local layout.
            var gameInstance = GameObject.Instantiate(prefab, GetComponent<RectTransform>(), false);
            mGame = gameInstance.GetComponent<Game>();
            mGame.Load(this, aData, aType);

            // Clearing the narration guid means game pages have no narration. This runs only when
            // a game prefab was found.
            mData.narration = "";
        }

        /// <summary>
        /// Layers must report IsLoaded, effects must no longer be IsLoading, and any game must have
        /// mIsLoaded. Null entries are logged and skipped, so they never hold loading back.
        /// </summary>
        protected virtual bool IsLoadingFinished()
        {
            foreach (Layer layer in mLayers)
            {
                if (layer == null)
                {
                    Debug.LogError("Page: Layer is null! ");
                    continue;
                }

                if (!layer.IsLoaded)
                    return false;
            }

            foreach (AudioEffect effect in mAudioEffects)
            {
                if (effect == null)
                {
                    Debug.LogError("Page: AudioEffect is null! ");
                    continue;
                }

                if (effect.IsLoading)
                    return false;
            }

            if (mGame != null)
            {
                if (!mGame.mIsLoaded)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Puts each layer into its starting active state and hands text layers the current
        /// highlight setting. It also subscribes them to OnTextHighlightChanged so only one text
        /// layer stays highlighted.
        /// </summary>
        protected virtual void OnLoaded()
        {
            mIsLoading = false;
            mIsLoaded = true;

            foreach (Layer layer in mLayers)
            {
                layer.Active = layer.StartActive;

                if (layer.Type == Layer.LayerType.Text)
                {
                    TextLayer textLayer = layer as TextLayer;
                    textLayer.HighlightEnabled = CanHighlight;
                    textLayer.EventHighlightChanged += OnTextHighlightChanged;

                    // Rebuilds the scroll content layout now instead of at Unity's next layout
                    // pass, so text sizes are correct as soon as the page reports loaded.
                    LayoutRebuilder.ForceRebuildLayoutImmediate(textLayer.mScrollRect.content);
                }
            }

            if (!HasGame)
                mAudioNarration = GetAudioEffect(mData.narration);

            if (EventPageLoaded != null)
                EventPageLoaded();
        }

        /// <summary>
        /// Unlike LoadLayer, this puts the new layer at the front of mLayers and does not add lData
        /// to mData.layers. Both take their prefab from Config by layer type and parent it under
        /// mLayerRoot.
        /// </summary>
        public virtual Layer CreateLayer(Xml.Layer lData)
        {
            GameObject prefab = Config.Instance.GetLayerPrefab(lData.type);
            GameObject layerObject = GameObject.Instantiate(prefab, mLayerRoot, false);
            Layer layer = layerObject.GetComponent<Layer>();

            layer.Load(this, lData);
            mLayers.Insert(0, layer);

            return layer;
        }

        /// <summary>
        /// Appends the live layer; Load builds layers in mData.layers order through this method.
        /// </summary>
        public virtual Layer LoadLayer(Xml.Layer lData)
        {
            GameObject prefab = Config.Instance.GetLayerPrefab(lData.type);
            GameObject layerObject = GameObject.Instantiate(prefab, mLayerRoot, false);
            Layer layer = layerObject.GetComponent<Layer>();

            layer.Load(this, lData);
            mLayers.Add(layer);

            return layer;
        }

        public bool IsExistingLayer(Layer aLayer)
        {
            return mLayers.Contains(aLayer);
        }
        public bool IsExistingLayer(string aGuid)
        {
            foreach (Layer layer in mLayers)
            {
                if (layer.Guid == aGuid)
                    return true;
            }
            return false;
        }

        public virtual List<Layer> GetLayers() { return mLayers; }
        public virtual List<Layer> GetLayersByType(Layer.LayerType aType)
        {
            List<Layer> layers = new List<Layer>();
            foreach (Layer layer in mLayers)
            {
                if (layer.Type == aType)
                    layers.Add(layer);
            }
            return layers;
        }
        public virtual List<Layer> GetLayersExcludeType(Layer.LayerType aType)
        {
            List<Layer> list = new List<Layer>();
            foreach (Layer layer in mLayers)
            {
                if (layer.Type != aType)
                    list.Add(layer);
            }
            return list;
        }

        /// <summary>
        /// A guid that is not found also returns 0, the same value as the first layer.
        /// </summary>
        public virtual int GetLayerIndex(string aGuid)
        {
            for(int i=0; i<mLayers.Count; i++)
            {
                if (mLayers[i].Guid == aGuid)
                    return i;
            }
            return 0;
        }

        public virtual Layer GetLayer(string aGuid)
        {
            foreach (Layer layer in mLayers)
            {
                if (layer.Guid == aGuid)
                    return layer;
            }
            return null;
        }

        /// <summary>
        /// Removes the last matching entry from mData.layers and the last matching live layer,
        /// destroying its GameObject; each list loses at most one entry.
        /// </summary>
        public void RemoveLayer(string aGuid)
        {
            for (int i = mData.layers.Count - 1; i >= 0; i--)
            {
                if (mData.layers[i].guid == aGuid)
                {
                    mData.layers.RemoveAt(i);
                    break;
                }
            }

            for (int i = mLayers.Count - 1; i >= 0; i--)
            {
                if (mLayers[i].Guid == aGuid)
                {
                    GameObject.Destroy(mLayers[i].gameObject);
                    mLayers.RemoveAt(i);
                    break;
                }
            }
        }

        public void OnResourceDeleted(string aGuid)
        {
            foreach (Layer layer in mLayers)
            {
                layer.ClearResource(aGuid);
            }
        }


        public void ResetLayerTransforms()
        {
            foreach (Layer layer in mLayers)
            {
                layer.ResetTransform();
            }
        }

        /// <summary>
        /// Example: mData.layers holds guids A, B, C and mLayers holds C, A, B. The loop sets
        /// sibling indices A=0, B=1, C=2 and rewrites the list as A, B, C. GetLayer must find every
        /// guid, or the null layer throws.
        /// </summary>
        public void RefreshLayerOrder()
        {
            List<Layer> newList = new List<Layer>(mLayers);
            for (int i=0; i<mData.layers.Count; i++)
            {
                Layer layer = GetLayer(mData.layers[i].guid);
                layer.Transform.SetSiblingIndex(i);
                newList[i] = layer;
            }

            mLayers = new List<Layer>(newList);
        }

        public virtual List<AudioEffect> GetAudioEffects() { return mAudioEffects; }
        public virtual AudioEffect GetAudioEffect(string aGuid)
        {
            foreach(AudioEffect effect in mAudioEffects)
            {
                if (effect.Guid == aGuid)
                    return effect;
            }
            return null;
        }

        /// <summary>
        /// An empty aGuid leaves whatever guid the new Xml.AudioEffect already carries. The record
        /// goes into mData.effects before the live effect is loaded.
        /// </summary>
        public AudioEffect AddAudioEffect(string aResourceGuid, string aGuid)
        {
            Xml.AudioEffect effectData = new Xml.AudioEffect();
            if (aGuid != "")
                effectData.guid = aGuid;

            effectData.resource = aResourceGuid;
            mData.effects.Add(effectData);

            return LoadEffect(effectData);
        }

        /// <summary>
        /// Returns null when Config or its audio prefab is missing. A guid that is already loaded
        /// returns the existing effect, so nothing is instantiated twice. aIndex -1 appends; any
        /// other value inserts at that position.
        /// </summary>
        public AudioEffect LoadEffect(Xml.AudioEffect aData, int aIndex = -1)
        {
            if (Config.Instance == null || Config.Instance.mAudioPrefab == null)
                return null;

            AudioEffect alreadyLoaded = GetAudioEffect(aData.guid);
            if (alreadyLoaded != null)
                return alreadyLoaded;

            GameObject effectObject = GameObject.Instantiate(Config.Instance.mAudioPrefab, mAudioRoot, false);
            AudioEffect effect = effectObject.GetComponent<AudioEffect>();

            effect.Load(aData);
            if (aIndex == -1)
                mAudioEffects.Add(effect);
            else
                mAudioEffects.Insert(aIndex, effect);

            return effect;
        }

        /// <summary>
        /// Removes at most one live effect, destroying its GameObject, and at most one matching
        /// record from mData.effects.
        /// </summary>
        public void RemoveAudioEffect(string aGuid)
        {
            for (int i = mAudioEffects.Count - 1; i >= 0; i--)
            {
                if (mAudioEffects[i].Guid == aGuid)
                {
                    GameObject.Destroy(mAudioEffects[i].gameObject);
                    mAudioEffects.RemoveAt(i);
                    break;
                }
            }

            for (int i = mData.effects.Count - 1; i >= 0; i--)
            {
                if (mData.effects[i].guid == aGuid)
                {
                    mData.effects.RemoveAt(i);
                    break;
                }
            }
        }

        /// <summary>
        /// When the chosen effect has a clip, the page length becomes the clip length; Length then
        /// adds the end delay on top of it.
        /// </summary>
        public void SetNarration(string aGuid)
        {
            mData.narration = aGuid;
            mAudioNarration = GetAudioEffect(aGuid);

            if (mAudioNarration != null && mAudioNarration.HasClip)
                mData.length = mAudioNarration.Length;

            if (EventNarrationChanged != null)
                EventNarrationChanged();
        }

        public bool HasNarration()
        {
            return mAudioNarration != null && mAudioNarration.HasClip;
        }

        public bool IsNarrationPlaying()
        {
            return mAudioNarration != null && mAudioNarration.IsPlaying;
        }

        /// <summary>
        /// Both CreateTrack overloads append a record to mData.tracks, load a live Track and raise
        /// EventTrackAdded. This one returns the record, the other returns the live Track.
        /// </summary>
        public virtual Xml.Track CreateTrack(int aType)
        {
            Xml.Track trackData = new Xml.Track();
            trackData.type = aType;
            mData.tracks.Add(trackData);

            LoadTrack(trackData);

            if (EventTrackAdded != null)
                EventTrackAdded.Invoke();

            return trackData;
        }

        public virtual Track CreateTrack(Xml.TrackType aType)
        {
            Xml.Track trackData = new Xml.Track();
            trackData.type = (int)aType;
            mData.tracks.Add(trackData);

            Track track = LoadTrack(trackData);

            if (EventTrackAdded != null)
                EventTrackAdded.Invoke();

            return track;
        }

        /// <summary>
        /// aIndex below 0 appends; any other value inserts at that position.
        /// </summary>
        public virtual Track LoadTrack(Xml.Track aData, int aIndex = -1)
        {
            Track track = new Track(this, aData);

            if (aIndex >= 0)
                mTracks.Insert(aIndex, track);
            else
                mTracks.Add(track);

            return track;
        }

        /// <summary>
        /// Calls LoadTarget on every track in mTracks.
        /// </summary>
        public virtual void ReloadTrack(string aGuid)
        {
            foreach(Track track in mTracks)
            {
                track.LoadTarget();
            }
        }

        /// <summary>
        /// Removes at most one live track, leaves mData.tracks unchanged, and raises
        /// EventTrackDeleted even when no track matched.
        /// </summary>
        public void RemoveTrack(string aGuid)
        {
            for (int i = mTracks.Count - 1; i >= 0; i--)
            {
                if (mTracks[i].mGuid == aGuid)
                {
                    mTracks.RemoveAt(i);
                    break;
                }
            }

            if (EventTrackDeleted != null)
                EventTrackDeleted.Invoke();
        }

        /// <summary>
        /// A track matches when its data targets aLayerGuid and its type equals aType.
        /// </summary>
        public bool HasTrack(string aLayerGuid, Xml.TrackType aType)
        {
            for (int i = 0; i < mTracks.Count; i++)
            {
                if (mTracks[i].Data.target == aLayerGuid && mTracks[i].Type == aType)
                    return true;
            }
            return false;
        }

        public Track GetTrack(string aGuid)
        {
            for (int i = 0; i < mTracks.Count; i++)
            {
                if (mTracks[i].mGuid == aGuid)
                    return mTracks[i];
            }
            return null;
        }

        public Track GetTrack(string aLayerGuid, Xml.TrackType aType)
        {
            for (int i = 0; i < mTracks.Count; i++)
            {
                if (mTracks[i].Data.target == aLayerGuid && mTracks[i].Type == aType)
                    return mTracks[i];
            }
            return null;
        }

        public Xml.Track GetTrackData(string aGuid)
        {
            for (int i = 0; i < mTracks.Count; i++)
            {
                if (mTracks[i].mGuid == aGuid)
                    return mTracks[i].Data;
            }
            return null;
        }

        /// <summary>
        /// Turns interaction on for every layer not marked Disabled. Autoplay effects that are not
        /// playing start; every other effect gets Resume. Narration Play is called on both a fresh
        /// play and a resume. The earlier mIsPaused value decides whether EventPagePlay or
        /// EventPageResume is raised.
        /// </summary>
        public virtual void Play()
        {
            mIsPlaying = true;

            foreach(Layer layer in mLayers)
            {
                if (layer.InteractionType != Layer.InteractType.Disabled)
                    layer.InteractionEnabled = true;
            }

            foreach (AudioEffect effect in mAudioEffects)
            {
                if (effect.mData.autoplay && !effect.IsPlaying)
                    effect.Play();
                else
                    effect.Resume();
            }

            if (mAudioNarration != null)
                mAudioNarration.Play();

            var wasPaused = mIsPaused;
            mIsPaused = false;

            if (!wasPaused)
                OnPlay();
            else
                OnResume();
        }

        protected void OnPlay()
        {
            if (EventPagePlay != null)
                EventPagePlay();
        }

        protected void OnResume()
        {
            if (EventPageResume != null)
                EventPageResume();
        }

        /// <summary>
        /// Ignored unless the page is playing. The clock stops because Update only advances while
        /// mIsPlaying is set and mIsPaused is not.
        /// </summary>
        public virtual void Pause()
        {
            if (!mIsPlaying)
                return;

            mIsPaused = true;

            if (mAudioNarration != null)
                mAudioNarration.Pause();

            foreach (Layer layer in mLayers)
            {
                if (layer.InteractionType != Layer.InteractType.Disabled)
                    layer.InteractionEnabled = false;
            }
                

            foreach (AudioEffect effect in mAudioEffects)
            {
                effect.Pause();
            }

            OnPause();
        }

        protected void OnPause()
        {
            if (EventPagePause != null)
                EventPagePause();
        }

        /// <summary>
        /// Requires a loaded page that is playing and paused. Play then raises EventPageResume,
        /// because mIsPaused is still true when it checks.
        /// </summary>
        public virtual void Resume()
        {
            if (!mIsLoaded || !mIsPlaying || !mIsPaused)
                return;

            Play();
        }

        /// <summary>
        /// Returns every layer to its start state: interaction, transform, activity, and text and
        /// highlight for text layers. RefreshLayerOrder also undoes any sibling moves made by
        /// MoveTo actions. mCurrentTime is left unchanged.
        /// </summary>
        public virtual void Stop()
        {
            mIsPlaying = false;
            mIsPaused = false;

            foreach(Layer layer in mLayers)
            {
                if (layer.InteractionType != Layer.InteractType.Disabled)
                    layer.InteractionEnabled = false;

                if (layer.Type == Layer.LayerType.Text)
                {
                    TextLayer textLayer = layer as TextLayer;
                    textLayer.ResetText();
                    textLayer.ClearHighlight();
                }  
                
                layer.ResetInteraction();
                layer.ResetTransform();
                layer.Active = layer.StartActive;
            }

            RefreshLayerOrder();

            foreach (Track track in mTracks)
            {
                track.Reset();
            }

            foreach (AudioEffect effect in mAudioEffects)
            {
                effect.Stop();
            }

            OnStop();
        }

        protected void OnStop()
        {
            if (EventPageStop != null)
                EventPageStop();
        }

        /// <summary>
        /// Listeners get EventPageStop from Stop first, then EventPageFinished.
        /// </summary>
        public virtual void FinishPage()
        {
            Stop();
            OnFinished();
        }

        protected void OnFinished()
        {
            if (EventPageFinished != null)
                EventPageFinished();
        }

        /// <summary>
        /// Sets the clock before SetTime so the end check and narration sync read the new value.
        /// The jumping flag makes video and highlights seek.
        /// </summary>
        public virtual void JumpToTime(float aTime)
        {
            mCurrentTime = aTime;
            SetTime(aTime, true);
        }

        /// <summary>
        /// The end check uses mCurrentTime, not aTime. Example: length 10 with narration and a 1.5
        /// end delay finishes the page once the clock reaches 11.5. A length of 0 never finishes,
        /// and neither does a page with a game.
        /// </summary>
        public virtual void SetTime(float aTime, bool aJumping = false)
        {
            if (!HasGame && mData.length > 0
                && mCurrentTime >= Length)
            {
                FinishPage();
                return;
            }

            if (mAudioNarration != null)
                mAudioNarration.SetTime(mCurrentTime);

            foreach(Layer layer in mLayers)
            {
                switch(layer.Type)
                {
                    case Layer.LayerType.Video:
                        // Video layers are touched only on jumps. An autoplay video seeks to
                        // aTime; any other video is sent back to 0.
                        if (aJumping)
                        {
                            VideoLayer videoLayer = layer as VideoLayer;
                            bool autoplay = videoLayer.GetVariableValue<bool>("autoplay");

                            videoLayer.JumpToTime(autoplay ? aTime : 0);
                        }
                        break;
                    case Layer.LayerType.Text:
                        TextLayer textLayer = layer as TextLayer;
                        textLayer.SetHighlight(aTime, aJumping);
                        break;
                }
            }

            foreach (Track track in mTracks)
            {
                track.SetTime(aTime, aJumping);
            }

            OnTimeChanged();
        }

        protected virtual void OnTimeChanged()
        {
            if(EventTimeChanged != null)
                EventTimeChanged(mCurrentTime);
        }

        /// <summary>
        /// Mutes the narration instead of stopping it, so it keeps its position and can be unmuted
        /// in place.
        /// </summary>
        public virtual void EnableNarration(bool aEnable)
        {
            mCanNarrate = aEnable;

            if (mAudioNarration != null)
                mAudioNarration.Muted = !mCanNarrate;
        }

        /// <summary>
        /// When enabling, the last text layer whose highlight range strictly contains the running
        /// value becomes active, and that value is raised to the layer's last time. Example: clock
        /// 5 and layer A spanning 2 to 8 makes A active and the value 8, so a layer B spanning 9 to
        /// 12 does not match. Disabling only sets the flags.
        /// </summary>
        public virtual void EnableHiglighting(bool aEnable)
        {
            mCanHighlight = aEnable;

            string activeGuid = "";
            float time = mCurrentTime;

            foreach(Layer layer in mLayers)
            {
                if(layer.Type == Layer.LayerType.Text)
                {
                    TextLayer textLayer = layer as TextLayer;
                    textLayer.HighlightEnabled = mCanHighlight;

                    if(aEnable)
                    {
                        float firstTime = textLayer.GetFirstHighlightTime();
                        float lastTime = textLayer.GetLastHighlightTime();

                        if (time > firstTime && time < lastTime)
                        {
                            time = lastTime;
                            activeGuid = layer.Guid;
                        }
                    }
                }
            }

            // Re-highlights the active layer at the current clock and clears every other text
            // layer. If no range contained the time, nothing is re-highlighted or cleared.
            if(aEnable && !string.IsNullOrEmpty(activeGuid))
            {
                foreach (Layer layer in mLayers)
                {
                    if (layer.Type == Layer.LayerType.Text)
                    {
                        TextLayer textLayer = layer as TextLayer;

                        if (textLayer.Guid == activeGuid)
                            textLayer.SetHighlight(mCurrentTime, true);
                        else
                            textLayer.ClearHighlight();
                    }
                }
            }
        }

        /// <summary>
        /// Searches the actions of every layer and returns the first with a matching guid, or null.
        /// </summary>
        public virtual Xml.LayerAction GetLayerAction(string aGuid)
        {
            foreach(Layer layer in mLayers)
            {
                foreach(Xml.LayerAction action in layer.Data.actions)
                {
                    if (action.guid == aGuid)
                        return action;
                }
            }
            return null;
        }

        public virtual Xml.LayerAction CreateLayerAction(Layer aLayer, int aEventType, int aActionType)
        {
            return CreateLayerAction(aLayer, aEventType, aActionType, "");
        }
        /// <summary>
        /// A null layer returns null. A supplied aAction is appended as is, ignoring the event
        /// type, action type and guid arguments. A new action starts with an empty target and
        /// value.
        /// </summary>
        public virtual Xml.LayerAction CreateLayerAction(Layer aLayer, int aEventType, int aActionType, string aGuid, Xml.LayerAction aAction = null)
        {
            if (aLayer == null)
                return null;

            Xml.LayerAction actionData = aAction;

            if (aAction == null)
            {
                actionData = new Xml.LayerAction();
                actionData.eventtype = aEventType;
                actionData.actiontype = aActionType;
                actionData.target = "";
                actionData.value = "";

                if (aGuid != "")
                    actionData.guid = aGuid;
            }

            aLayer.Data.actions.Add(actionData);

            return actionData;
        }

        /// <summary>
        /// Removes at most one action, the last one in the layer's list with a matching guid.
        /// </summary>
        public virtual void RemoveLayerAction(Layer aLayer, string aGuid)
        {
            if (aLayer == null)
                return;

            for (int i = aLayer.Data.actions.Count - 1; i >= 0; i--)
            {
                if (aLayer.Data.actions[i].guid == aGuid)
                {
                    aLayer.Data.actions.RemoveAt(i);
                    break;
                }
            }
        }

        /// <summary>
        /// Does nothing unless the page is playing and not paused. The target guid is looked up
        /// both as a layer and as an audio effect, and each case uses whichever one it needs.
        /// </summary>
        public virtual void ExecuteLayerAction(Xml.LayerAction aAction)
        {
            if (!mIsPlaying || mIsPaused)
                return;

            Layer layer = GetLayer(aAction.target);
            AudioEffect effect = GetAudioEffect(aAction.target);

            Xml.LayerActionType action = (Xml.LayerActionType)aAction.actiontype;
            switch (action)
            {
                case Xml.LayerActionType.Activate:
                case Xml.LayerActionType.Deactivate:
                    // Activity is left unchanged while the target layer is being interacted with.
                    if (layer != null && !layer.IsInteracting)
                        layer.Active = action == Xml.LayerActionType.Activate;
                    break;
                case Xml.LayerActionType.PlayAnimation:
                    if (layer != null)
                        layer.PlayAnimation(aAction.value, 0.0f, 1.0f, false);
                    break;
                case Xml.LayerActionType.LoopAnimation:
                    if (layer != null)
                        layer.LoopAnimation(aAction.value);
                    break;
                case Xml.LayerActionType.StopAnimation:
                    if (layer != null)
                        layer.StopAnimation(aAction.value, false);
                    break;
                case Xml.LayerActionType.PlayAudio:
                    if (effect != null)
                        effect.Play();
                    break;
                case Xml.LayerActionType.StopAudio:
                    if (effect != null)
                        effect.Stop();
                    break;
                case Xml.LayerActionType.MoveToBack:
                    if (layer != null)
                        layer.Transform.SetAsFirstSibling();
                    break;
                case Xml.LayerActionType.MoveToFront:
                    if (layer != null)
                        layer.Transform.SetAsLastSibling();
                    break;
                case Xml.LayerActionType.MoveToIndex:
                    int siblingIndex;
                    // If value does not parse, siblingIndex stays 0 and the layer moves to the
                    // back.
                    int.TryParse(aAction.value, out siblingIndex);

                    if (layer != null)
                        layer.Transform.SetSiblingIndex(siblingIndex);
                    break;
                case Xml.LayerActionType.FlipCard:
                    if (layer != null && layer.Type == Layer.LayerType.Card)
                        (layer as CardLayer).FlipCard();
                    break;
                case Xml.LayerActionType.JumpToPage:
                    // Page jumps go through the Book singleton and are skipped when it does not
                    // exist.
                    if (Book.Instance != null)
                        Book.Instance.JumpToPage(aAction.value);
                    break;
                case Xml.LayerActionType.PlayVideo:
                case Xml.LayerActionType.StopVideo:
                case Xml.LayerActionType.SetVideoTime:
                    if (layer != null && layer.Type == Layer.LayerType.Video)
                    {
                        VideoLayer videoLayer = layer as VideoLayer;

                        if (action == Xml.LayerActionType.PlayVideo)
                            videoLayer.PlayVideo();
                        else if (action == Xml.LayerActionType.StopVideo)
                            videoLayer.PauseVideo();
                        else
                        {
                            float time;
                            // If value does not parse, time stays 0 and the video seeks to its
                            // start.
                            float.TryParse(aAction.value, out time);

                            videoLayer.JumpToTime(time);
                        }
                    }
                    break;
                // ShowGameInfo and ToggleGameHelp do nothing here.
                case Xml.LayerActionType.ShowGameInfo:
                    break;
                case Xml.LayerActionType.ToggleGameHelp:
                    break;
            }
        }

        /// <summary>
        /// Subscribed to each text layer in OnLoaded. When one text layer changes its highlight,
        /// every other text layer is cleared, so at most one shows a highlight. Ignored while
        /// highlighting is off.
        /// </summary>
        public virtual void OnTextHighlightChanged(Layer aLayer)
        {
            if (!mCanHighlight)
                return;

            foreach (Layer layer in mLayers)
            {
                if (layer.Type == Layer.LayerType.Text && layer != aLayer)
                    (layer as TextLayer).ClearHighlight();
            }
        }
    }
}

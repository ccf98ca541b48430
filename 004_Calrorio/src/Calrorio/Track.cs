/*
 * Drives one timeline track of a page: it binds the track data to a target layer or audio effect
 * on that page and turns the timeline position into that target's state. SetTime finds the key
 * that covers a given time. It then calls Activate on entering a key, Update on each call inside
 * one, and Deactivate when no key covers the time; each applies an effect chosen by the track
 * type. The constructor hooks Reset to the page's play event, so each play starts from the initial
 * state.
 */
using System;
using UnityEngine;
using UnityEngine.Video;

namespace Calrorio
{
    [Serializable]
    public class Track
    {
        Page                mPage;
        Xml.Track           mData;

        public Xml.Track    Data    { get { return mData; } }
        public Xml.TrackType Type   { get { return mData.Type; } }

        // PLay-back targets, depending on type
        public Layer        mTargetLayer;
        public AudioEffect  mTargetEffect;

        /// <summary>
        /// Activate sets this even when there is no target, so a track without a target is not
        /// entered twice.
        /// </summary>
        public bool         mIsActive = false;
        /// <summary>
        /// Index of the key covering the time of the last SetTime call, or -1.
        /// </summary>
        public int          mActiveKey;
        /// <summary>
        /// Time since the active key's start. When no key is active, it holds the raw timeline
        /// time.
        /// </summary>
        public float        mTrackTime = 0;
        /// <summary>
        /// Highest key index already finished at the last SetTime time, or -1. Deactivate uses it
        /// to hold the end of the previous animation.
        /// </summary>
        public int          mLastKey;

        public delegate void Callback( string aGuid );
        public event Callback EventActivate;
        public event Callback EventUpdate;
        public event Callback EventDeactivate;
        public event Callback EventTargetLoaded;
        public string mGuid = "";

        // Constructor
        public Track( Page aPage, Xml.Track aData )
        {
            mPage = aPage;
            mData = aData;
            mGuid = mData.guid;            
            mPage.EventPagePlay += new Page.Callback( OnPlay );            
            // Targets are looked up before Reset, because Reset acts on them.
            LoadTarget();
            Reset();
        }

        /// <summary>
        /// EventTargetLoaded fires even when the page lookup finds nothing. Types not listed leave
        /// both targets unchanged.
        /// </summary>
        public void LoadTarget()
        {            
            switch( mData.Type )
            {
                case Xml.TrackType.Activation:
                case Xml.TrackType.Animation:
                case Xml.TrackType.Interaction:
                case Xml.TrackType.Video:
                case Xml.TrackType.EnableHighlight:
                case Xml.TrackType.ImageAnimation:
                case Xml.TrackType.DisableHighlight: mTargetLayer = mPage.GetLayer( mData.target ); break;
                case Xml.TrackType.Audio:       mTargetEffect = mPage.GetAudioEffect( mData.target ); break;
            }

            EventTargetLoaded?.Invoke( mGuid );
        }

        /// <summary>
        /// Unlisted types count as having no target, so Activate, Update and Deactivate apply no
        /// effect for them.
        /// </summary>
        bool HasTarget()
        {
            switch( mData.Type )
            {
                case Xml.TrackType.Activation:
                case Xml.TrackType.Animation:
                case Xml.TrackType.Interaction:
                case Xml.TrackType.Video:
                case Xml.TrackType.EnableHighlight:
                case Xml.TrackType.ImageAnimation:
                case Xml.TrackType.DisableHighlight: return (mTargetLayer != null);
                case Xml.TrackType.Audio:       return (mTargetEffect != null);
            }

            return false;
        }

        /// <summary>
        /// Puts the target back to its pre-timeline state: initial activity, the first key's
        /// animation at time 0, and stopped audio, video and image animation. Interaction follows
        /// the layer's own setting. Highlighting is off for enable tracks and follows the book for
        /// disable tracks, where a missing Book.Instance counts as enabled. Clears mIsActive
        /// without raising EventDeactivate.
        /// </summary>
        public void Reset()
        {
            mIsActive = false;

            switch( Type )
            {
                case Xml.TrackType.Activation:
                {
                    if( mTargetLayer != null )
                    {
                        // Reset to initial state
                        mTargetLayer.Active = mTargetLayer.StartActive;
                    }
                    break;
                }
                case Xml.TrackType.Animation:
                {                    
                    if( mTargetLayer != null
                    &&  mData.keys.Count > 0 )
                    {
                        mTargetLayer.SetAnimation( mData.keys[0].value, 0 );
                    }
                    break;
                }
                case Xml.TrackType.Audio:
                {
                    if( mTargetEffect != null )
                    {
                        mTargetEffect.Stop();
                    }
                    break;
                }
                case Xml.TrackType.Interaction:
                {
                    if( mTargetLayer != null )
                    {
                        mTargetLayer.InteractionEnabled = mTargetLayer.Data.interacttype != 0;
                    }
                    break;
                }
                case Xml.TrackType.Video:
                {
                    if( mTargetLayer != null
                    &&  mTargetLayer.Type == Layer.LayerType.Video )
                    {
                        VideoLayer lVideoLayer = (VideoLayer)mTargetLayer;
                        lVideoLayer.StopVideo();
                    }
                    break;
                }

                case Xml.TrackType.EnableHighlight:
                {
                    if( mTargetLayer != null
                    &&  mTargetLayer.Type == Layer.LayerType.Text )
                    {
                        TextLayer lTextLayer = (TextLayer)mTargetLayer;
                        lTextLayer.HighlightEnabled = false;
                    }
                    break;
                }

                case Xml.TrackType.ImageAnimation:
                {
                    if( mTargetLayer != null
                    &&  mTargetLayer.Type == Layer.LayerType.Image )
                    {
                        ImageLayer lImageLayer = (ImageLayer)mTargetLayer;
                        lImageLayer.IsPlaying = false;
                    }
                    break;
                }

                case Xml.TrackType.DisableHighlight:
                {
                    if( mTargetLayer != null
                    &&  mTargetLayer.Type == Layer.LayerType.Text )
                    {
                        TextLayer lTextLayer = (TextLayer)mTargetLayer;
                        lTextLayer.HighlightEnabled = ( Book.Instance != null ? Book.Instance.IsHiglightingEnabled : true );
                    }
                    break;
                }
            }
        }

        public void SetTime( float aTime, bool aJump = false )
        {
            if( mTargetLayer != null
            &&  mTargetLayer.IsInteracting == true ) // we don't wanna mess with interacting layers
            {
                return;
            }

            // Key ends are exclusive. With keys at 0 to 2 and 5 to 8 and aTime 6, key 0 has ended,
            // so the last key is 0; key 1 covers 6, so the active key is 1 and the track time is
            // 1. At aTime 3 no key covers the time, the active key is -1 and the track time stays
            // 3.
            int lKey = -1;
            int lLastKey = -1;
            float lTrackTime = aTime;

            for( int i=0; i<mData.keys.Count; ++i )
            {
                if( ( mData.keys[i].start + mData.keys[i].length ) <= aTime )
                    lLastKey = i;

                if( mData.keys[i].start <= aTime
                &&  mData.keys[i].start + mData.keys[i].length > aTime )
                {
                    lKey = i;
                    lTrackTime = aTime - mData.keys[i].start;
                    // Stopping at the first covering key means overlapping keys resolve to the
                    // lowest index, and mLastKey reflects only keys before it.
                    break;
                }
            }

            mActiveKey  = lKey;
            mLastKey    = lLastKey;
            mTrackTime  = lTrackTime;

            if( lKey >= 0 )
            {
                if( mIsActive == false )
                    Activate();

                // Also runs on the call that activated the track, so both entry and steady effects
                // are applied at once.
                Update( aJump );
            }
            else
            {
                // Runs on every call outside a key, not only on leaving one, so its effects are
                // reapplied each time.
                Deactivate();
            }
        }

        void Activate()
        {
            if( mIsActive )
                return;

            mIsActive = true;

            if( HasTarget() == false )
            {
                return;
            }

            switch( mData.Type )
            {
                case Xml.TrackType.Activation:
                {
                    mTargetLayer.Active = true;
                    break;
                }

                case Xml.TrackType.Animation:
                {
                    mTargetLayer.SetAnimation( mData.keys[mActiveKey].value, mTrackTime );
                    break;
                }

                case Xml.TrackType.Interaction:
                {
                    mTargetLayer.InteractionEnabled = true;
                    break;
                }
                case Xml.TrackType.Audio:
                {
                    // Audio starts only while the page plays unpaused. The position is set either
                    // way, so it is ready when playback begins.
                    if( mPage.mIsPlaying == true
                    &&  mPage.mIsPaused == false )
                    {
                        if( mTargetEffect.IsPlaying == false ) mTargetEffect.Play();
                        else mTargetEffect.Resume();
                    }
                    mTargetEffect.SetTime( mTrackTime );
                    break;
                }

                case Xml.TrackType.Video:
                {
                    if( mTargetLayer.Type == Layer.LayerType.Video )
                    {
                        VideoLayer lVideoLayer = (VideoLayer)mTargetLayer;
                        lVideoLayer.OnTimelineActivate();
                    }
                    break;
                }

                case Xml.TrackType.EnableHighlight:
                {
                    if( mPage.CanHighlight == false )
                        break;
                    
                    if( mTargetLayer.Type == Layer.LayerType.Text )
                    {
                        TextLayer lTextLayer = (TextLayer)mTargetLayer;
                        lTextLayer.HighlightEnabled = ( Book.Instance != null ? Book.Instance.IsHiglightingEnabled : true ); // only activate if the reader hasn't set it up otherwise
                    }
                    break;
                }

                case Xml.TrackType.ImageAnimation:
                {
                    if( mTargetLayer.Type == Layer.LayerType.Image )
                    {
                        ImageLayer lImageLayer = (ImageLayer)mTargetLayer;
                        lImageLayer.IsPlaying = true;
                    }
                    break;
                }

                case Xml.TrackType.DisableHighlight:
                {
                    if( mPage.CanHighlight == false )
                        break;
                    
                    if( mTargetLayer.Type == Layer.LayerType.Text )
                    {
                        TextLayer lTextLayer = (TextLayer)mTargetLayer;
                        lTextLayer.HighlightEnabled = false;
                    }
                    break;
                }
            }

            EventActivate?.Invoke( mGuid );
        }

        void Update( bool aJump = false )
        {
            if( mIsActive == false )
                return;

            if( HasTarget() == false )
            {
                return;
            }

            switch( mData.Type )
            {
                case Xml.TrackType.Activation:
                {
                    if( mTargetLayer.Active == false )
                        mTargetLayer.Active = true;
                    break;
                }

                case Xml.TrackType.Animation:
                {
                    if( mActiveKey >= 0 )
                    {
                        Xml.LayerAnimation lAnimation = mTargetLayer.GetAnimation( mData.keys[mActiveKey].value );
                        if( lAnimation != null )
                        {
                            // Loops the animation over a long key: an animation of length 2 at
                            // track time 5 is set to 1.
                            float lTrackTime = ( lAnimation.length < mTrackTime ) ? mTrackTime % lAnimation.length : mTrackTime;
                            mTargetLayer.SetAnimation( lAnimation.guid, lTrackTime ); // layer handles restarts
                        }
                    }
                    else if( aJump == true )
                    {
                        if( mLastKey >= 0 )
                        {
                            Xml.LayerAnimation lAnimation = mTargetLayer.GetAnimation( mData.keys[mLastKey].value );
                            if( lAnimation != null )
                            {
                                float lTrackTime = ( lAnimation.length < mTrackTime ) ? mTrackTime % lAnimation.length : mTrackTime;
                                mTargetLayer.SetAnimation( lAnimation.guid, lTrackTime ); // layer handles restarts
                            }
                        }
                        else // restore to original position
                        {
                            mTargetLayer.ResetTransform();

                            // reset var if set
                            if( mTargetLayer.HasVariable( "color" ) )
                                mTargetLayer.Color = mTargetLayer.GetVariableValue<Color>( "color" );
                        }
                    }
                    break;
                }

                case Xml.TrackType.Interaction:
                {
                    if( mTargetLayer.InteractionEnabled == false )
                        mTargetLayer.InteractionEnabled = true;
                    break;
                }

                case Xml.TrackType.Audio:
                {                    
                    if( mPage.mIsPlaying == true
                    &&  mPage.mIsPaused == false )
                    {
                        if( mTargetEffect.IsPlaying == false ) mTargetEffect.Play();
                        else mTargetEffect.Resume();
                    }
                    // Wraps the same way: an effect of length 4 at track time 10 is set to 2.
                    float lTrackTime = ( mTargetEffect.Length < mTrackTime ) ? mTrackTime % mTargetEffect.Length : mTrackTime;
                    mTargetEffect.SetTime( lTrackTime );
                    break;
                }

                case Xml.TrackType.Video:
                {
                    // Video keeps its own clock, and the timeline seeks it only on jumps.
                    if( aJump == true
                    &&  mTargetLayer.Type == Layer.LayerType.Video )
                    {
                        VideoLayer lVideoLayer = (VideoLayer)mTargetLayer;
                        lVideoLayer.JumpToTime( mTrackTime );
                    }
                    break;
                }

                case Xml.TrackType.EnableHighlight:
                {
                    if( mPage.CanHighlight == false )
                        break;
                    
                    if( mTargetLayer.Type == Layer.LayerType.Text )
                    {
                        TextLayer lTextLayer = (TextLayer)mTargetLayer;
                        // SetTime calls this only inside a key, so highlighting is switched on.
                        // The comparison avoids setting an unchanged value.
                        if( lTextLayer.HighlightEnabled != ( mActiveKey >= 0 ) )
                            lTextLayer.HighlightEnabled = ( mActiveKey >= 0 );
                    }

                    break;
                }

                case Xml.TrackType.ImageAnimation:
                {
                    if( mTargetLayer.Type == Layer.LayerType.Image )
                    {
                        ImageLayer lImageLayer = (ImageLayer)mTargetLayer;
                        lImageLayer.IsPlaying = ( mActiveKey >= 0 );
                    }
                    break;
                }

                case Xml.TrackType.DisableHighlight:
                {
                    if( mPage.CanHighlight == false )
                        break;
                    
                    if( mTargetLayer.Type == Layer.LayerType.Text )
                    {
                        TextLayer lTextLayer = (TextLayer)mTargetLayer;
                        if( mActiveKey >= 0 )
                        {
                            lTextLayer.HighlightEnabled = false;
                        }
                        // Respect the book settings for texts that end outside of a track
                        else
                        {
                            lTextLayer.HighlightEnabled = ( Book.Instance != null ? Book.Instance.IsHiglightingEnabled : true );
                        }
                    }
                    break;
                }
            }

            EventUpdate?.Invoke( mGuid );
        }

        void Deactivate()
        {            
            if( HasTarget() == false )
            {
                return;
            }

            switch( mData.Type )
            {
                case Xml.TrackType.Activation:
                {
                    mTargetLayer.Active = false;
                    break;
                }

                case Xml.TrackType.Animation:
                {
                    // Only when the layer isn't already playing an animation: it is left on the
                    // last finished key's end, or on the first key's start if none has finished.
                    if( mTargetLayer.mIsPlayingAnimation == false )
                    {
                        if( mLastKey >= 0 )
                        {
                            Xml.LayerAnimation lAnimation = mTargetLayer.GetAnimation( mData.keys[mLastKey].value );
                            if( lAnimation != null )
                            {
                                // Rests on where the last key's animation ended. A key length of 4
                                // with an animation length of 1.5 gives 1.0. A key length of 3
                                // gives 0, which is raised to 1.5, so the layer shows the final
                                // frame instead of jumping back to the start.
                                float lTrackTime = ( mData.keys[mLastKey].length % lAnimation.length );
                                if( lTrackTime < Mathf.Epsilon && mData.keys[mLastKey].length > 0 )
                                    lTrackTime = lAnimation.length;
                                mTargetLayer.SetAnimation( lAnimation.guid, lTrackTime ); // layer handles restarts
                            }
                        }
                        else if( mData.keys.Count > 0 )
                        {
                            mTargetLayer.SetAnimation( mData.keys[0].value, 0 );
                        }
                    }
                    break;
                }

                case Xml.TrackType.Interaction:
                {
                    mTargetLayer.InteractionEnabled = false;
                    break;
                }

                case Xml.TrackType.Audio:
                {
                    if( mTargetEffect.IsPlaying == true )
                        mTargetEffect.Stop();
                    break;
                }

                case Xml.TrackType.Video:
                {
                    if( mTargetLayer.Type == Layer.LayerType.Video )
                    {
                        VideoLayer lVideoLayer = (VideoLayer)mTargetLayer;
                        lVideoLayer.OnTimelineDeactivate();
                    }
                    break;
                }
                
                case Xml.TrackType.EnableHighlight:
                {
                    if( mPage.CanHighlight == false )
                        break;
                    
                    if( mTargetLayer.Type == Layer.LayerType.Text )
                    {
                        TextLayer lTextLayer = (TextLayer)mTargetLayer;
                        if( lTextLayer.HighlightEnabled == true )
                            lTextLayer.HighlightEnabled = false;
                    }

                    break;
                }

                case Xml.TrackType.ImageAnimation:
                {
                    if( mTargetLayer.Type == Layer.LayerType.Image )
                    {
                        ImageLayer lImageLayer = (ImageLayer)mTargetLayer;
                        lImageLayer.IsPlaying = false;
                    }
                    break;
                }

                case Xml.TrackType.DisableHighlight:
                {
                    if( mPage.CanHighlight == false )
                        break;
                    
                    if( mTargetLayer.Type == Layer.LayerType.Text )
                    {
                        TextLayer lTextLayer = (TextLayer)mTargetLayer;
                        // Returns the text to the book-wide setting once the track no longer
                        // covers the time.
                        bool lHighlight = ( Book.Instance != null ? Book.Instance.IsHiglightingEnabled : true );
                        if( lTextLayer.HighlightEnabled != lHighlight )
                            lTextLayer.HighlightEnabled = lHighlight;
                    }
                    break;
                }
            }

            // The event fires only on the real transition, even though Deactivate runs on every
            // call outside a key.
            if( mIsActive == true )
            {
                mIsActive = false;
                EventDeactivate?.Invoke( mGuid );
            }
        }

        /// <summary>
        /// Hooked to the page's play event in the constructor.
        /// </summary>
        public void OnPlay()
        {
            Reset();
        }

        /// <summary>
        /// Linear search over the keys by guid; returns null when none matches.
        /// </summary>
        public Xml.Track.Key GetKey( string aGuid )
        {
            foreach( Xml.Track.Key lKey in mData.keys )
            {
                if( lKey.guid == aGuid )
                {
                    return lKey;
                }
            }

            return null;
        }
    }
}

/*
 * Drives one AudioSource from an Xml.AudioEffect record. Load resets the component, copies loop,
 * volume and pitch to the source, then LoadAudio requests the clip from the resource handler.
 * OnClipLoaded, or SetAudioClip for a clip supplied directly, sets the loaded flags and raises
 * EventLoaded. Setters write both the record and the source, but volume reaches the source only
 * while unmuted. Update polls the source to detect the end of a sound and raise EventStop.
 */
using UnityEngine;

namespace Calrorio
{
	public class AudioEffect : MonoBehaviour
	{
		public Xml.AudioEffect mData;

		public AudioSource mAudioSource;

		public bool mIsLoading;
		public bool mIsLoaded;
		public bool mIsMuted;

		/// <summary>
		/// These record what Play and Pause requested; Update compares them with the source's real
		/// state.
		/// </summary>
		private bool mIsPlaying;
		private bool mIsPaused;

		public delegate void Callback();
		public event Callback EventLoaded;
		public event Callback EventPlay;
		public event Callback EventStop;

		public Xml.AudioEffect Data { get { return mData; } }
		public string Guid
		{
			get
			{
				if(mData == null)
				{
					return "";
				}
				return mData.guid;
			}
			set
			{
				mData.guid = value;
			}
		}
		public string Resource
		{
			get
			{
				return mData.resource;
			}
			set
			{
				mData.resource = value;
			}
		}
		public string Name
		{
			get
			{
				return mData.name;
			}
			set
			{
				mData.name = value;
			}
		}

		public virtual bool HasClip
		{
			get
			{
				return mAudioSource.clip != null;
			}
		}
		public virtual bool IsLoading
		{
			get
			{
				return mIsLoading;
			}
		}
		public virtual bool IsLoaded
		{
			get
			{
				return mIsLoaded;
			}
		}
		public virtual bool IsLooping
		{
			get
			{
				return mData.loop;
			}
			set
			{
				mData.loop = value;
				mAudioSource.loop = value;
			}
		}
		public virtual float Volume
		{
			get
			{
				return mData.volume;
			}
			set
			{
				mData.volume = value;
				// While muted only the stored volume changes; setting Muted to false applies it.
				if(!mIsMuted)
				{
					mAudioSource.volume = value;
				}
			}
		}
		public virtual float Pitch
		{
			get
			{
				return mData.pitch;
			}
			set
			{
				mData.pitch = value;
				mAudioSource.pitch = value;
			}
		}
		public virtual bool IsPlaying
		{
			get
			{
				return mAudioSource.isPlaying;
			}
		}
		public virtual float Length
		{
			get
			{
				// With no clip the length reads as 1 rather than 0.
				return (mAudioSource.clip != null) ? mAudioSource.clip.length : 1;
			}
		}
		public virtual bool Muted
		{
			get
			{
				return mIsMuted;
			}
			set
			{
				mIsMuted = value;
				mAudioSource.volume = mIsMuted ? 0 : mData.volume;
			}
		}

		private void OnDestroy()
		{
			Reset();
		}
		private void Update()
		{
			// End of playback is inferred when Play was called, no pause is active and the source
			// has stopped; clearing mIsPlaying makes EventStop fire once per Play.
			if(mIsPlaying && !mIsPaused && !IsPlaying)
			{
				mIsPlaying = false;
				if(EventStop != null)
				{
					EventStop();
				}
			}
		}

		public virtual void Reset()
		{
			mData = null;
			mIsLoading = false;
			mIsLoaded = false;
			mIsMuted = false;
			// Reset leaves loop, volume and pitch on the source; Load sets them again right after.
			if(mAudioSource.clip != null)
			{
				mAudioSource.clip = null;
			}
		}
        public virtual void Load(Xml.AudioEffect aData)
		{
			Reset();
			mData = aData;

			mAudioSource.loop = mData.loop;
			mAudioSource.volume = mData.volume;
			mAudioSource.pitch = mData.pitch;

			LoadAudio(mData.resource);
        }
		public virtual void LoadAudio(string aResource)
		{
			if(mAudioSource.isPlaying)
			{
				mAudioSource.Stop();
			}

			mData.resource = aResource;

			// A resource the handler does not know counts as loaded with no clip: EventLoaded
			// fires at once, and Play and the other controls then do nothing.
			if(!ResourceHandler.Instance.Exists(aResource))
			{
				mIsLoading = false;
				mIsLoaded = true;
				mAudioSource.clip = null;
				if(EventLoaded != null)
					EventLoaded();
				return;
			}

			mIsLoading = true;
			mIsLoaded = false;
			
			ResourceHandler.Instance.LoadAudio(aResource, OnClipLoaded, true);
		}
		public virtual void OnClipLoaded(string aGuid, AudioClip aClip)
		{
			// A null clip leaves the current one in place, so a direct LoadAudio call that gets no
			// clip keeps the previous sound, while Load has already cleared it through Reset.
			if(aClip != null)
			{
				mAudioSource.clip = aClip;
			}
			mIsLoading = false;
			mIsLoaded = true;
			if(EventLoaded != null)
				EventLoaded();
		}
        public virtual void SetAudioClip(AudioClip aClip)
        {
            if (aClip != null)
            {
                mAudioSource.clip = aClip;
            }
            mIsLoading = false;
            mIsLoaded = true;
            if (EventLoaded != null)
                EventLoaded();
        }

        public virtual void Play()
		{
			if(mAudioSource.clip == null)
			{
				return;
			}
			// A non-interruptable effect ignores Play while it sounds; otherwise Stop then Play
			// restarts it from the beginning.
			if(!mData.interruptable && mAudioSource.isPlaying)
			{
				return;
			}
			mAudioSource.Stop();
			mAudioSource.Play();
			mIsPlaying = true;
			mIsPaused = false;

			if(EventPlay != null)
			{
				EventPlay();
			}
		}
		public virtual void Stop()
		{
			if(mAudioSource.clip == null)
			{
				return;
			}
			mAudioSource.Stop();
			mIsPlaying = false;
			mIsPaused = false;

			if(EventStop != null)
			{
				EventStop();
			}
		}
		public virtual void Pause()
		{
			if(mAudioSource.clip == null)
			{
				return;
			}
			mAudioSource.Pause();
			// Marking the pause keeps Update from reading the paused source as finished.
			mIsPaused = true;
		}
		public virtual void Resume()
		{
			if(mAudioSource.clip == null)
			{
				return;
			}
			mAudioSource.UnPause();
			mIsPaused = false;
		}

		public virtual void SetTime(float aTime)
		{
			if(mAudioSource.clip == null)
			{
				return;
			}
			// Example: with a 3 s clip, SetTime(5) becomes 3; with the source at 1.05 s,
			// SetTime(1.1) differs by only 0.05, so no seek happens.
			aTime = Mathf.Clamp(aTime, 0, mAudioSource.clip.length);
			if(Mathf.Abs(mAudioSource.time - aTime) > 0.1f)
			{
				mAudioSource.time = aTime;
			}
        }
    }
}

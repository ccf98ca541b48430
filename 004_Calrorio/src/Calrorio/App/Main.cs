/*
 * Keeps a static reference to the app controller, applies app-wide runtime settings in Awake, and
 * loads the sound switch and book settings from the settings database in Start. Interface sounds
 * are looked up by effect type, using the enum value as an index into mInterfaceSounds. All
 * playback passes through one AudioSource and the SoundsEnabled switch. Low-memory notices from
 * the platform are forwarded to the resource handler.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Calrorio.DataConnection.LocalDb;

namespace Calrorio.App
{
    public class Main : MonoBehaviour
    {
        /// <summary>
        /// Each member's integer value is the index of its clip in mInterfaceSounds, so inserting
        /// or reordering members changes which clip plays.
        /// </summary>
        public enum InterfaceEffectType
        {
            ButtonNormal,
            ButtonSubmit,
            ButtonNext,
            ButtonBack,
            ButtonConfirm,
            ScreenShow,
            ScreenHide,
            Error,
            BookOpen,
            BookClose,
            TextInput,
            ButtonSkip,
            ButtonPopup,
            ButtonProfile,
            Favourite,
            ButtonPlay,
            ButtonForward,
            ButtonSwitch,
            ButtonDelete,
            ButtonMore,
            ButtonPause,
            ButtonOpen
        }

        /// <summary>
        /// Set in Awake, and other components call PlayEffect through it, so it is null until this
        /// object has woken.
        /// </summary>
        public static Main Instance;

        public Config mConfig;

        public Text mTextVersion;

        public bool SoundsEnabled { get; set; }

        public AudioSource mSourceInterface;

        public List<AudioClip> mInterfaceSounds = new List<AudioClip>();

        void Awake()
        {
            Instance = this;

            if (mConfig != null)
            {
                mConfig.CreateInstance();
            }

            mConfig.mHideTextLayers = false;
            // Stops the screen from sleeping, keeps the app running in the background, and caps
            // the frame rate at 60.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            Application.runInBackground = true;
            Application.targetFrameRate = 60;
            Application.lowMemory += OnLowMemory;

            if (mTextVersion != null)
            {
                mTextVersion.text = mConfig.Version;
            }
        }

        void OnDestroy()
        {
            mConfig.mHideTextLayers = false;
        }

        void Start()
        {
            // Reading the settings in Start rather than Awake lets the other objects' Awake calls
            // finish first.
            SoundsEnabled = DatabaseTables.settingsDatabase.UiSounds;
            BookSettings.Load(DatabaseTables.settingsDatabase);
        }

        void OnLowMemory()
        {
            ResourceHandler.Instance?.UnloadResources();
        }

        public void PlayEffect(InterfaceEffectType aType)
        {
            if (mInterfaceSounds.Count == 0)
                return;
            // Example: with five clips, ButtonConfirm (4) plays clip 4, while ScreenShow (5) falls
            // back to clip 0. An empty list plays nothing.
            int lIndex = (int) aType;
            if (mInterfaceSounds.Count <= lIndex)
            {
                lIndex = 0;
            }

            PlayEffect(mInterfaceSounds[lIndex]);
        }

        public void PlayEffect(AudioClip aClip)
        {
            // Both overloads end here, so a missing source or disabled sounds silence every
            // effect.
            if (mSourceInterface == null || !SoundsEnabled)
                return;
            mSourceInterface.PlayOneShot(aClip);
        }
    }
}

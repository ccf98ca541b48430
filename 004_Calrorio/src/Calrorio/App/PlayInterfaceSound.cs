/*
 * Plays an interface sound through Main when a chosen trigger fires: a press or click, enabling or
 * disabling the object, a value change, the end of text editing, or an animated screen hiding.
 * Start wires the event-based triggers to the control on the same object, while Unity callbacks
 * cover enable, disable and pointer down. Every trigger ends in Play, which either plays at once
 * or schedules one delayed play. The override clip, when set, replaces the clip chosen by effect
 * type.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Calrorio.App.UI;

namespace Calrorio.App
{
    public class PlayInterfaceSound : MonoBehaviour, IPointerDownHandler
    {
        /// <summary>
        /// Manual is not wired here; it plays only when Play is called from outside.
        /// </summary>
        public enum Trigger
        {
            Manual,
            OnPointerDown,
            OnEnable,
            OnDisable,
            OnValueChanged,
            OnEndEdit,
            OnAnimScreenHide
        }

        public Trigger mTrigger = Trigger.OnPointerDown;
        private Selectable mSelectable;

        public Main.InterfaceEffectType mType;

        public AudioClip mClipOverride;

        /// <summary>
        /// Seconds to wait before playing; zero or less plays at once.
        /// </summary>
        public float mDelay;

        void Start()
        {
            mSelectable = GetComponent<Selectable>();

            // For a Button, the click event is used instead of the press, so the sound plays only
            // when the click completes. OnPointerDown skips buttons, so the sound does not play
            // twice.
            if (mTrigger == Trigger.OnPointerDown)
            {
                if (mSelectable == null)
                    return;
                Button lBtn = mSelectable as Button;
                if (lBtn != null)
                {
                    lBtn.onClick.AddListener(Play);
                }
            }
            else if (mTrigger == Trigger.OnValueChanged)
            {
                if (mSelectable == null)
                    return;
                // Only the first matching type among Toggle, Dropdown and InputField gets the
                // listener; any other selectable gets none.
                Toggle lToggle = mSelectable as Toggle;
                if (lToggle != null)
                {
                    lToggle?.onValueChanged.AddListener(Play);
                }
                else
                {
                    Dropdown dropdown = mSelectable as Dropdown;
                    if (dropdown != null)
                    {
                        dropdown?.onValueChanged.AddListener(Play);
                    }
                    else
                    {
                        InputField input = mSelectable as InputField;
                        if (input != null)
                        {
                            input?.onValueChanged.AddListener(Play);
                        }
                    }
                }
            }
            else if (mTrigger == Trigger.OnEndEdit)
            {
                if (mSelectable == null)
                    return;
                InputField input = mSelectable as InputField;
                if (input != null)
                {
                    input?.onEndEdit.AddListener(Play);
                }
            }
            else if (mTrigger == Trigger.OnAnimScreenHide)
            {
                // Without an AnimatedScreen on the object, nothing is wired.
                AnimatedScreen screen = GetComponent<AnimatedScreen>();
                screen?.EventHide.AddListener(Play);
            }
        }

        void OnEnable()
        {
            // OnEnable runs before Start, so this trigger does not rely on Start's wiring.
            if (mTrigger == Trigger.OnEnable)
                Play();
        }

        void OnDisable()
        {
            if (mTrigger == Trigger.OnDisable)
                Play();
        }

        void OnDestroy()
        {
            // Cancels any delayed play still waiting when the object is destroyed.
            CancelInvoke("PlayDelayed");
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (mTrigger != Trigger.OnPointerDown)
                return;
            // Objects that are not buttons, including ones with no Selectable, play on the press
            // here; buttons play through onClick instead.
            if (mSelectable != null && mSelectable is Button)
                return;
            Play();
        }

        /// <summary>
        /// These overloads only adapt the string, int and bool event signatures, and they ignore
        /// the value.
        /// </summary>
        void Play(string lValue)
        {
            Play();
        }

        void Play(int aValue)
        {
            Play();
        }

        void Play(bool aValue)
        {
            Play();
        }

        public void Play()
        {
            if (mDelay > 0f)
            {
                // Cancelling first restarts the delay, so several triggers within mDelay seconds
                // produce one play, timed from the last trigger.
                CancelInvoke("PlayDelayed");
                Invoke("PlayDelayed", mDelay);
            }
            else
            {
                PlayInstant();
            }
        }

        void PlayDelayed()
        {
            PlayInstant();
        }

        void PlayInstant()
        {
            // If Main.Instance is null, for example before Main has woken, nothing plays.
            if (mClipOverride != null)
            {
                Main.Instance?.PlayEffect(mClipOverride);
            }
            else
                Main.Instance?.PlayEffect(mType);
        }
    }
}

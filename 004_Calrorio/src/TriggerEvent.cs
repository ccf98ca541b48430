using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Triggers an event for the gameobject
/// </summary>
public class TriggerEvent : MonoBehaviour
{
    /// <summary>
    /// Stores a list of events that can be triggered
    /// </summary>
    [System.Serializable]
    public class Event : UnityEvent { }

    /// <summary>
    /// Defines every trigger type available
    /// </summary>
    public enum Trigger { Awake, Start, Enable, Disable, Update }
    
    // Variables
    public Trigger mTrigger = Trigger.Awake;    // What should trigger the event?
    /// <summary>
    /// A delay of zero or less fires at once; a positive delay is checked against Time.time in
    /// Update.
    /// </summary>
    public float mDelay = 0.0f;                 // What is the delay before we trigger? (In seconds)
    public Event OnTriggered = new Event();     // The event to trigger

    private bool mIsTimerActive = false;
    private float mTimer = 0.0f;

    private void Awake()
    {
        if (mTrigger == Trigger.Awake)
        {
            Execute();
        }
    }

    private void Start()
    {
        if (mTrigger == Trigger.Start)
        {
            Execute();
        }
    }

    private void OnEnable()
    {
        if (mTrigger == Trigger.Enable)
        {
            Execute();
        }
    }

    private void OnDisable()
    {
        if (mTrigger == Trigger.Disable)
        {
            // Update does not run while disabled, so delay with Invoke instead
            if (mDelay > 0.0f)
            {
                // Repeated disables within the delay don't queue extra calls.
                if (!IsInvoking(nameof(InvokeEvent)))
                {
                    Invoke(nameof(InvokeEvent), mDelay);
                }
            }
            else
            {
                Execute();
            }
        }
    }

    private void Update()
    {
        if (mIsTimerActive)
        {
            // The event fires on the first frame after the deadline. For example, a delay of 2
            // started at 10 s fires just after 12 s.
            if (mTimer < Time.time)
            {
                mIsTimerActive = false;
                InvokeEvent();
            }
        }
        else if (mTrigger == Trigger.Update)
        {
            // With a delay, this restarts the timer after each firing, so the event repeats about
            // every mDelay seconds.
            Execute();
        }
    }

    /// <summary>
    /// Executes the trigger action with delay
    /// </summary>
    private void Execute()
    {
        // Timer already active? return.
        if (mIsTimerActive)
        {
            // Triggers that arrive while a delay is pending are dropped, not queued.
            return;
        }
        // Trigger after time
        else if (mDelay > 0.0f)
        {
            mIsTimerActive = true;
            mTimer = Time.time + mDelay;
        }
        // Trigger now!
        else
        {
            this.InvokeEvent();
        }
    }

    /// <summary>
    /// Invokes the event to the unity inspector
    /// </summary>
    private void InvokeEvent()
    {
        OnTriggered.Invoke();
    }
}

/*
 * Binds a Unity UI object's RectTransform, Rotation and CanvasGroup to a serialized Xml.Layer
 * record and keeps the two in step. Load stores the page and record, applies the stored transform
 * through ResetTransform, and waits for the page's loaded event to resolve the saved interaction
 * target; UpdateFromTransform copies the live transform back into the record. Pointer and drag
 * handlers run three interaction modes (Press, Hold, DragAndDrop), and each outcome raises a C#
 * event and asks the page to execute the matching actions stored in the record. Animations advance
 * only when UpdateDeltaTime is called; SetAnimationTime samples every property curve and writes
 * the transform and colour. Named variables in the record back Text and the colour, and they are
 * created on first lookup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xml;

namespace Calrorio
{

public abstract class Layer : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    /// <summary>
    /// Set by Load or the Page setter. FireEventActions and FireAnimationEventActions do nothing
    /// while this is null, so data-defined actions cannot run before Load.
    /// </summary>
    protected Page mPage;

    /// <summary>
    /// Awake replaces these serialized references with the components found on the same GameObject.
    /// </summary>
    [SerializeField]
    protected RectTransform mTransform;

    [SerializeField]
    protected Rotation mRotation;

    [SerializeField]
    protected CanvasGroup mCanvasGroup;

	/// <summary>
	/// The serialized record for this layer. Several accessors fall back to defaults when it is
	/// null, but Guid, the resource, animation, variable and action methods read it directly, so
	/// those need Load to have run first.
	/// </summary>
	public Xml.Layer mData;

    public bool mIsLoading = false;

    public bool mIsLoaded = false;
    protected int mLoadCounter = 0;
    protected int mLoadTarget = 0;

    public delegate void Callback();
    public event Callback EventLoaded;

    public virtual event Callback EventResourceLoaded;
        
    /// <summary>
    /// Stored in the record as an int (Disabled 0, Press 1, Hold 2, DragAndDrop 3), so reordering
    /// these values changes the meaning of saved data.
    /// </summary>
    public enum InteractType
    {
        Disabled,
        Press,
        Hold,
        DragAndDrop,
    }

    public virtual Page Page
    {
        get { return mPage; }
        set { mPage = value; }
    }

    public virtual string Guid
    {
        get { return mData.guid; }
    }

    public virtual Xml.Layer Data
    {
        get { return mData; }
    }

    public virtual RectTransform Transform
    {
        get { return mTransform; }
    }

    public virtual CanvasGroup CanvasGroup
    {
        get { return mCanvasGroup; }
    }

    /// <summary>
    /// With no record this reports true. The setter also applies Active at once, so activation
    /// events and actions fire right away.
    /// </summary>
    public virtual bool StartActive
    {
        get
        {
            if (mData == null)
                return true;
            return mData.startactive;
        }
        set
        {
            if (mData != null)
                mData.startactive = value;
            Active = value;
        }
    }

    /// <summary>
    /// Reads as active only when alpha is exactly 1, so a partly faded layer (alpha 0.5) counts as
    /// inactive. The setter changes visibility, input and raycast blocking together, and then
    /// raises its event and actions. It has no equality check, so setting the same value again
    /// fires everything again.
    /// </summary>
    public virtual bool Active
    {
        get{
            return mCanvasGroup.alpha == 1f;
        }
        set{
            mCanvasGroup.alpha = value ? 1f : 0f;
            mCanvasGroup.interactable = value;
            mCanvasGroup.blocksRaycasts = value;

            if (value) {
                if (EventActivated != null)
                    EventActivated(this);

                if (HasEvent(LayerEventType.OnActivate))
                {
                    FireEventActions(LayerEventType.OnActivate);
                }
            } else {
                if (EventDeactivated != null)
                    EventDeactivated(this);
            
                if (HasEvent(LayerEventType.OnDeactivate))
                {
                    FireEventActions(LayerEventType.OnDeactivate);
                }
            }
        }
    }

    public virtual bool IsLoading
    {
        get { return mIsLoading; }
    }

    public virtual bool IsLoaded
    {
        get { return mIsLoaded; }
    }
    
    private bool mCanUserDelete = true;
    public virtual bool CanUserDelete
    {
        get { return mCanUserDelete; }
        set { mCanUserDelete = value; }
    }

    /// <summary>
    /// With no record the getter returns an empty string, but the setter still renames the
    /// GameObject.
    /// </summary>
    public virtual string Name
    {
        get
        {
            if (mData == null)
                return "";
            return mData.name;
        }
        set
        {
            if (mData != null)
                mData.name = value;
            transform.name = value;
        }
    }

    /// <summary>
    /// Writes the record first, then moves the object among its siblings, which changes draw order.
    /// </summary>
    public virtual int SiblingIndex
    {
        get
        {
            if (mData == null)
                return 0;
            return mData.index;
        }
        set
        {
            if (mData != null)
                mData.index = value;
            Transform.SetSiblingIndex(value);
        }
    }

    /// <summary>
    /// Falls back to Video when there is no record. The value is stored as an int, so LayerType's
    /// order is part of the saved format.
    /// </summary>
    public virtual LayerType Type
    {
        get
        {
            if (mData == null)
                return LayerType.Video;
            return (LayerType)mData.type;
        }
        set
        {
            if (mData != null)
                mData.type = (int)value;
        }
    }

    public virtual Color Color { get; set; }

    /// <summary>
    /// Position, LocalPosition and AnchoredPosition all report TransformType.Position. None of
    /// these setters writes the record; UpdateFromTransform does that.
    /// </summary>
    public virtual Vector3 Position
    {
        get { return mTransform.position; }
        set
        {
            mTransform.position = value;
            if (EventTransformChanged != null)
                EventTransformChanged(this, TransformType.Position);
        }
    }

    public virtual Vector3 LocalPosition
    {
        get { return mTransform.localPosition; }
        set
        {
            mTransform.localPosition = value;

            if (EventTransformChanged != null)
                EventTransformChanged(this, TransformType.Position);
        }
    }

    public virtual Vector2 AnchoredPosition
    {
        get { return mTransform.anchoredPosition; }
        set
        {
            mTransform.anchoredPosition = value;

            if (EventTransformChanged != null)
                EventTransformChanged(this, TransformType.Position);
        }
    }

    /// <summary>
    /// Rotation lives on the Rotation component's z value, not on the RectTransform.
    /// </summary>
    public virtual float Rotation
    {
        get { return mRotation.z; }
        set
        {
            mRotation.z = value;

            if (EventTransformChanged != null)
                EventTransformChanged(this, TransformType.Rotation);
        }
    }

    public virtual Vector2 Pivot
    {
        get { return mTransform.pivot; }
        set
        {
            mTransform.pivot = value;

            if (EventTransformChanged != null)
                EventTransformChanged(this, TransformType.Pivot);
        }
    }

    public virtual Vector3 Scale
    {
        get { return mTransform.localScale; }
        set
        {
            mTransform.localScale = value;

            if (EventTransformChanged != null)
                EventTransformChanged(this, TransformType.Scale);
        }
    }

    public virtual Vector2 DefaultSize
    {
        get { return Vector2.one * 100f; }
    }

    public virtual Vector2 Size
    {
        get { return mTransform.sizeDelta; }
        set
        {
            mTransform.sizeDelta = value;

            if (EventTransformChanged != null)
                EventTransformChanged(this, TransformType.Size);
        }
    }

    /// <summary>
    /// Turning interaction off ends any running interaction unless the type is Disabled. Turning it
    /// on does not reset the use count or the success flag.
    /// </summary>
    public virtual bool InteractionEnabled
    {
        get{ return mInteractEnabled; }
        set{
            mInteractEnabled = value;
            if (mData.interacttype != (int)InteractType.Disabled && value == false)
                StopInteraction();
        }
    }

    /// <summary>
    /// The setter clears the target before changing the type. That writes an empty guid into the
    /// record and raises EventTargetChanged.
    /// </summary>
    public virtual InteractType InteractionType
    {
        get
        {
            if (mData == null)
                return InteractType.Disabled;
            return (InteractType)mData.interacttype;
        }
        set
        {
            InteractionTarget = null;
            mData.interacttype = (int)value;
        }
    }

    /// <summary>
    /// A limit of 0 or less means unlimited, because OnPointerDown checks the count only when the
    /// limit is above 0. With a limit of 2, a third press is ignored until ResetInteraction sets
    /// the count back to zero.
    /// </summary>
    public virtual int InteractionLimit
    {
        get
        {
            if (mData == null)
                return 0;
            return mData.interactlimit;
        }
        set
        {
            mData.interactlimit = value;
        }
    }

    public virtual bool IsInteracting { get { return mIsInteracing; } }

    public bool mInteractEnabled = false;
    public bool mIsInteracing = false;
    public int mInteractCount = 0;

    public bool IsInteractSuccessful
    {
        get { return mInteractSuccessful; }
        set { mInteractSuccessful = value; }
    }

    public bool mInteractSuccessful = false;

    /// <summary>
    /// Storing the target's guid in the record lets OnPageLoaded resolve the target again after a
    /// reload. Null is stored as an empty string.
    /// </summary>
    public Layer InteractionTarget
    {
        get { return mInteractTarget; }
        set{
            mInteractTarget = value;
            mData.target = value == null ? "" : value.Guid;

            if (EventTargetChanged != null)
                EventTargetChanged();
        }
    }

    public Layer mInteractTarget = null;
    /// <summary>
    /// When true, OnEndDrag skips validation, so ValidateEndDrag has to be called from outside with
    /// the layer that was dropped on.
    /// </summary>
    public bool mInteractDropDriven = false;

    /// <summary>
    /// Time.time at the moment a running interaction stopped; StopInteraction leaves it unchanged
    /// if nothing was running.
    /// </summary>
    public float mLastInteractionTime = 0f;

    /// <summary>
    /// Backed by the variable "text". Reading it creates that variable in the record if it does not
    /// exist yet, because GetVariable adds missing names.
    /// </summary>
    public virtual string Text
    {
        get
        {
            return GetVariableValue("text");
        }
        set
        {
            SetVariableValue("text",value);
        }
    }

    public string mAnimationId = "";
    public bool mIsPlayingAnimation = false;
    protected LayerAnimation mAnimation = null;
    public float mAnimationTime = 0f;
    public bool mAnimationLoop = false;

    public event LayerCallback EventActivated;
    public event LayerCallback EventDeactivated;

    public event AnimationCallback EventAnimationStart;
    public event AnimationCallback EventAnimationLooped;
    public event AnimationCallback EventAnimationEnd;

    public event LayerCallback EventPointerDown;
    public event LayerCallback EventPointerUp;

    public event LayerCallback EventPressed;

    public event LayerCallback EventHoldStart;
    public event LayerCallback EventHoldEnd;
        
    public event LayerCallback EventDragStart;
    public event LayerCallback EventDragEnd;
    public event LayerCallback EventDragSuccess;
    public event LayerCallback EventDragFailed;

    public enum TransformType
    {
        Active,
        Position,
        Rotation,
        Pivot,
        Size,
        Scale,
    }

    public delegate void LayerCallback(Layer aLayer);
    public delegate void TransformTypeCallback(Layer aLayer, TransformType aType);
    public delegate void AnimationCallback(Layer aLayer, string aAnimGuid);
        
    /// <summary>
    /// Also saved as an int through Type, so these values must keep their order.
    /// </summary>
    public enum LayerType
    {
        Video,
        Image,
        Text,
        Button,
        Card,
    }
    
    public delegate void VariableCallback (Layer aLayer, string aVarName);
    public event VariableCallback EventVariableChanged;
    public event TransformTypeCallback EventTransformChanged;
	public event Callback EventTargetChanged;
	
	/// <summary>
	/// StartActive, Active and the transform properties depend on these cached components. Load and
	/// ResetTransform fetch them again if they are still null.
	/// </summary>
	protected virtual void Awake()
    {
        mTransform = GetComponent<RectTransform>();
        mRotation = GetComponent<Rotation>();
        mCanvasGroup = GetComponent<CanvasGroup>();
    }

    protected virtual void Start()
    {

    }

    /// <summary>
    /// Offset from the pointer to the layer's screen position at drag start, so the layer does not
    /// jump to the cursor. For example, a layer at (200,300) and a pointer at (210,290) give
    /// (-10,10); when the pointer moves to (400,400), the layer is placed at (390,410).
    /// </summary>
    protected Vector2 mInteractOffset = Vector3.zero;

    /// <summary>
    /// After a successful drop, this keeps the layer pinned to the target every frame so it follows
    /// the target. ValidateEndDrag sets the flags this checks, and PlayAnimation clears the stick
    /// flag so an animation can move the layer again.
    /// </summary>
    protected virtual void Update()
    {
        if (InteractionType == InteractType.DragAndDrop && !mInteractEnabled && mInteractSuccessful && mInteractTarget != null && mInteractStickToTarget) {
            mTransform.position = mInteractTarget.Transform.position;
        }
    }

    public virtual void Reset()
    {
        
    }

    /// <summary>
    /// The record must be assigned before the GameObject is renamed, because Name reads the record.
    /// ResetTransform then applies the stored pivot, size, scale, rotation and position.
    /// </summary>
    public virtual void Load(Page aPage, Xml.Layer aData)
    {
        mPage = aPage;
        mPage.EventPageLoaded += OnPageLoaded;
        
        mData = aData;
        transform.name = Name;
        
        if (mCanvasGroup == null)
            mCanvasGroup = GetComponent<CanvasGroup>();

        ResetTransform();        
    }

    /// <summary>
    /// An empty saved guid leaves the target unset. If GetLayer finds nothing, the setter stores an
    /// empty guid, which clears the saved target.
    /// </summary>
    public virtual void OnPageLoaded()
    {
        if (string.IsNullOrEmpty(mData.target)) {
            return;
        }

        InteractionTarget = mPage.GetLayer(mData.target);
    }

    /// <summary>
    /// Does nothing at this level. SetResource calls it after recording the guid, so subclasses
    /// that display resources load them here.
    /// </summary>
    public virtual void LoadResource(string aGuid, int aIndex = 0)
    {
    }

    /// <summary>
    /// Pads the list with empty strings up to the index. For example, an empty list with index 2
    /// becomes ["", "", guid] before LoadResource runs.
    /// </summary>
    public virtual void SetResource(string aGuid, int aIndex = 0)
    {
        if (mData.resources == null)
            mData.resources = new List<string>();

        while (mData.resources.Count <= aIndex)
            mData.resources.Add("");

        mData.resources[aIndex] = aGuid;

        LoadResource(aGuid, aIndex);
    }

    /// <summary>
    /// Clears only the first slot holding the guid, because IndexOf finds the first match. That
    /// slot is then reloaded with an empty guid.
    /// </summary>
    public virtual void ClearResource(string aGuid)
    {
        if (mData.resources == null || mData.resources.Contains(aGuid) == false)
            return;

        SetResource("",mData.resources.IndexOf(aGuid));
    }

    /// <summary>
    /// Reloads each slot with its current guid. This needs resources to be non-null, unlike
    /// GetResourceGuid.
    /// </summary>
    public virtual void ResetResources()
    {
        for (int i = 0; i < mData.resources.Count; i++)
            SetResource(mData.resources[i], i);
    }

    public void OnResourceLoaded()
    {
        if (EventResourceLoaded != null)
            EventResourceLoaded();
    }

    /// <summary>
    /// Returns an empty string for a missing list or an out-of-range index, so callers never get an
    /// exception here.
    /// </summary>
    public virtual string GetResourceGuid(int aIndex = 0)
    {
        if (mData.resources == null)
            return "";
        if (aIndex < 0 || aIndex >= mData.resources.Count)
            return "";
        return mData.resources[aIndex];
    }

    /// <summary>
    /// Time advances and the pose is sampled before the end check, so the final frame can be
    /// sampled past the length. With length 1, time 0.95 and delta 0.1, the time 1.05 is applied.
    /// Then a looping animation resets to 0, and its next sample is at 0 plus the next delta. A
    /// non-looping animation stops, jumping to the exact end pose. A time exactly equal to the
    /// length does not end it yet.
    /// </summary>
    public virtual void UpdateDeltaTime(float aDelta)
    {
        if (mIsPlayingAnimation)
        {
            mAnimationTime += aDelta;
            SetAnimationTime(mAnimationTime);

            if (mAnimation.length < mAnimationTime)
            {
                if (mAnimationLoop) {
                    mAnimationTime = 0;
                    if (EventAnimationLooped != null)
                        EventAnimationLooped(this, mAnimationId);
                } else {
                    StopAnimation();
                }
            }
        }
    }

    public virtual void OnPointerEnter(PointerEventData aData)
    {

    }

    /// <summary>
    /// Leaving the layer during a hold ends the hold just like a release, but the interaction stops
    /// at once rather than at the end of the frame. The later pointer-up then returns early, so the
    /// hold-end event fires only once.
    /// </summary>
    public virtual void OnPointerExit(PointerEventData aData)
    {
        if (IsInteracting && InteractionType == InteractType.Hold)
        {
            if (EventHoldEnd != null)
                EventHoldEnd(this);

            if (HasEvent(LayerEventType.OnHoldEnd))
            {
                FireEventActions(LayerEventType.OnHoldEnd);
            }
            StopInteraction();
        }
    }

    public virtual void Select()
    {

    }

    public virtual void Deselect()
    {

    }

    /// <summary>
    /// The reverse of ResetTransform: copies the live local position, rotation, pivot, size and
    /// scale into the record.
    /// </summary>
    public virtual void UpdateFromTransform()
    {
        if (mData == null)
            return;
        mData.position = mTransform.localPosition;
        mData.rotation = GetComponent<Rotation>().z;
        mData.pivot = mTransform.pivot;
        mData.size = mTransform.sizeDelta;
        mData.scale = mTransform.localScale;
    }

    /// <summary>
    /// Anchors are set to the parent's centre every time. Local position is written last, after the
    /// anchor changes, so the stored position is what remains.
    /// </summary>
    public virtual void ResetTransform()
    {
        if (mData == null)
            return;
        if (mTransform == null)
            mTransform = GetComponent<RectTransform>();
        if (mCanvasGroup == null)
            mCanvasGroup = GetComponent<CanvasGroup>();

        transform.GetComponent<Rotation>().z = mData.rotation;
        mTransform.anchorMin = Vector2.one * 0.5f;
        mTransform.anchorMax = Vector2.one * 0.5f;
        mTransform.pivot = mData.pivot;
        mTransform.sizeDelta = mData.size;
        mTransform.localScale = mData.scale;
        mTransform.localPosition = mData.position;
    }

    /// <summary>
    /// Clears the loading flag and marks the layer loaded before notifying listeners, so handlers
    /// see the final state.
    /// </summary>
    public virtual void LoadFinished()
    {
        mIsLoaded = true;
        mIsLoading = false;
        if (EventLoaded != null)
            EventLoaded();
    }

    /// <summary>
    /// EventPointerDown is raised on every press, whatever the mode. The use count goes up on
    /// press, not on release, so a press that is released outside the layer still uses one of the
    /// limited tries.
    /// </summary>
    public virtual void OnPointerDown(PointerEventData aData)
    {
        if (EventPointerDown != null)
            EventPointerDown(this);

        if (InteractionType != InteractType.Press && InteractionType != InteractType.Hold)
            return;
        
        if (mIsInteracing || !mInteractEnabled)
            return;

        if (mData.interactlimit > 0 && mInteractCount >= mData.interactlimit)
            return;

        mIsInteracing = true;
        mInteractCount++;

        if (InteractionType == InteractType.Hold)
        {
           
            if (EventHoldStart != null)
                EventHoldStart(this);

            if (HasEvent(LayerEventType.OnHoldStart)) {
                FireEventActions(LayerEventType.OnHoldStart);
            }
        }
    }

    /// <summary>
    /// For Press, the click counts only when the release point is still inside this layer's rect.
    /// The stop is deferred to the end of the frame, so IsInteracting stays true for the rest of
    /// the current frame.
    /// </summary>
    public virtual void OnPointerUp(PointerEventData aData)
    {
        if (EventPointerUp != null)
            EventPointerUp(this);

        if (!mIsInteracing || !mInteractEnabled)
            return;

        if (InteractionType == InteractType.Press)
        {
            if (IsVectorInside(mTransform, aData.position))
            {
                if (EventPressed != null)
                    EventPressed(this);


                if (HasEvent(LayerEventType.OnClick))
				{
                    FireEventActions(LayerEventType.OnClick);
				}                
            }
        } else if (InteractionType == InteractType.Hold) {
            if (EventHoldEnd != null)
                EventHoldEnd(this);

             if (HasEvent(LayerEventType.OnHoldEnd)) {
                FireEventActions(LayerEventType.OnHoldEnd);
            }
        }

        StartCoroutine(EStopInteraction());
    }

    
    /// <summary>
    /// A temporary Canvas with override sorting at order 5 and a GraphicRaycaster lets the dragged
    /// layer draw above its siblings while still receiving events. OnEndDrag destroys both.
    /// </summary>
    public virtual void OnBeginDrag(PointerEventData eventData)
    {
        if (!mInteractEnabled)
            return;
        if (InteractionType != InteractType.DragAndDrop)
            return;
        if (mIsInteracing)
            return;

        mIsInteracing = true;

        mInteractOffset = (Vector2)mTransform.position - eventData.position;

        if (GetComponent<Canvas>() == null)
        {
            Canvas canvas = gameObject.AddComponent<Canvas>();
            canvas.overrideSorting = true;
			canvas.sortingOrder = 5;
            gameObject.AddComponent<UnityEngine.UI.GraphicRaycaster>();
        }

        if (EventDragStart != null)
            EventDragStart(this);

        if (HasEvent(LayerEventType.OnDragStart)) {
            FireEventActions(LayerEventType.OnDragStart);
        }
    }
    /// <summary>
    /// Keeps the offset recorded at drag start, so the layer moves by exactly the distance the
    /// pointer moves.
    /// </summary>
    public virtual void OnDrag(PointerEventData eventData)
    {
        if (!mInteractEnabled)
            return;
        if (!mIsInteracing)
            return;
        if (InteractionType != InteractType.DragAndDrop)
            return;

        transform.position = eventData.position + mInteractOffset;
    }
    /// <summary>
    /// Validation runs before the temporary Canvas is removed. After that come the C# event, the
    /// data actions and finally the deferred stop.
    /// </summary>
    public virtual void OnEndDrag(PointerEventData eventData)
    {
        if (!mInteractEnabled)
            return;
        if (!mIsInteracing)
            return;
        if (InteractionType != InteractType.DragAndDrop)
            return;

        if (mInteractDropDriven == false)
        {
            ValidateEndDrag(mInteractTarget);
        }

        GraphicRaycaster cRaycast = GetComponent<GraphicRaycaster>();
        if (cRaycast != null) {
            Destroy(cRaycast);
        }

        Canvas cCanvas = GetComponent<Canvas>();
        if (cCanvas != null) {
            Destroy(cCanvas);
        }        

        if (EventDragEnd != null)
            EventDragEnd(this);

        if (HasEvent(LayerEventType.OnDragEnd)) {
            FireEventActions(LayerEventType.OnDragEnd);
        }

        StartCoroutine(EStopInteraction());
    }

    /// <summary>
    /// Success is decided by whether this layer is over aLayer, but the layer is then placed at
    /// mInteractTarget's position. Success also turns interaction off, so the layer cannot be
    /// dragged again until it is re-enabled. On failure, the layer returns to the record's stored
    /// local position, not to where the drag began.
    /// </summary>
    public void ValidateEndDrag(Layer aLayer)
    {
        if (IsAboveLayer(aLayer))
        {
            mInteractSuccessful = true;
            mTransform.position = mInteractTarget.Transform.position;
            mInteractEnabled = false;

            mInteractStickToTarget = true;

            if (EventDragSuccess != null)
                EventDragSuccess(this);

            if (HasEvent(LayerEventType.OnDragSuccess)) {
                FireEventActions(LayerEventType.OnDragSuccess);
            }
        } else
        {
            mInteractSuccessful = false;
            mTransform.localPosition = mData.position;

            if (EventDragFailed != null)
                EventDragFailed(this);

            if (HasEvent(LayerEventType.OnDragFailed)) {
                FireEventActions(LayerEventType.OnDragFailed);
            }
        }
    }

    /// <summary>
    /// Set on a successful drop and cleared by PlayAnimation; Update reads it to decide whether to
    /// pin the layer to its target.
    /// </summary>
    private bool mInteractStickToTarget = false;
    

    /// <summary>
    /// Waits until the end of the current frame before stopping, so code later in the same frame
    /// still sees the interaction as running.
    /// </summary>
    private IEnumerator EStopInteraction()
    {
        yield return new WaitForEndOfFrame();
        StopInteraction();
    }

    public virtual void StopInteraction()
    {
        if (mIsInteracing) {
            mLastInteractionTime = Time.time;
        }
        mIsInteracing = false;
    }

    /// <summary>
    /// Clears the use count and the success flag only. It does not turn interaction back on and
    /// does not clear the stick-to-target flag.
    /// </summary>
    public virtual void ResetInteraction()
    {
        if (mIsInteracing)
            StopInteraction();
        
        mInteractSuccessful = false;
        mInteractCount = 0;

    }
    
    /// <summary>
    /// Tests two screen points. Because OnDrag places the layer at pointer plus offset, position
    /// minus offset is the last pointer position. With offset (-10,10) and the layer at (390,410),
    /// it tests the pointer point (400,400) and the layer point (390,410).
    /// </summary>
    public bool IsAboveLayer(Layer aLayer)
    {
        if (aLayer == null)
            return false;

        if (IsVectorInside(aLayer.Transform, (Vector2)mTransform.position - mInteractOffset) || IsVectorInside(aLayer.Transform, (Vector2)mTransform.position))
        {
            return true;
        }

        return false;
    }

    protected bool IsVectorInside(RectTransform aTransform, Vector3 aVector)
    {
        return RectTransformUtility.RectangleContainsScreenPoint(aTransform, aVector);
    }

    /// <summary>
    /// An empty condition matches any action with this event type. Otherwise the action's condition
    /// must equal the given string exactly.
    /// </summary>
    protected virtual bool HasEvent(LayerEventType aType, string aCondition = "")
    {
        foreach(LayerAction cAction in mData.actions)
        {
            if ((int)aType == cAction.eventtype)
            {
                if (string.IsNullOrEmpty(aCondition) || cAction.eventcondition == aCondition)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// The page executes the actions, so a layer with no page runs none.
    /// </summary>
    protected virtual void FireEventActions(LayerEventType aType)
    {
        if(mPage == null)
        {
            return;
        }

        // Actions fire in list order and every one whose eventtype matches runs; the condition
        // stored on an action is not checked here. Animation start and end go through
        // FireAnimationEventActions, which runs only the actions for that animation.
        foreach (LayerAction action in mData.actions)
        {
            if (action.target == mData.guid && (aType == LayerEventType.OnActivate || aType == LayerEventType.OnDeactivate) && (action.actiontype == (int)LayerActionType.Activate || action.actiontype == (int)LayerActionType.Deactivate))
            {
                // show/hide actions on this layer itself are skipped on activate/deactivate
                continue;
            }
            
            if (action.eventtype == (int)aType)
            {
                mPage.ExecuteLayerAction(action);
            }
        }
    }

    /// <summary>
    /// Runs only the actions whose stored condition equals the animation guid, so each animation's
    /// start and end actions stay separate.
    /// </summary>
    private void FireAnimationEventActions(LayerEventType aType, string aAnimGuid)
    {
        if (mPage == null)
            return;

        foreach (LayerAction action in mData.actions)
        {
            if (action.eventtype == (int)aType && action.eventcondition == aAnimGuid)
                mPage.ExecuteLayerAction(action);
        }
    }

    /// <summary>
    /// Unlike GetVariable, this lookup never adds a variable to the record.
    /// </summary>
    public virtual bool HasVariable(string aName)
    {
        if (mData == null)
            return false;
        return mData.HasVariable(aName);
    }

    /// <summary>
    /// Get-or-create: a missing name adds a new, empty variable to the record's list, so this never
    /// returns null and the null checks in the callers below never trigger. With duplicate names,
    /// the first one wins.
    /// </summary>
    public virtual Variable GetVariable(string aName)
    {
        foreach (Variable var in mData.variables)
        {
            if (var.name == aName)
            {
                return var;
            }
        }

        Variable cNew = new Variable();
        cNew.name = aName;
        mData.variables.Add(cNew);

        return cNew;
    }

    public virtual string GetVariableValue(string aName)
    {
        Variable cVar = GetVariable(aName);
        if (cVar == null)
            return "";
        return cVar.Get<string>();
    }

    public virtual T GetVariableValue<T>(string aName)
    {
        Variable cVar = GetVariable(aName);
        if (cVar == null)
            return default(T);
        return cVar.Get<T>();
    }

    /// <summary>
    /// The value is stored first, then applied to visuals unless aUpdate is false, then announced.
    /// Listeners are notified even when aUpdate skips the visual update.
    /// </summary>
    public virtual void SetVariableValue(string aName, string aValue, bool aUpdate = true)
    {
        Variable cVar = GetVariable(aName);
        if (cVar != null)
        {
            cVar.Set(aValue);
        }

        if (aUpdate)
            UpdateFromVariable(aName);

        if (EventVariableChanged != null)
            EventVariableChanged(this, aName);
    }
    
    /// <summary>
    /// Same order as the string overload, for struct values such as Color, which UpdateFromVariable
    /// reads back for the "color" variable.
    /// </summary>
    public virtual void SetVariableValue<T>(string aName, T aValue, bool aUpdate = true) where T : struct 
    {
        Variable cVar = GetVariable(aName);
        if (cVar != null)
        {
            cVar.Set(aValue);
        }

        if (aUpdate)
            UpdateFromVariable(aName);

        if (EventVariableChanged != null)
            EventVariableChanged(this, aName);
    }

    /// <summary>
    /// At this level only the "color" variable maps onto a property; other names are stored without
    /// a visual effect.
    /// </summary>
    public virtual void UpdateFromVariable(string aName)
    {
        if(aName == "color")
        {
            Color = GetVariableValue<Color>(aName);
        }
    }

    public int GetAnimationCount()
    {
        return mData.animations.Count;
    }

    public List<string> GetAnimationNames()
    {
        List<string> cNames = new List<string>();

        foreach (LayerAnimation anim in mData.animations)
        {
            cNames.Add(anim.name);
        }

        return cNames;
    }

    public bool HasAnimationName(string aName)
    {
        foreach (LayerAnimation anim in mData.animations)
        {
            if (anim.name == aName)
                return true;
        }
        return false;
    }

    public bool HasAnimation(string aGuid)
    {
        foreach (LayerAnimation anim in mData.animations)
        {
            if (anim.guid == aGuid)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the record's own list, so changes made by the caller change the layer's data.
    /// </summary>
    public List<LayerAnimation> GetAnimations()
    {
        return mData.animations;
    }

    public LayerAnimation GetAnimation(int aIndex)
    {
        if (aIndex < 0 || aIndex >= mData.animations.Count)
            return null;
        return mData.animations[aIndex];
    }

    public LayerAnimation GetAnimation(string aGuid)
    {
        foreach (LayerAnimation anim in mData.animations)
        {
            if (anim.guid == aGuid)
                return anim;
        }
        return null;
    }

    public void CreateAnimation(string aName)
    {
        LayerAnimation cNewAnim = new LayerAnimation();
        cNewAnim.name = aName;

        AddAnimation(cNewAnim);
    }

    public void AddAnimation(LayerAnimation aAnim)
    {
        mData.animations.Add(aAnim);
    }

    /// <summary>
    /// Walks backwards and returns after the first hit, so with duplicate guids only the last one
    /// is removed. A playing animation is not stopped.
    /// </summary>
    public void RemoveAnimation(string aGuid)
    {
        for (int i = mData.animations.Count - 1; i >= 0; i--)
        {
            if (mData.animations[i].guid == aGuid)
            {
                UnityEngine.Debug.Log($"Remove animation with guid: {aGuid} and name: {mData.animations[i].name}");
				mData.animations.RemoveAt(i);
                return;
            }
        }
    }

    /// <summary>
    /// An unknown guid is ignored without raising any event.
    /// </summary>
    public virtual void PlayAnimation(string aGuid, float aTime = 0f, float aSpeed = 1f ,bool aLoop = false)
    {
        if (!HasAnimation(aGuid))
            return;

        PlayAnimation(GetAnimation(aGuid), aTime, aLoop);
    }

    public virtual void LoopAnimation(string aGuid)
    {
        if (!HasAnimation(aGuid))
            return;

        PlayAnimation(GetAnimation(aGuid), 0f, true);
    }

    /// <summary>
    /// A running animation is stopped with skip-to-end, so its end pose, end actions and end event
    /// all happen before the new one starts. The new pose is applied at once, at the start time,
    /// and the start actions run before EventAnimationStart.
    /// </summary>
    public virtual void PlayAnimation(LayerAnimation aAnim, float aTime = 0f, bool aLoop = false)
    {
        if (mIsPlayingAnimation) {
            StopAnimation(true);
        }

        mIsPlayingAnimation = true;
        mAnimationId = aAnim.guid;
        mAnimation = aAnim;
        mAnimationTime = aTime;
        mAnimationLoop = aLoop;

		SetAnimationTime(aTime);

        if (InteractionType == InteractType.DragAndDrop && mInteractSuccessful && mInteractStickToTarget) {
            mInteractStickToTarget = false;
        }

        if (HasEvent(LayerEventType.OnAnimationStart, mAnimation.guid)) {
            FireAnimationEventActions(LayerEventType.OnAnimationStart, mAnimation.guid);
        }

        if (EventAnimationStart != null)
            EventAnimationStart(this, mAnimationId);
    }

    /// <summary>
    /// Poses the layer without changing the playing flag and without raising start events. If an
    /// animation is playing, it is replaced and continues from aTime on the next UpdateDeltaTime.
    /// </summary>
    public virtual void SetAnimation(string aGuid, float aTime = 0f)
    {
        if(!HasAnimation(aGuid))
            return;

        mAnimationId = aGuid;
		mAnimation = GetAnimation(aGuid);
        mAnimationTime = aTime;
        SetAnimationTime(aTime);
    }

    /// <summary>
    /// Curves set single axes, and an axis without a curve keeps its current value. For example, a
    /// layer at (10,20) with only a PositionX curve giving 50 moves to (50,20). Each property is
    /// written once after the loop. Position and scale are built as Vector2, so writing them sets z
    /// to 0. Any colour or opacity curve only raises a flag, and the colour is computed once
    /// afterwards.
    /// </summary>
    public virtual void SetAnimationTime(float aTime)
    {
        if (mAnimation == null)
            return;
        mAnimationTime = aTime;

        bool cPosition = false;
        Vector2 cNewPosition = Transform.localPosition;

        bool cPivot = false;
        Vector2 cNewPivot = Transform.pivot;

        bool cScale = false;
        Vector2 cNewScale = Transform.localScale;

        bool cSize = false;
        Vector2 cNewSize = Transform.sizeDelta;

        bool cColor = false;

        foreach (LayerAnimationProperty cProp in mAnimation.properties)
        {
            float cValue = cProp.GetValue(aTime);
            switch (cProp.GetType())
            {
                case LayerAnimationProperty.Type.PositionX:
                    cPosition = true;
                    cNewPosition.x = cValue;
                    break;
                case LayerAnimationProperty.Type.PositionY:
                    cPosition = true;
                    cNewPosition.y = cValue;
                    break;
                case LayerAnimationProperty.Type.Rotation:
                    mRotation.z = cValue;
                    break;

                case LayerAnimationProperty.Type.PivotX:
                    cPivot = true;
                    cNewPivot.x = cValue;
                    break;
                case LayerAnimationProperty.Type.PivotY:
                    cPivot = true;
                    cNewPivot.y = cValue;
                    break;

                case LayerAnimationProperty.Type.ScaleX:
                    cScale = true;
                    cNewScale.x = cValue;
                    break;
                case LayerAnimationProperty.Type.ScaleY:
                    cScale = true;
                    cNewScale.y = cValue;
                    break;

                case LayerAnimationProperty.Type.SizeX:
                    cSize = true;
                    cNewSize.x = cValue;
                    break;
                case LayerAnimationProperty.Type.SizeY:
                    cSize = true;
                    cNewSize.y = cValue;
                    break;

                case LayerAnimationProperty.Type.ColorR_DEPRECATED:
                case LayerAnimationProperty.Type.ColorG_DEPRECATED:
                case LayerAnimationProperty.Type.ColorB_DEPRECATED:
                case LayerAnimationProperty.Type.ColorA_DEPRECATED:
                case LayerAnimationProperty.Type.Color:
                case LayerAnimationProperty.Type.Opacity:
                    cColor = true;
                    break;
                default:
                    break;
            }
        }

        if (cPosition)
            Transform.localPosition = cNewPosition;
        if (cPivot)
            Transform.pivot = cNewPivot;
        if (cScale)
            Transform.localScale = cNewScale;
        if (cSize)
            Transform.sizeDelta = cNewSize;

        if (cColor)
        {
            // Assigning only on change avoids calling the Color setter when the sampled colour is
            // the same.
            Color cCurrent = mAnimation.GetAnimationColor(0, Color, aTime);
            if (cCurrent != Color)
                Color = cCurrent;
        }
    }

    /// <summary>
    /// Does nothing unless the named animation is the one playing. By default, unlike the bool
    /// overload, it stops without jumping to the end.
    /// </summary>
    public virtual void StopAnimation(string aGuid, bool aSkipToEnd = false)
    {
        if (mIsPlayingAnimation && mAnimationId == aGuid)
        {
            StopAnimation(aSkipToEnd);
        }
    }

    /// <summary>
    /// The end pose is sampled before the state is cleared, because SetAnimationTime returns early
    /// once mAnimation is null. If nothing is playing, the old guid is empty, so EventAnimationEnd
    /// still fires with an empty guid, and any end actions whose condition is empty run.
    /// </summary>
    public virtual void StopAnimation(bool aSkipToEnd = true)
    {
        if (mIsPlayingAnimation && aSkipToEnd)
        {
            SetAnimationTime(mAnimation.length);
        }

        string cOldGuid = mAnimationId;

        mIsPlayingAnimation = false;
        mAnimationId = "";
        mAnimation = null;
        mAnimationTime = 0f;

        if (HasEvent(LayerEventType.OnAnimationEnd, cOldGuid)) {
            FireAnimationEventActions(LayerEventType.OnAnimationEnd, cOldGuid);
        }

        if (EventAnimationEnd != null)
            EventAnimationEnd(this, cOldGuid);
    }
}

}

// Stand-in for UnityEngine.EventSystems: pointer event data, the handler interfaces, ExecuteEvents
// (calls the handlers on a GameObject's components for real) and EventSystem (selection and a
// raycast over the active graphics' rectangles). Nothing reads a device: a test or the host sends
// the events with ExecuteEvents.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

    public class BaseEventData
    {
        /// <summary>
        /// The EventSystem argument is dropped; Unity's BaseEventData keeps it and exposes the
        /// selected object and the input module from it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);
        /// <summary>
        /// Data of the wrong type throws InvalidCastException here, where Unity's ExecuteEvents
        /// throws ArgumentException.
        /// </summary>
        static T ValidateEventData<T>(BaseEventData d) where T : BaseEventData => (T)d;
        public static readonly EventFunction<IPointerEnterHandler> pointerEnterHandler = (h, d) => h.OnPointerEnter(ValidateEventData<PointerEventData>(d));
        public static readonly EventFunction<IPointerExitHandler> pointerExitHandler = (h, d) => h.OnPointerExit(ValidateEventData<PointerEventData>(d));
        public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, d) => h.OnPointerDown(ValidateEventData<PointerEventData>(d));
        public static readonly EventFunction<IPointerUpHandler> pointerUpHandler = (h, d) => h.OnPointerUp(ValidateEventData<PointerEventData>(d));
        public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, d) => h.OnPointerClick(ValidateEventData<PointerEventData>(d));
        public static readonly EventFunction<IBeginDragHandler> beginDragHandler = (h, d) => h.OnBeginDrag(ValidateEventData<PointerEventData>(d));
        public static readonly EventFunction<IDragHandler> dragHandler = (h, d) => h.OnDrag(ValidateEventData<PointerEventData>(d));
        public static readonly EventFunction<IEndDragHandler> endDragHandler = (h, d) => h.OnEndDrag(ValidateEventData<PointerEventData>(d));
        public static readonly EventFunction<ISelectHandler> selectHandler = (h, d) => h.OnSelect(d);
        public static readonly EventFunction<ISubmitHandler> submitHandler = (h, d) => h.OnSubmit(d);

        /// <summary>Calls the handler on every active, enabled component of the object that implements T; true if any did.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy) return false;
            var handlers = target.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();
            foreach (var h in handlers)
            {
                try { functor(h, eventData); } catch (System.Exception e) { UnityStub.Host.Report(e); }
            }
            return handlers.Count > 0;
        }
        /// <summary>Sends to the first object from the target up its parents that handles T, and returns it.</summary>
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            var h = GetEventHandler<T>(root);
            return h != null && Execute(h, eventData, callbackFunction) ? h : null;
        }
        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (var t = root?.transform; t != null; t = t.parent)
                if (t.gameObject.GetComponents<T>().Any(h => !(h is Behaviour b) || b.isActiveAndEnabled)) return t.gameObject;
            return null;
        }
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem mCurrent;
        /// <summary>The enabled EventSystem; one is made when the scene has none, as a scene normally holds one.</summary>
        public static EventSystem current
        {
            // Unity's getter returns null when no EventSystem is enabled, rather than creating
            // one.
            get => mCurrent ? mCurrent : mCurrent = new GameObject("EventSystem").AddComponent<EventSystem>();
            set => mCurrent = value;
        }
        public int pixelDragThreshold { get; set; } = 10;
        public GameObject currentSelectedGameObject { get; private set; }
        bool alreadySelecting;
        /// <summary>Set by the host: whether the pointer is over a UI object.</summary>
        public bool PointerOverGameObject { get; set; }

        /// <summary>
        /// Here the most recently enabled EventSystem becomes current and disabling it does not
        /// clear it; Unity keeps the first enabled one current.
        /// </summary>
        protected override void OnEnable() { mCurrent = this; }
        public bool IsPointerOverGameObject() => PointerOverGameObject;
        public bool IsPointerOverGameObject(int pointerId) => PointerOverGameObject;

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (alreadySelecting || selected == currentSelectedGameObject) return;
            alreadySelecting = true;
            currentSelectedGameObject = selected;
            // Only the new object gets OnSelect; Unity first sends OnDeselect to the old selection
            // and logs an error on a nested call.
            ExecuteEvents.Execute(selected, pointer, ExecuteEvents.selectHandler);
            alreadySelecting = false;
        }

        /// <summary>The active raycast-target graphics whose rectangle holds the position, topmost (last drawn) first; none under a CanvasGroup that blocks no raycasts.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            Raycast(null, eventData, raycastResults);
        }
        internal static void Raycast(Transform root, PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            // Unity asks each raycaster and sorts hits by sorting order and depth; here order
            // comes only from reversing the list, and ignoreParentGroups is not consulted.
            foreach (var g in (root == null ? FindObjectsOfType<Graphic>() : root.GetComponentsInChildren<Graphic>()).Reverse())
                if (g.raycastTarget && g.isActiveAndEnabled && RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, eventData.position)
                    && !g.GetComponentsInParent<CanvasGroup>().Any(c => c.enabled && !c.blocksRaycasts))
                    raycastResults.Add(new RaycastResult { gameObject = g.gameObject });
        }
    }
}

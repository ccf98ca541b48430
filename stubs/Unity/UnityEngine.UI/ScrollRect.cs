// Stand-in for UnityEngine.UI's ScrollRect: content, viewport and the normalized positions,
// which move the content by the part of it that the viewport hides; nothing scrolls by itself.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        public RectTransform content, viewport;
        public bool horizontal = true, vertical = true;
        public MovementType movementType = MovementType.Elastic;
        public float elasticity = 0.1f, decelerationRate = 0.135f, scrollSensitivity = 1f;
        public Scrollbar verticalScrollbar;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        public Vector2 velocity { get; set; }
        Vector2 normalized = new Vector2(0, 1);
        Vector2 dragStartContent;

        protected RectTransform viewRect => viewport != null ? viewport : transform as RectTransform;
        float Hidden(int axis) => content == null ? 0 : content.rect.size[axis] - viewRect.rect.size[axis];

        public float horizontalNormalizedPosition { get => Get(0); set => SetNormalizedPosition(value, 0); }
        public float verticalNormalizedPosition { get => Get(1); set => SetNormalizedPosition(value, 1); }
        float Get(int axis)
        {
            float h = Hidden(axis);
            if (h <= 0) return normalized[axis];
            return axis == 0 ? -content.anchoredPosition.x / h : 1 + content.anchoredPosition.y / -h;
        }
        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            float before = Get(axis);
            normalized[axis] = value;
            float h = Hidden(axis);
            if (h > 0)
            {
                var p = content.anchoredPosition;
                p[axis] = axis == 0 ? -value * h : (1 - value) * h;
                content.anchoredPosition = p;
            }
            if (!Mathf.Approximately(before, Get(axis))) UpdateBars();
        }
        void UpdateBars()
        {
            verticalScrollbar?.SetValueWithoutNotify(verticalNormalizedPosition);
            onValueChanged.Invoke(new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition));
        }
        public void StopMovement() => velocity = Vector2.zero;

        /// <summary>Dragging moves the content by the pointer's travel on the enabled axes.</summary>
        public virtual void OnBeginDrag(PointerEventData eventData) { if (content != null) dragStartContent = content.anchoredPosition; }
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (content == null || !IsActive()) return;
            // Unity converts the pointer into the viewport's local space and applies elasticity or
            // clamping. Here the raw screen delta since the press is added to the start position
            // with no limit, so movementType and elasticity have no effect.
            var d = eventData.position - eventData.pressPosition;
            content.anchoredPosition = dragStartContent + new Vector2(horizontal ? d.x : 0, vertical ? d.y : 0);
            UpdateBars();
        }
        public virtual void OnEndDrag(PointerEventData eventData) { }
    }
}

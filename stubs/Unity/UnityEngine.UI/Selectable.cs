// Stand-in for UnityEngine.UI's selectables (Selectable, Button, Toggle, ToggleGroup, Slider,
// Scrollbar, Dropdown): their values and events work as in Unity; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler
    {
        [SerializeField] bool m_Interactable = true;
        public Graphic targetGraphic;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public Image image => targetGraphic as Image;
        /// <summary>False when it or a parent CanvasGroup is not interactable, as in Unity.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            // Every enabled CanvasGroup up the hierarchy counts here, whereas Unity stops at a
            // group that has ignoreParentGroups set.
            foreach (var g in GetComponentsInParent<CanvasGroup>())
            {
                if (g.enabled && !g.interactable) return false;
            }
            return true;
        }
        /// <summary>
        /// Unlike Unity, whose Select needs neither an active nor an interactable object, this call
        /// does nothing for an inactive or non-interactable selectable.
        /// </summary>
        public virtual void Select() { if (IsActive() && IsInteractable()) EventSystem.current.SetSelectedGameObject(gameObject); }
        /// <summary>
        /// Any pointer button selects here, whereas Unity reacts only to the left button.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData) { if (IsActive() && IsInteractable()) Select(); }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
        public virtual void OnSelect(BaseEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        void Press() { if (IsActive() && IsInteractable()) onClick.Invoke(); }
        /// <summary>
        /// Any pointer button clicks here, whereas Unity's Button ignores buttons other than the
        /// left one.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) => Press();
        public virtual void OnSubmit(BaseEventData eventData) => Press();
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public ToggleGroup group
        {
            get => m_Group;
            set { m_Group?.UnregisterToggle(this); m_Group = value; if (value != null && IsActive()) { value.RegisterToggle(this); if (m_IsOn) value.NotifyToggleOn(this); } }
        }
        /// <summary>Setting it raises onValueChanged when it changes; in a group, turning one on turns the others off.</summary>
        public bool isOn { get => m_IsOn; set => Set(value, true); }
        public void SetIsOnWithoutNotify(bool value) => Set(value, false);
        void Set(bool value, bool notify)
        {
            if (m_IsOn == value) return;
            // Turning off the only toggle that is on, in a group that forbids switch-off, is
            // refused here and raises nothing, whereas Unity keeps it on and still raises
            // onValueChanged with true.
            if (!value && m_Group != null && IsActive() && !m_Group.allowSwitchOff && m_Group.ActiveToggles().All(t => t == this)) return;
            m_IsOn = value;
            if (value && m_Group != null && IsActive()) m_Group.NotifyToggleOn(this, notify);
            if (notify) onValueChanged.Invoke(value);
        }
        protected override void OnEnable() { if (m_Group != null) { m_Group.RegisterToggle(this); if (m_IsOn) m_Group.NotifyToggleOn(this); } }
        protected override void OnDisable() => m_Group?.UnregisterToggle(this);
        void InternalToggle() { if (IsActive() && IsInteractable()) isOn = !isOn; }
        public virtual void OnPointerClick(PointerEventData eventData) => InternalToggle();
        public virtual void OnSubmit(BaseEventData eventData) => InternalToggle();
    }

    public class ToggleGroup : UIBehaviour
    {
        readonly List<Toggle> toggles = new List<Toggle>();
        [SerializeField] bool m_AllowSwitchOff;
        public bool allowSwitchOff { get => m_AllowSwitchOff; set => m_AllowSwitchOff = value; }
        public void RegisterToggle(Toggle toggle) { if (!toggles.Contains(toggle)) toggles.Add(toggle); }
        public void UnregisterToggle(Toggle toggle) => toggles.Remove(toggle);
        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            // Unlike Unity, which throws an ArgumentException for a toggle that isn't registered
            // in the group, no membership check is made, so any toggle can turn the others off.
            foreach (var t in toggles.ToList())
                if (t != toggle) { if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false); }
        }
        public IEnumerable<Toggle> ActiveToggles() => toggles.Where(t => t.isOn);
        public void SetAllTogglesOff(bool sendCallback = true)
        {
            bool old = m_AllowSwitchOff;
            m_AllowSwitchOff = true;
            foreach (var t in toggles.ToList()) { if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false); }
            m_AllowSwitchOff = old;
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        [SerializeField] float m_Value, m_MinValue, m_MaxValue = 1;
        public RectTransform fillRect;
        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value, true); } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value, true); } }
        public virtual float value { get => m_Value; set => Set(value, true); }
        public virtual void SetValueWithoutNotify(float input) => Set(input, false);
        void Set(float input, bool notify)
        {
            float v = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
            if (m_Value == v) return;
            // fillRect is never resized or moved to show the value, whereas Unity moves its
            // anchors on each change.
            m_Value = v;
            if (notify) onValueChanged.Invoke(v);
        }
    }

    public class Scrollbar : Selectable
    {
        [Serializable] public class ScrollEvent : UnityEvent<float> { }
        [SerializeField] float m_Value, m_Size = 0.2f;
        public ScrollEvent onValueChanged = new ScrollEvent();
        public float value { get => m_Value; set => Set(value, true); }
        public float size { get => m_Size; set => m_Size = Mathf.Clamp01(value); }
        public virtual void SetValueWithoutNotify(float input) => Set(input, false);
        void Set(float input, bool notify)
        {
            float v = Mathf.Clamp01(input);
            if (m_Value == v) return;
            m_Value = v;
            if (notify) onValueChanged.Invoke(v);
        }
    }

    public class Dropdown : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class OptionData
        {
            public string text;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] int m_Value;
        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        public RectTransform template;
        public float alphaFadeSpeed = 0.15f;
        public DropdownEvent onValueChanged = new DropdownEvent();
        GameObject mList, mBlocker;

        public List<OptionData> options { get => m_Options; set => m_Options = value; }
        /// <summary>Setting it raises onValueChanged when it changes, as in Unity.</summary>
        public int value { get => m_Value; set => Set(value, true); }
        public void SetValueWithoutNotify(int input) => Set(input, false);
        void Set(int input, bool notify)
        {
            int v = Mathf.Clamp(input, 0, Math.Max(0, m_Options.Count - 1));
            if (m_Value == v) return;
            m_Value = v;
            if (notify) onValueChanged.Invoke(v);
        }

        /// <summary>Opens the list: a copy of the template with a Toggle per option; choosing one sets value and closes it.</summary>
        public void Show()
        {
            if (!IsActive() || !IsInteractable() || mList != null || template == null) return;
            mList = CreateDropdownList(template.gameObject);
            mList.SetActive(true);
            mList.transform.SetParent(transform, false);
            var item = mList.GetComponentInChildren<Toggle>(true);
            if (item != null)
            {
                for (int i = 0; i < m_Options.Count; i++)
                {
                    var t = i == 0 ? item : Instantiate(item.gameObject, item.transform.parent).GetComponent<Toggle>();
                    t.gameObject.SetActive(true);
                    var label = t.GetComponentInChildren<Text>(true);
                    if (label != null) label.text = m_Options[i].text;
                    t.SetIsOnWithoutNotify(i == m_Value);
                    int index = i;
                    t.onValueChanged.AddListener(on => { if (on) { value = index; Hide(); } });
                }
            }
            mBlocker = CreateBlocker(GetComponentInParent<Canvas>());
        }
        public void Hide()
        {
            // The list and blocker are destroyed at once, whereas Unity fades the list out over
            // alphaFadeSpeed before destroying it.
            if (mList != null) DestroyDropdownList(mList);
            if (mBlocker != null) DestroyBlocker(mBlocker);
            mList = mBlocker = null;
        }
        protected virtual GameObject CreateDropdownList(GameObject template) => Instantiate(template);
        protected virtual void DestroyDropdownList(GameObject dropdownList) => Destroy(dropdownList);
        protected virtual GameObject CreateBlocker(Canvas rootCanvas)
        {
            // The blocker here is a bare object with a Button, whereas Unity's also gets a
            // full-screen rect, its own sorting canvas, a raycaster and a transparent image, so
            // that a click anywhere outside the list closes it.
            var b = new GameObject("Blocker");
            b.transform.SetParent(rootCanvas != null ? rootCanvas.transform : transform.root, false);
            b.AddComponent<Button>().onClick.AddListener(Hide);
            return b;
        }
        protected virtual void DestroyBlocker(GameObject blocker) => Destroy(blocker);
        public virtual void OnPointerClick(PointerEventData eventData) => Show();
        public virtual void OnSubmit(BaseEventData eventData) => Show();
    }
}

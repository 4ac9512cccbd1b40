// Stand-in for Unity's UnityEngine.UI selectables: Selectable, ColorBlock, Button, Toggle, ToggleGroup, Slider, Scrollbar, InputField, Dropdown (engine not available here).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        [SerializeField] Color m_NormalColor, m_HighlightedColor, m_PressedColor, m_SelectedColor;

        public Color normalColor { get => m_NormalColor; set => m_NormalColor = value; }
        public Color highlightedColor { get => m_HighlightedColor; set => m_HighlightedColor = value; }
        public Color pressedColor { get => m_PressedColor; set => m_PressedColor = value; }
        public Color selectedColor { get => m_SelectedColor; set => m_SelectedColor = value; }
    }

    // Colour transitions are not rendered; interactable (with the CanvasGroups above) decides whether the control reacts.
    public class Selectable : UIBehaviour, IPointerDownHandler
    {
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Graphic m_TargetGraphic;
        [SerializeField] ColorBlock m_Colors = new ColorBlock
        {
            normalColor = Color.white, highlightedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f), pressedColor = new Color(0.7843137f, 0.7843137f, 0.7843137f),
            selectedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f)
        };

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public ColorBlock colors { get => m_Colors; set => m_Colors = value; }
        public Graphic targetGraphic { get => m_TargetGraphic; set => m_TargetGraphic = value; }
        public Image image { get => m_TargetGraphic as Image; set => m_TargetGraphic = value; }

        protected override void Awake()
        {
            if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>();
        }

        /// <summary>
        /// Every enabled CanvasGroup on this object or any ancestor can block; Unity's walk also
        /// stops at a group whose ignoreParentGroups is set, a property this stub's CanvasGroup
        /// lacks.
        /// </summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (var t = transform; t != null; t = t.m_Parent)
                foreach (var c in t.gameObject.m_Components)
                    if (c is CanvasGroup g && g.enabled && !g.interactable) return false;
            return true;
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsInteractable() && EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable()) m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn { get => m_IsOn; set => Set(value); }

        /// <summary>
        /// Unity's Toggle also tells its ToggleGroup here so the other toggles switch off; this
        /// Toggle has no group field, so the group only corrects its toggles once, in its Start.
        /// </summary>
        void Set(bool value)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            onValueChanged.Invoke(m_IsOn);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable()) isOn = !isOn;
        }

        internal override string DumpInfo() => m_IsOn ? "isOn:true" : "isOn:false";
    }

    public class ToggleGroup : UIBehaviour
    {
        [NonSerialized] List<Toggle> m_Toggles;
        [SerializeField] bool m_AllowSwitchOff;

        public bool allowSwitchOff { get => m_AllowSwitchOff; set => m_AllowSwitchOff = value; }

        internal List<Toggle> Toggles => m_Toggles ??= new List<Toggle>();

        public void RegisterToggle(Toggle toggle)
        {
            if (!Toggles.Contains(toggle)) Toggles.Add(toggle);
        }

        public IEnumerable<Toggle> ActiveToggles() => Toggles.Where(t => t.isOn);

        // As Unity does when the group starts: at most one toggle on, exactly one unless switching off is allowed.
        protected override void Start()
        {
            var on = ActiveToggles().ToList();
            if (on.Count > 1) foreach (var t in on.Skip(1)) t.isOn = false;
            else if (on.Count == 0 && Toggles.Count > 0 && !m_AllowSwitchOff) Toggles[0].isOn = true;
            base.Start();
        }
    }

    public class Slider : Selectable, IDragHandler
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float m_MinValue, m_MaxValue = 1, m_Value;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

        public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value); } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value); } }
        public virtual float value { get => m_Value; set => Set(value); }
        public SliderEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        RectTransform m_FillRect;
        public RectTransform fillRect { get => m_FillRect; set { m_FillRect = value; UpdateVisuals(); } }

        // Left-to-right: the fill stretches from the left edge to the value.
        void UpdateVisuals()
        {
            if (m_FillRect == null) return;
            m_FillRect.anchorMin = Vector2.zero;
            m_FillRect.anchorMax = new Vector2(normalizedValue, 1);
        }

        public float normalizedValue
        {
            get => m_MaxValue == m_MinValue ? 0 : Mathf.Clamp01((value - m_MinValue) / (m_MaxValue - m_MinValue));
            set => this.value = m_MinValue + (m_MaxValue - m_MinValue) * Mathf.Clamp01(value);
        }

        void Set(float input)
        {
            float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_Value == v) return;
            m_Value = v;
            UpdateVisuals();
            m_OnValueChanged.Invoke(v);
        }

        // Left-to-right: the pointer's position across the slider's rect sets the value.
        void DragTo(PointerEventData e)
        {
            var rt = (RectTransform)transform;
            if (e.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable()
                && RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, e.position, null, out var p) && rt.rect.width > 0)
                normalizedValue = (p.x - rt.rect.x) / rt.rect.width;
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            DragTo(eventData);
        }

        public virtual void OnDrag(PointerEventData eventData) => DragTo(eventData);

        internal override string DumpInfo() => "value:" + value.ToString(CultureInfo.InvariantCulture);
    }

    public class Scrollbar : Selectable
    {
        [SerializeField] float m_Value, m_Size = 0.2f;

        /// <summary>
        /// Setting value raises no event here; Unity's Scrollbar invokes onValueChanged and also
        /// moves with the pointer.
        /// </summary>
        public float value { get => m_Value; set => m_Value = Mathf.Clamp01(value); }
        public float size { get => m_Size; set => m_Size = Mathf.Clamp01(value); }
    }

    /// <summary>
    /// No keyboard input or caret: text changes only through the text property, while Unity's
    /// InputField edits it from key presses when focused.
    /// </summary>
    public class InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] string m_Text = "";
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public string text
        {
            get => m_Text;
            set
            {
                value ??= "";
                if (m_Text == value) return;
                m_Text = value;
                m_OnValueChanged.Invoke(value);
            }
        }

        internal override string DumpInfo() => "\"" + m_Text + "\"";
    }

    // As in Unity: a tap shows the options in a copy of the inactive Template child (its Toggle item copied per option), on top of the
    // root canvas above a blocker covering the screen; a tap on an option sets value and closes the list, a tap elsewhere only closes it.
    public class Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] string m_Text;
            public string text { get => m_Text; set => m_Text = value; }
        }

        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] int m_Value;
        [SerializeField] RectTransform m_Template;
        [SerializeField] Text m_CaptionText;
        [NonSerialized] GameObject m_List, m_Blocker;

        // As in Unity: ignored while there are no options, otherwise clamped to them; the caption shows the chosen option.
        public int value
        {
            get => m_Value;
            set
            {
                if (value == m_Value || m_Options.Count == 0) return;
                // Unity's Dropdown also invokes onValueChanged after refreshing; this stub has no
                // such event.
                m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
                RefreshShownValue();
            }
        }

        protected override void Start() => RefreshShownValue();

        public void RefreshShownValue()
        {
            // When m_Value has no option the caption is left unchanged; Unity's shows the clamped
            // option, or an empty string when there are none.
            if (m_CaptionText != null && m_Value < m_Options.Count) m_CaptionText.text = m_Options[m_Value].text;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable()) Show();
        }

        public void Show()
        {
            if (m_List != null || m_Template == null) return;
            var root = transform;
            while (root.m_Parent != null) root = root.m_Parent;
            m_Blocker = new GameObject("Blocker", typeof(RectTransform), typeof(Image), typeof(Button));
            var blocker = (RectTransform)m_Blocker.transform;
            blocker.SetParent(root, false);
            blocker.anchorMin = Vector2.zero;
            blocker.anchorMax = Vector2.one;
            blocker.sizeDelta = Vector2.zero;
            m_Blocker.GetComponent<Button>().onClick.AddListener(Hide);
            // The list keeps the template's place on the screen
            var c = new Vector3[4];
            m_Template.GetWorldCorners(c);
            m_List = Instantiate(m_Template.gameObject, root);
            m_List.name = "Dropdown List";
            var list = (RectTransform)m_List.transform;
            list.anchorMin = list.anchorMax = list.pivot = Vector2.zero;
            list.sizeDelta = c[2] - c[0];
            list.position = c[0];
            var item = m_List.GetComponentInChildren<Toggle>(true);
            for (int i = 0; i < m_Options.Count; i++)
            {
                int index = i;
                var option = Instantiate(item, item.transform.m_Parent);
                option.GetComponentInChildren<Text>(true).text = m_Options[i].text;
                option.isOn = i == m_Value;
                option.onValueChanged.AddListener(on => { value = index; Hide(); });
            }
            item.gameObject.SetActive(false);
            m_List.SetActive(true);
        }

        public void Hide()
        {
            // The list goes at once; Unity's Dropdown fades it out and destroys it only after the
            // fade.
            Destroy(m_List);
            Destroy(m_Blocker);
            m_List = m_Blocker = null;
        }

        protected override void OnDisable()
        {
            Hide();
            base.OnDisable();
        }

        internal override string DumpInfo() => m_Value < m_Options.Count ? "\"" + m_Options[m_Value].text + "\"" : null;
    }
}

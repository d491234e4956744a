// Stand-in for Unity's UI Dropdown: a list of options and the chosen index, shown in its caption;
// onValueChanged on a change. A click (or Show) opens the list as child objects "Item i: text", each
// a Toggle that chooses its option when tapped and closes the list.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] string m_Text;
            [SerializeField] Sprite m_Image;
            public OptionData() { }
            public OptionData(string text) { m_Text = text; }
            public OptionData(Sprite image) { m_Image = image; }
            public OptionData(string text, Sprite image) { m_Text = text; m_Image = image; }
            public string text { get { return m_Text; } set { m_Text = value; } }
            public Sprite image { get { return m_Image; } set { m_Image = value; } }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] Text m_CaptionText;
        [SerializeField] Image m_CaptionImage;
        [SerializeField] int m_Value;
        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();
        [NonSerialized] GameObject m_List;

        public Text captionText { get { return m_CaptionText; } set { m_CaptionText = value; RefreshShownValue(); } }
        public Image captionImage { get { return m_CaptionImage; } set { m_CaptionImage = value; RefreshShownValue(); } }
        public List<OptionData> options { get { return m_Options; } set { m_Options = value ?? new List<OptionData>(); RefreshShownValue(); } }
        public DropdownEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        /// <summary>The chosen index, kept within the options; setting it with no options, or to the same index, does nothing.</summary>
        public int value
        {
            get { return m_Value; }
            set
            {
                if (value == m_Value || m_Options.Count == 0) return;
                m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
                RefreshShownValue();
                m_OnValueChanged.Invoke(m_Value);
            }
        }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        public void RefreshShownValue()
        {
            OptionData data = m_Options.Count > 0 ? m_Options[Mathf.Clamp(m_Value, 0, m_Options.Count - 1)] : null;
            if (m_CaptionText != null) m_CaptionText.text = data != null && data.text != null ? data.text : "";
            if (m_CaptionImage != null)
            {
                m_CaptionImage.sprite = data != null ? data.image : null;
                m_CaptionImage.enabled = m_CaptionImage.sprite != null;
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) Show();
        }

        /// <summary>Opens the list below the dropdown, on top of the other UI.</summary>
        public void Show()
        {
            // No template object is used and no blocker is made, unlike Unity, so a click outside
            // the open list does not close it; only choosing an item or calling Hide does.
            if (!IsActive() || !IsInteractable() || m_List != null) return;
            RectTransform own = transform as RectTransform;
            float h = own != null && own.rect.height > 0f ? own.rect.height : 30f;
            m_List = NewChild("Dropdown List", transform);
            m_List.AddComponent<Canvas>().overrideSorting = true;
            m_List.GetComponent<Canvas>().sortingOrder = 30000;
            m_List.AddComponent<GraphicRaycaster>();
            var listRect = (RectTransform)m_List.transform;
            listRect.anchorMin = Vector2.zero; listRect.anchorMax = new Vector2(1f, 0f); listRect.pivot = new Vector2(0.5f, 1f);
            listRect.anchoredPosition = Vector2.zero;
            listRect.sizeDelta = new Vector2(0f, h * m_Options.Count);
            for (int i = 0; i < m_Options.Count; i++)
            {
                int index = i;
                GameObject item = NewChild("Item " + i + ": " + m_Options[i].text, m_List.transform);
                var itemRect = (RectTransform)item.transform;
                itemRect.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, i * h, h);
                itemRect.anchorMin = new Vector2(0f, itemRect.anchorMin.y); itemRect.anchorMax = new Vector2(1f, itemRect.anchorMax.y);
                itemRect.sizeDelta = new Vector2(0f, h);
                item.AddComponent<Image>();
                Toggle toggle = item.AddComponent<Toggle>();
                toggle.SetIsOnWithoutNotify(i == m_Value);
                toggle.onValueChanged.AddListener(on => OnSelectItem(toggle, index));
                GameObject label = NewChild("Item Label", item.transform);
                var labelRect = (RectTransform)label.transform;
                labelRect.anchorMin = Vector2.zero; labelRect.anchorMax = Vector2.one; labelRect.sizeDelta = Vector2.zero;
                label.AddComponent<Text>().text = m_Options[i].text;
            }
        }

        public void Hide()
        {
            // The list is destroyed at once, whereas Unity fades it out and destroys it after a
            // short delay.
            if (m_List != null) Destroy(m_List);
            m_List = null;
        }

        void OnSelectItem(Toggle toggle, int index)
        {
            if (!toggle.isOn) toggle.SetIsOnWithoutNotify(true);
            value = index;
            Hide();
        }

        static GameObject NewChild(string name, Transform parent)
        {
            var go = new GameObject(name);
            go.AddComponent<RectTransform>();
            go.transform.SetParent(parent, false);
            return go;
        }

        protected override void Start() { RefreshShownValue(); }
    }
}

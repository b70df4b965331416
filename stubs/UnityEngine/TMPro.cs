// Stand-in for TextMeshPro (TMPro): own code, written from the game's calls; data only: text is kept, not drawn.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        const float FontSize = 36f;
        [SerializeField] string m_text = "";
        public string text { get => m_text; set => m_text = value ?? ""; }
        /// <summary>No glyphs are laid out: each character counts half the font size wide, from the rect's left edge.</summary>
        public Bounds bounds
        {
            get
            {
                float width = m_text.Length * FontSize * 0.5f, left = rectTransform != null ? rectTransform.rect.x : 0f;
                return new Bounds(new Vector3(left + width * 0.5f, 0f), new Vector3(width, m_text.Length > 0 ? FontSize : 0f));
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text { }
    public class TextMeshPro : TMP_Text { }

    public class TMP_InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [SerializeField] string m_Text = "";
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent(), m_OnSubmit = new SubmitEvent();
        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }
        public SubmitEvent onSubmit { get => m_OnSubmit; set => m_OnSubmit = value; }
        public string text
        {
            get => m_Text;
            set
            {
                string v = value ?? "";
                if (v == m_Text) return;
                m_Text = v;
                m_OnValueChanged.Invoke(v);
            }
        }
    }
}

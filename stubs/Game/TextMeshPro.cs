// Stand-in for TextMeshPro (TMPro): text components that hold their text and font sizes, input
// fields and dropdowns, written from how the plugin calls them. Rendering only records the size the
// text was drawn at.
using System.Collections.Generic;
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        float m_fontSize = 36;
        float m_fontSizeBase = 36;
        float m_fontSizeMin = 18;
        float m_fontSizeMax = 72;

        public virtual string text { get; set; } = "";

        public float fontSize
        {
            get => m_fontSize;
            set { m_fontSize = value; m_fontSizeBase = value; }
        }

        /// <summary>
        /// The size the last mesh was generated at.
        /// </summary>
        public float renderedFontSize { get; protected set; }

        public void ForceMeshUpdate() { GenerateTextMesh(); }

        protected virtual void GenerateTextMesh() { renderedFontSize = text.Length == 0 ? 0 : m_fontSize; }

        public float GetPreferredWidth() { float size = m_fontSize; return CalculatePreferredValues(ref size, 0); }

        /// <summary>
        /// A rough width: half an em a character at the given size.
        /// </summary>
        protected virtual float CalculatePreferredValues(ref float fontSize, float marginWidth)
        {
            return (text ?? "").Length * fontSize * 0.5f + marginWidth;
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
        protected override void GenerateTextMesh() { base.GenerateTextMesh(); }
    }

    public class TextMeshPro : TMP_Text
    {
        protected override void GenerateTextMesh() { base.GenerateTextMesh(); }
    }

    public static class TMP_Settings
    {
        public static bool matchMaterialPreset
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get => true;
        }
    }

    public class TMP_InputField : MonoBehaviour
    {
        public TMP_Text textComponent;
        public bool isFocused;
        public bool readOnly;
        public int selectionStringAnchorPosition;

        /// <summary>
        /// What the input method is composing, not yet committed to the text.
        /// </summary>
        public string composition = "";

        string _text = "";

        public string text
        {
            get => _text;
            set { _text = value ?? ""; if (textComponent != null) textComponent.text = _text; }
        }

        protected string compositionString => composition;
    }

    public class TMP_Dropdown : MonoBehaviour
    {
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }

        public List<OptionData> options = new List<OptionData>();
        public TMP_Text captionText;
        public int value;

        public void RefreshShownValue()
        {
            if (captionText != null && value < options.Count) captionText.text = options[value].text;
        }
    }
}

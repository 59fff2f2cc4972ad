// Stand-in for TextMesh Pro: text components that store their text and estimate their size from it.
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        string m_text = "";

        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public float fontSize { get; set; } = 36f;
        public float alpha { get => color.a; set { var c = color; c.a = value; color = c; } }

        public void SetText(string text) => this.text = text;
        public void SetText(StringBuilder text) => this.text = text.ToString();

        // Half the font size per character wide, one font size tall.
        public Vector2 GetPreferredValues() => new Vector2(0.5f * fontSize * m_text.Length, fontSize);
    }

    public class TextMeshPro : TMP_Text { }

    public class TextMeshProUGUI : TMP_Text { }
}

// Stand-in for TextMeshPro (TMPro): text components that hold their text and size; there is no mesh.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        string m_text = "";
        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public float fontSize { get; set; } = 36f;
        // An estimate: half the font size per character.
        public float preferredWidth => text.Length * fontSize * 0.5f;
        public float alpha { get => color.a; set { var c = color; c.a = value; color = c; } }
        public void ForceMeshUpdate() { }
    }

    public class TextMeshProUGUI : TMP_Text { }
}

// Stand-in for TextMesh Pro's text components (plain text state).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
        public virtual Vector4 margin { get; set; }
        public float alpha { get => color.a; set { var c = color; c.a = value; color = c; } }
    }
    public class TextMeshProUGUI : TMP_Text { }
}

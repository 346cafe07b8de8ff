// Stand-in for TextMeshPro: the text component and font asset hold what the plugin sets on them.
// Nothing is drawn.
using UnityEngine;

namespace TMPro
{
    public enum TextOverflowModes { Overflow }

    public enum TextAlignmentOptions { BottomLeft }

    public class TMP_FontAsset : Object
    {
        public Material material { get; set; }
    }

    public class TextMeshProUGUI : MonoBehaviour
    {
        public TMP_FontAsset font { get; set; }
        public Material fontMaterial { get; set; }
        public TextOverflowModes overflowMode { get; set; }
        public TextAlignmentOptions alignment { get; set; }
        public RectTransform rectTransform { get; } = new RectTransform();
        public string text { get; set; }
        public float fontSize { get; set; }
        public Color color { get; set; }
    }
}

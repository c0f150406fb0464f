// Stand-in for TextMeshPro's TextMeshProUGUI (TMPro): UI text with its string and color (from Graphic); nothing is drawn.
namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text = "";
    }
}

// Stand-in for Unity's UI Graphic (UnityEngine.UI): the shared base of Image, Text and TextMeshProUGUI (tint color, RectTransform).
namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform => transform as RectTransform;
    }
}

// Stand-in for Unity's legacy UI Text (UnityEngine.UI): holds the shown string; nothing is drawn.
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        public string text = "";
    }
}

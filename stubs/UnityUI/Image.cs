// Stand-in for Unity's UI Image (UnityEngine.UI): shown sprite and the fill amount (0..1) of a filled image; nothing is drawn.
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        public enum OriginHorizontal { Left, Right }

        public Sprite sprite;
        public int fillOrigin;
        [SerializeField] private float m_FillAmount = 1f;

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }
    }
}

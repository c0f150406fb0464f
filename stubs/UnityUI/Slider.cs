// Stand-in for Unity's UI Slider (UnityEngine.UI): a value kept between 0 and 1 that raises onValueChanged when it changes.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : MonoBehaviour
    {
        [SerializeField] private float m_Value;
        private UnityEvent<float> m_OnValueChanged;

        public UnityEvent<float> onValueChanged => m_OnValueChanged ??= new UnityEvent<float>();

        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp01(value);
                if (v == m_Value)
                {
                    return;
                }
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}

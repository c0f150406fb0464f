// Stand-in for Unity's UI Button (UnityEngine.UI): onClick listeners and the interactable rule the host's touches follow.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public bool interactable = true;
        private UnityEvent m_OnClick;

        // Listeners added at run time belong to this button only (not copied by Instantiate).
        public UnityEvent onClick => m_OnClick ??= new UnityEvent();

        // Clickable: interactable, enabled, active in the hierarchy, and no CanvasGroup on it or above it blocks interaction.
        public bool IsInteractable()
        {
            if (!interactable || !enabled || !gameObject.activeInHierarchy)
            {
                return false;
            }
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.interactable)
                {
                    return false;
                }
            }
            return true;
        }
    }
}

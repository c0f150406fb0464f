// Stand-in for Unity's CanvasGroup (UnityEngine): group alpha, interactable and blocksRaycasts for a UI subtree.
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
}

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

/// <summary>
/// Popup using PopupBase unchanged, so ShowPopup only stores the callback without animating.
/// </summary>
public class ShareOnSocialPopup : PopupBase
{

}

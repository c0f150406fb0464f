/*
 * When the required Button is clicked, calls PlayerSavedData.EraseData and then quits the
 * application.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Guarantees that the GetComponent&lt;Button&gt; calls in OnEnable and OnDisable find a Button.
/// </summary>
[RequireComponent(typeof(Button))]
public class EraseData : MonoBehaviour
{
    // Use this for initialization
    void OnEnable()
    {
        GetComponent<Button>().onClick.AddListener(OnClick);
    }

    private void OnDisable()
    {
        GetComponent<Button>().onClick.RemoveListener(OnClick);
    }

    private void OnClick()
    {
        PlayerSavedData.EraseData();
        Application.Quit();
    }
}

/*
 * Header widgets that show player values from PlayerSavedData in TextMeshPro labels, through the
 * fields shared in UIValueBase. UICoins snaps to the loaded coin count and then counts toward each
 * new total over three seconds. UIName writes the player name on load and on rename. Load events
 * are subscribed from Awake to OnDestroy, so they arrive even while a widget is disabled; change
 * events are heard only while it is enabled.
 */
using UnityEngine;
using DG.Tweening;

public class UICoins : UIValueBase
{
    int currentCoins;
    Tween currentTween;

    private void Awake()
    {

        PlayerSavedData.OnPlayerDataLoadComplete += OnDataLoaded;
    }

    private void OnDestroy()
    {

        PlayerSavedData.OnPlayerDataLoadComplete -= OnDataLoaded;
    }

    private void OnEnable()
    {

        PlayerSavedData.OnCoinsAdd += Animate;
        PlayerSavedData.OnCoinsRemove += Animate;
    }

    private void OnDisable()
    {

        PlayerSavedData.OnCoinsAdd -= Animate;
        PlayerSavedData.OnCoinsRemove -= Animate;

    }

    public override void Animate()
    {

        // Killing the running tween makes the new count start from the value on screen: a count
        // stopped at 130 on its way to 200 resumes from 130.
        if (currentTween != null)
        {

            currentTween.Kill();
        }

        currentTween = DOTween.To(() => currentCoins, x => currentCoins = x, PlayerSavedData.Instance.currentPlayerData.coinAmmount, 3f).OnUpdate(() => targetText.text = currentCoins.ToString()).Play();
    }

    private void OnDataLoaded(PlayerData playerData)
    {

        currentCoins = playerData.coinAmmount;
        targetText.text = currentCoins.ToString();
    }

    [ContextMenu("AddCoins")]
    public void AddCoins()
    {

        // Adds 30 through PlayerSavedData and tweens to the total it returns.
        int newCoinAmount = PlayerSavedData.AddCoins(30);

        if (currentTween != null)
        {

            currentTween.Kill();
        }

        currentTween = DOTween.To(() => currentCoins, x => currentCoins = x, newCoinAmount, 3f).OnUpdate(() => targetText.text = currentCoins.ToString()).Play();
    }
}

public class UIEnergy : UIValueBase
{
    public override void Animate()
    {

    }
}

public class UIName : UIValueBase
{
    private void Awake()
    {

        PlayerSavedData.OnPlayerDataLoadComplete += ChangeName;
    }

    private void OnDestroy()
    {

        PlayerSavedData.OnPlayerDataLoadComplete -= ChangeName;
    }

    private void OnEnable()
    {

        PlayerSavedData.OnNameChanged += ChangeName;
    }

    private void OnDisable()
    {

        PlayerSavedData.OnNameChanged -= ChangeName;
    }

    private void ChangeName(PlayerData playerData)
    {

        targetText.text = playerData.playerName;
    }
    /// <summary>
    /// Overload for the rename event, which passes only the new name.
    /// </summary>
    private void ChangeName(string value)
    {

        targetText.text = value;
    }

    public override void Animate()
    {


    }
}

public abstract class UIValueBase : MonoBehaviour
{

    public UnityEngine.UI.Image targetImage;
    public TMPro.TextMeshProUGUI targetText;

    public virtual void ChangeValue(int amount)
    {

        targetText.text = amount.ToString();
    }

    public abstract void Animate();
}

using UnityEngine;

/// <summary>
/// The player's settings, saved in PlayerPrefs. Music off is a paused AudioListener, which the ads
/// leave paused when they resume the game.
/// </summary>
public class SettingsController : MonoSingleton<SettingsController>
{
    public bool Ads { get { return PlayerPrefs.GetInt("Ads", 1) == 1; } }

    protected override void Awake()
    {
        base.Awake();
        AudioListener.pause = PlayerPrefs.GetInt("Music", 1) == 0;
    }

    private void OnEnable()
    {
        IAPController.OnIAPPurchase += NoAdsPurchase;
    }

    private void OnDisable()
    {
        IAPController.OnIAPPurchase -= NoAdsPurchase;
    }

    public void ToggleMusic()
    {
        bool music = PlayerPrefs.GetInt("Music", 1) == 0;
        PlayerPrefs.SetInt("Music", music ? 1 : 0);
        AudioListener.pause = !music;
    }

    private void NoAdsPurchase(string id)
    {
        PlayerPrefs.SetInt("Ads", 0);
    }
}

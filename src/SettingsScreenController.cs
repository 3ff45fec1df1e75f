/*
 * Settings menu screen. Awake reads the saved "Music" preference into a local flag and picks the
 * toggle button's sprite from it. ButtonMusic flips that flag, updates the sprite and forwards the
 * toggle to SettingsController. The other buttons hand off to the IAP or game services singletons,
 * or go back to the title screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsScreenController : MenuController
{
    [SerializeField] Button _toggleMusicButton;
    [SerializeField] Sprite _musicOnSprite;
    [SerializeField] Sprite _musicOffSprite;

    /// <summary>
    /// Read from PlayerPrefs only in Awake; after that it changes only through ButtonMusic.
    /// </summary>
    bool _music;

    protected override void Awake()
    {
        base.Awake();

        // Music defaults to on when no preference has been saved yet.
        _music = PlayerPrefs.GetInt("Music", 1) == 1;

        if (_music)
        {
            _toggleMusicButton.image.sprite = _musicOnSprite;
        }
        else
        {
            _toggleMusicButton.image.sprite = _musicOffSprite;
        }
    }

    void ConfigureMusic()
    {

        if (_music)
        {
            _toggleMusicButton.image.sprite = _musicOnSprite;
        }
        else
        {
            _toggleMusicButton.image.sprite = _musicOffSprite;
        }

        // The sprite follows the local flag while SettingsController toggles its own state, so the
        // two must stay in step.
        MonoSingleton<SettingsController>.Instance.ToggleMusic();
    }

    #region Button Callbacks
    public void ButtonBack()
    {
        // The title transition is passed to Disable as a callback instead of being called
        // directly.
        Disable(() =>
        {
            MonoSingleton<CanvasController>.Instance.TransitionToTitleScreen();
        });
    }

    public void ButtonRestoreIAP()
    {
        MonoSingleton<IAPController>.Instance.RestorePurchases();
    }

    public void ButtonLeaderboard()
    {
        MonoSingleton<GameServicesController>.Instance.ShowLeaderboard();
    }

    public void ButtonMusic()
    {
        // Flipped before ConfigureMusic runs, so the sprite shows the new state.
        _music = !_music;
        ConfigureMusic();
    }

    public void ButtonRemoveAds()
    {
        MonoSingleton<IAPController>.Instance.BuyItem(MonoSingleton<IAPController>.Instance.GetProduct("removeadsslopey"));
    }
    #endregion
}

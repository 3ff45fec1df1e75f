/*
 * Runs the game-over screen. On each enable it reports a completed progression to GameAnalytics,
 * fills the score, highscore, diamond and max-speed labels, and decides whether to offer a revive.
 * The revive offer counts down in Update and falls back to the post-revive panel when time runs
 * out. A revive goes through a rewarded video: the reward event sets a flag, and the close event,
 * if the flag is set, hides this menu and asks CanvasController to resume the game. Restart can
 * come from a button or from BallController's start request, and is guarded so it fires once per
 * showing.
 */
using GameAnalyticsSDK;
using System;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;

public class GameOverScreenController : MenuController
{

    #region Variables
    [SerializeField] int _reviveSeconds;

    [SerializeField] Text _scoreLabel;
    [SerializeField] Text _highscoreLabel;
    [SerializeField] Text _diamondsLabel;
    [SerializeField] Text _maxSpeedLabel;
    [SerializeField] Text _reviveCounterLabel;

    [SerializeField] GameObject _reviveButton;
    [SerializeField] GameObject _newHighscoreImage;
    [SerializeField] GameObject _highscorePS;
    [SerializeField] GameObject _unlockNotice;
    [SerializeField] HorizontalMovement _instructions;
    [SerializeField] GameObject _unlockImage;
    [SerializeField] Wiggle _wiggleScript;
    [SerializeField] GameObject _preGameOver;
    [SerializeField] GameObject _postRevive;

    float _currentTimer;
    GameObject _particleEffect;
    bool _restarting;
    bool _unseenUnlockedStuff;
    private bool _gotRewardFromAd = false;
    #endregion

    private void Start()
    {
        // These are subscribed once in Start rather than in OnEnable, so the ad handlers stay
        // attached across every showing of this screen.
        MonoSingleton<GoogleMobileAdsController>.Instance.RV.OnAdClosed += OnRewardedVideoClosed;
        MonoSingleton<GoogleMobileAdsController>.Instance.RV.OnAdRewarded += OnRewardReceived;
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, "game", MonoSingleton<ScoreController>.Instance.CurrentScore);

        // The timer is reset on every enable, so each game over gets the full revive window.
        _currentTimer = _reviveSeconds;
        _reviveCounterLabel.text = _reviveSeconds.ToString();

        // A revive is offered only when the game still allows one and a rewarded video is already
        // loaded.
        var reviveAvailable = MonoSingleton<GameController>.Instance.ReviveAvailable && MonoSingleton<GoogleMobileAdsController>.Instance.RV.IsLoaded();
        if (reviveAvailable)
        {
            _preGameOver.SetActive(true);
            _postRevive.SetActive(false);
        }
        else
        {
            _preGameOver.SetActive(false);
            _postRevive.SetActive(true);
        }

        Invoke("AnimateInstructions", 0.5f);

        _scoreLabel.text = MonoSingleton<ScoreController>.Instance.CurrentScore.ToString();
        _highscoreLabel.text = MonoSingleton<PersistenceEngine>.Instance.HighScore.ToString();

        _diamondsLabel.text = MonoSingleton<PersistenceEngine>.Instance.Diamonds.ToString();
        // MaxSpeed is shown times ten and rounded to a whole number; for example 3.47 becomes
        // "35".
        _maxSpeedLabel.text = (MonoSingleton<PersistenceEngine>.Instance.MaxSpeed * 10f).ToString("0");

        if (MonoSingleton<ScoreController>.Instance.Highscore)
        {
            _newHighscoreImage.SetActive(true);

            Camera c = Camera.main;
            // The particle effect is placed at the bottom edge of the orthographic camera's view,
            // which lies orthographicSize below the camera position.
            Vector3 worldBottom = c.transform.position - Vector3.up * c.orthographicSize;
            _particleEffect = SimplePool.Spawn(_highscorePS, worldBottom, _highscorePS.transform.rotation);
        }
        else
        {
            _newHighscoreImage.SetActive(false);
        }

        if (MonoSingleton<AchievementsController>.Instance.HasUnlocked)
        {
            _unlockImage.SetActive(true);
            // _unseenUnlockedStuff is not cleared here, so the notice keeps wiggling on later game
            // overs until ButtonThemes clears it.
            _unseenUnlockedStuff = true;
        }
        else
        {
            _unlockImage.SetActive(false);
        }

        if (_unseenUnlockedStuff)
        {
            _unlockNotice.SetActive(true);
            _wiggleScript.StartWiggle();
        }
        else
        {
            _unlockNotice.SetActive(false);
            _wiggleScript.StopWiggle();
        }


        // Subscribed here and removed in OnDisable, so BallController's start request restarts the
        // game only while this screen is active.
        BallController.OnRequestGameStart += ButtonRestart;

        _restarting = false;
    }

    private void OnDisable()
    {
        if (_particleEffect != null)
        {
            SimplePool.Despawn(_particleEffect);
        }

        BallController.OnRequestGameStart -= ButtonRestart;
    }

    private void Update()
    {
        _currentTimer -= Time.deltaTime;

        // The label counts down from _reviveSeconds to 1. With 5 seconds it shows 5 at 4.9 and 3
        // at 2.3, and it still shows 1 at -0.5 because the cast truncates toward zero. The panels
        // swap only once the timer drops below -1.
        if (_currentTimer + 1 > 0)
        {
            _reviveCounterLabel.text = (((int)_currentTimer) + 1).ToString();
        }
        else
        {
            _preGameOver.SetActive(false);
            _postRevive.SetActive(true);
        }
    }

    void AnimateInstructions()
    {
        _instructions.enabled = true;
    }

    void FinishedSharing(eShareResult _result)
    {
        Debug.Log("Finished sharing");
        Debug.Log("Share Result = " + _result);
    }

    #region Button Callbacks
    public void ButtonRevive()
    {
        MonoSingleton<GoogleMobileAdsController>.Instance.ShowRewardedVideo();
    }

    public void OnRewardReceived(object sender, EventArgs args)
    {
        this._gotRewardFromAd = true;
    }

    /// <summary>
    /// The flag set by OnRewardReceived separates a rewarded close from a skipped one; a close
    /// without a reward leaves the screen as it is.
    /// </summary>
    public void OnRewardedVideoClosed(object sender, EventArgs args)
    {
        if (_gotRewardFromAd)
        {
            _gotRewardFromAd = false;
            Disable(() =>
            {
                MonoSingleton<CanvasController>.Instance.TransitionToRevivedGame();
            });
        }
    }

    public void ButtonRate()
    {
        NPBinding.Utility.RateMyApp.AskForReviewNow();
    }

    public void ButtonShare()
    {
        ShareSheet _shareSheet = new ShareSheet();
        _shareSheet.Text = MonoSingleton<ScoreController>.Instance.CurrentScore.ToString() + " in #Slopey. My highscore is " + MonoSingleton<PersistenceEngine>.Instance.HighScore.ToString();
        _shareSheet.AttachScreenShot();

        NPBinding.UI.SetPopoverPointAtLastTouchPosition();
        NPBinding.Sharing.ShowView(_shareSheet, FinishedSharing);
    }

    public void ButtonSettings()
    {
        Disable(() =>
        {
            MonoSingleton<CanvasController>.Instance.TransitionToSettingsScreen();
        });
    }

    public void ButtonThemes()
    {
        _unseenUnlockedStuff = false;
        Disable(() =>
        {
            MonoSingleton<CanvasController>.Instance.TransitionToThemesScreen();
        });
    }

    public void ButtonMissions()
    {
        MonoSingleton<GameServicesController>.Instance.ShowLeaderboard();
    }

    public void ButtonRestart()
    {
        // _restarting blocks a second restart while the hide runs, for instance when a button
        // press and a BallController request arrive together; OnEnable clears it again.
        if (!_restarting)
        {
            _restarting = true;

            Disable(() =>
            {
                MonoSingleton<CanvasController>.Instance.TransitionToGame();
            });
        }
    }
    #endregion
}

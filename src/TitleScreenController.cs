/*
 * Drives the title screen. Each enable fills the high score, diamond and max-speed labels, starts
 * the instructions animation after half a second, and listens for BallController's start request.
 * Starting the game asks CanvasController for the delayed transition, shrinks the title and
 * highscore elements, and deactivates this screen once the pop-out sequence completes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TitleScreenController : MenuController
{

    [SerializeField] Image _title;
    [SerializeField] Text _highscore;
    [SerializeField] Text _diamonds;
    [SerializeField] Text _maxSpeed;
    [SerializeField] Image _highscoreIcon;
    [SerializeField] HorizontalMovement _instructions;

    protected override void OnEnable()
    {
        base.OnEnable();

        _highscore.text = MonoSingleton<PersistenceEngine>.Instance.HighScore.ToString();

        _diamonds.text = MonoSingleton<PersistenceEngine>.Instance.Diamonds.ToString();

        _maxSpeed.text = (MonoSingleton<PersistenceEngine>.Instance.MaxSpeed * 10f).ToString("0");

        Invoke("AnimateInstructions", 0.5f);

        // Removed again in OnDisable, so a start request is acted on only while this screen is
        // active.
        BallController.OnRequestGameStart += ButtonStart;
    }

    private void OnDisable()
    {
        BallController.OnRequestGameStart -= ButtonStart;
    }

    void AnimateInstructions()
    {
        _instructions.enabled = true;
    }

    #region Button Callbacks
    public void ButtonSettings()
    {
        Disable(() =>
        {
            MonoSingleton<CanvasController>.Instance.TransitionToSettingsScreen();
        });
    }

    public void ButtonThemes()
    {
        Disable(() =>
        {
            MonoSingleton<CanvasController>.Instance.TransitionToThemesScreen();
        });
    }

    public void ButtonStart()
    {
        MonoSingleton<CanvasController>.Instance.TransitionToGameDelayed();

        // These are set to zero scale at once, before the pop-out sequence begins.
        _highscoreIcon.transform.localScale = Vector3.zero;
        _title.transform.localScale = Vector3.zero;
        _highscore.transform.localScale = Vector3.zero;

        var seq = PopOutUI(0f);
        seq.OnComplete(() =>
        {
            // The screen is deactivated only after the sequence ends, which runs OnDisable and
            // drops the start-request subscription.
            gameObject.SetActive(false);
        });
    }

    public void ButtonMissions()
    {
        MonoSingleton<GameServicesController>.Instance.ShowLeaderboard();
    }
    #endregion
}

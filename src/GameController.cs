/*
 * Runs each round: start, loss by crash or fall, a single revive and reset, and announces each
 * through static events that other controllers subscribe to. StartGame resets only from the second
 * round on, and ResetGame raises OnReset and restores the revive, the colour switchers and the
 * ball. Crashes and falls both pass through GameOver, which raises OnLose only while a round is
 * playing and fades the music out. A fall also darkens a panel and moves the ball back to the last
 * platform start or the starting point, and the panel clears again only if a revive remains.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using GameAnalyticsSDK;
using Facebook.Unity;

public class GameController : MonoSingleton<GameController>
{
    public delegate void GameEvent();
    public static event GameEvent OnReset;
    public static event GameEvent OnStart;
    public static event GameEvent OnLose;
    public static event GameEvent OnRevive;

    [SerializeField] private Transform _ballStartingPosition;
    [HideInInspector] public GameObject Ball;

    [Space(10)][Header("Audio")]
    [SerializeField] private AudioSource _audioSource;
    [SerializeField] private AudioClip _crashSFX;
    [SerializeField] private AudioClip _soundtrack;

    [SerializeField] private Image _fadeOutPanel;
    [SerializeField] private float _fadeOutTime = 0.3f;

    /// <summary>
    /// _pristine stays true until the first StartGame, so the first round skips ResetGame, and
    /// _reviveAvailable allows one revive until ResetGame sets it again.
    /// </summary>
    private bool _playing, _pristine = true, _reviveAvailable = true;
    private bool _shouldFadeIn;

    public bool Playing { get { return _playing; } }
    public bool ReviveAvailable { get { return _reviveAvailable; } }

    protected override void Awake()
    {
        base.Awake();
        Application.targetFrameRate = 60;
    }

    private void OnEnable()
    {
        BallController.OnCrash += BallCrash;
        BallController.OnFall += BallFall;
    }

    private void OnDisable()
    {
        BallController.OnCrash -= BallCrash;
        BallController.OnFall -= BallFall;
    }

    public void StartGame()
    {
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, "game");

        if (!_pristine)
        {
            ResetGame();
        }

        _pristine = false;

        _playing = true;
        Ball.GetComponent<BallController>().GameReset();

        if (OnStart != null)
        {
            OnStart();
        }

        _audioSource.clip = _soundtrack;
        _audioSource.volume = 1f;
        _audioSource.Play();
    }

    public void Revive()
    {
        _playing = true;
        _reviveAvailable = false;

        Ball.SetActive(true);
        BallController ballController = Ball.GetComponent<BallController>();

        // The zero vector is treated as "no platform recorded yet"; otherwise the ball goes half a
        // unit past that platform's start in z.
        if (ballController.LastPlatformStartPosition != default(Vector3))
        {
            Ball.transform.position = ballController.LastPlatformStartPosition + new Vector3(0, 0, 0.5f);

            ballController.LastPlatform.GetComponent<PlatformController>().EnableSpeedBooster();
        }
        else
        {
            Ball.transform.position = _ballStartingPosition.position;
        }

        ballController.GameReset();
        ballController.StopAndBlink();

        MonoSingleton<ScoreController>.Instance.GameStart();

        if (OnRevive != null)
        {
            OnRevive();
        }

        _audioSource.clip = _soundtrack;
        _audioSource.volume = 1f;
        _audioSource.Play();
    }

    private void BallCrash()
    {
        GameOver(true);
        _audioSource.PlayOneShot( _crashSFX );
    }

    private void BallFall()
    {
        GameOver(false);

        BallController ball = Ball.GetComponent<BallController>();

        Sequence seq = DOTween.Sequence();
        // The ball is moved inside the fade's completion, so the jump happens while the panel is
        // fully opaque.
        seq.Append(_fadeOutPanel.DOFade(1f, _fadeOutTime).OnComplete(() =>
        {
            ball.ResetRigidbody();
            if (ball.LastPlatformStartPosition != default(Vector3))
            {
                Ball.transform.position = ball.LastPlatformStartPosition + new Vector3(0, 0, 0.5f);

                ball.LastPlatform.GetComponent<PlatformController>().EnableSpeedBooster();
            }
            else
            {
                Ball.transform.position = _ballStartingPosition.position;
            }
        }));

        // With a revive left the panel fades straight back in the same sequence; otherwise it
        // stays dark and _shouldFadeIn lets ResetGame clear it.
        if (_reviveAvailable)
        {
            seq.Append(_fadeOutPanel.DOFade(0f, _fadeOutTime));
        }
        else
        {
            _shouldFadeIn = true;
        }
    }

    /// <summary>
    /// Crashes pass true to hide the ball, while falls keep it active so it can be repositioned
    /// under the panel.
    /// </summary>
    private void GameOver(bool disableBall = false)
    {
        if (_playing)
        {
            _playing = false;
            if (disableBall) Ball.SetActive(false);

            if (OnLose != null)
            {
                OnLose();
            }

            MonoSingleton<CanvasController>.Instance.TransitionToGameOverScreen();
        }

        // The music fade runs on every call, and if Revive or StartGame set _playing during the
        // one-second fade, the soundtrack is started again after the stop.
        _audioSource.DOFade(0f, 1f).OnComplete( () => 
        { 
            _audioSource.Stop();

            if (_playing)
            {
                _audioSource.clip = _soundtrack;
                _audioSource.volume = 1;
                _audioSource.Play();
            }
        });
    }

    /// <summary>
    /// OnReset is raised before the ball is placed, so the level rebuilds first, and both switchers
    /// must sit on this same GameObject.
    /// </summary>
    private void ResetGame()
    {
        //Reset the board/platforms
        if (_shouldFadeIn)
        {
            _shouldFadeIn = false;
            _fadeOutPanel.DOFade(0, 0.1f);
        }

        if (OnReset != null)
        {
            OnReset();
        }

        _reviveAvailable = true;

        GetComponent<GradientSwitcher>().BackToFirst();
        GetComponent<BGColorAndFogSwitcher>().BackToFirst();

        Ball.transform.position = _ballStartingPosition.position;
        Ball.SetActive(true);
    }
}

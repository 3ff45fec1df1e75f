using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;

/// <summary>
/// The score is the distance the ball has come along z since the run began. A new best is saved
/// and reported to the leaderboard when the run is lost.
/// </summary>
public class ScoreController : MonoSingleton<ScoreController>
{
    [SerializeField] private Text _scoreLabel;

    private int _currentScore;
    private float _startZ;
    private bool _counting, _highscore;

    public int CurrentScore { get { return _currentScore; } }
    public bool Highscore { get { return _highscore; } }

    private void OnEnable()
    {
        GameController.OnStart += NewRun;
        GameController.OnLose += GameOver;
    }

    private void OnDisable()
    {
        GameController.OnStart -= NewRun;
        GameController.OnLose -= GameOver;
    }

    /// <summary>
    /// Counting goes on from the score so far, as after a revive.
    /// </summary>
    public void GameStart()
    {
        _counting = true;
    }

    private void NewRun()
    {
        _currentScore = 0;
        _highscore = false;
        _startZ = MonoSingleton<GameController>.Instance.Ball.transform.position.z;
        GameStart();
    }

    private void Update()
    {
        if (!_counting) return;

        // Going back, as a revive does, never lowers the score.
        int distance = (int)(MonoSingleton<GameController>.Instance.Ball.transform.position.z - _startZ);
        if (distance > _currentScore)
        {
            _currentScore = distance;
        }
        _scoreLabel.text = _currentScore.ToString();
    }

    private void GameOver()
    {
        _counting = false;

        PersistenceEngine persistence = MonoSingleton<PersistenceEngine>.Instance;
        if (_currentScore > persistence.HighScore)
        {
            persistence.HighScore = _currentScore;
            _highscore = true;

            NPBinding.GameServices.ReportScoreWithGlobalID(MonoSingleton<GameServicesController>.Instance.LeaderboardID, _currentScore, (bool _success, string _error) =>
            {
            });
        }
    }
}

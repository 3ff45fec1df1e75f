using UnityEngine;

/// <summary>
/// Each achievement is a score goal; a lost run that reaches it unlocks the theme whose
/// AchievementID it is.
/// </summary>
public class AchievementsController : MonoSingleton<AchievementsController>
{
    [System.Serializable]
    public class Achievement
    {
        public string ID;
        public int ScoreGoal;
    }

    [SerializeField] private Achievement[] _achievements;

    private bool _hasUnlocked;

    /// <summary>
    /// The run just lost unlocked a theme.
    /// </summary>
    public bool HasUnlocked { get { return _hasUnlocked; } }

    private void OnEnable()
    {
        GameController.OnLose += GameOver;
    }

    private void OnDisable()
    {
        GameController.OnLose -= GameOver;
    }

    private void GameOver()
    {
        _hasUnlocked = false;

        PersistenceEngine persistence = MonoSingleton<PersistenceEngine>.Instance;
        int score = MonoSingleton<ScoreController>.Instance.CurrentScore;

        foreach (StoreItemData item in persistence.StoreItems.Values)
        {
            foreach (Achievement achievement in _achievements)
            {
                if (item.Locked && item.AchievementID == achievement.ID && score >= achievement.ScoreGoal)
                {
                    persistence.StoreItemUnlock(achievement.ID);
                    _hasUnlocked = true;
                }
            }
        }
    }
}

// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK), an analytics service that can't be had
// here: each event is logged and sent nowhere.
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus
    {
        Undefined,
        Start,
        Complete,
        Fail
    }

    public static class GameAnalytics
    {
        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01)
        {
            Debug.Log("Analytics: " + progressionStatus + " " + progression01);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, int score)
        {
            Debug.Log("Analytics: " + progressionStatus + " " + progression01 + " score " + score);
        }
    }
}

/*
 * Signs the local player in to the platform game services when the singleton wakes, and opens the
 * all-time leaderboard for the inspector-set ID on request.
 */
using UnityEngine;
using VoxelBusters.NativePlugins;
using VoxelBusters.Utility;

public class GameServicesController : MonoSingleton<GameServicesController>
{
    [SerializeField] string _leaderboardID;

    public string LeaderboardID => _leaderboardID;

    protected override void Awake()
    {
        base.Awake();
        NPBinding.GameServices.LocalUser.Authenticate((bool _success, string _error) =>
        {
        } );
    }

    public void ShowLeaderboard()
    {
        // The leaderboard ID is the serialized field, so it must be set in the inspector.
        NPBinding.GameServices.ShowLeaderboardUIWithGlobalID(_leaderboardID, eLeaderboardTimeScope.ALL_TIME, (_error) =>
        {
        });
    }
}

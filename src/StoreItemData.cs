/// <summary>
/// The saved state of a store item.
/// </summary>
public class StoreItemData
{
    public string AchievementID;
    public bool Locked;
}

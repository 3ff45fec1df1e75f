using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's saved state, kept in PlayerPrefs: best score, diamonds, top speed, the themes and
/// the daily chest's date.
/// </summary>
public class PersistenceEngine : MonoSingleton<PersistenceEngine>
{
    // The first theme is the one the game starts with, unlocked and chosen.
    [SerializeField] private StoreItem[] _storeItems;

    public int HighScore
    {
        get { return PlayerPrefs.GetInt("HighScore", 0); }
        set { PlayerPrefs.SetInt("HighScore", value); }
    }

    public int Diamonds
    {
        get { return PlayerPrefs.GetInt("Diamonds", 0); }
        set { PlayerPrefs.SetInt("Diamonds", value); }
    }

    public float MaxSpeed
    {
        get { return PlayerPrefs.GetFloat("MaxSpeed", 0f); }
        set { PlayerPrefs.SetFloat("MaxSpeed", value); }
    }

    public string ChosenTheme
    {
        get { return PlayerPrefs.GetString("ChosenTheme", _storeItems[0].Name); }
        set { PlayerPrefs.SetString("ChosenTheme", value); }
    }

    /// <summary>
    /// Before any claim this is the earliest date there is, so the first chest is open.
    /// </summary>
    public DateTime FreeRewardUnlockDate
    {
        get { return new DateTime(long.Parse(PlayerPrefs.GetString("FreeRewardUnlockDate", "0"))); }
        set { PlayerPrefs.SetString("FreeRewardUnlockDate", value.Ticks.ToString()); }
    }

    /// <summary>
    /// Every theme of the game by Name, read afresh from the saved state.
    /// </summary>
    public Dictionary<string, StoreItemData> StoreItems
    {
        get
        {
            Dictionary<string, StoreItemData> items = new Dictionary<string, StoreItemData>();
            for (int i = 0; i < _storeItems.Length; i++)
            {
                items[_storeItems[i].Name] = new StoreItemData
                {
                    AchievementID = _storeItems[i].AchievementID,
                    Locked = i > 0 && PlayerPrefs.GetInt("Unlocked" + _storeItems[i].Name, 0) == 0
                };
            }
            return items;
        }
    }

    public void StoreItemUnlock(string achievementId)
    {
        foreach (KeyValuePair<string, StoreItemData> item in StoreItems)
        {
            if (item.Value.AchievementID == achievementId)
            {
                PlayerPrefs.SetInt("Unlocked" + item.Key, 1);
            }
        }
    }
}

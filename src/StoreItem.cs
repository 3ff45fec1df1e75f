using UnityEngine;

/// <summary>
/// A theme of the store: its ball prefab's Renderer carries the theme's material.
/// </summary>
[System.Serializable]
public class StoreItem
{
    public string Name;
    public string AchievementID;
    public GameObject Prefab;
}

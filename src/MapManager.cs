using System.Collections;
using UnityEngine;

/// <summary>
/// Carries the just-played level's state to the map screen, and records levels in
/// UserData.MapsData.
/// </summary>
public class MapManager : MonoBehaviour
{
    public int currentLevelPlayed;
    public int currentLevelStar;
    public bool isNewLevelUnlock;
    public Vector2 lastLevelPos;

    public bool CheckLevel(int level)
    {
        foreach (Hashtable mapData in UserData.Instance.MapsData)
        {
            if (mapData[Settings.MapLevelKey].ToString() == level.ToString())
                return true;
        }
        return false;
    }

    /// <summary>
    /// Adds the level's entry. Callers check CheckLevel first.
    /// </summary>
    public void FinishLevel(int score, int star, int level)
    {
        UserData.Instance.MapsData.Add(new Hashtable { { Settings.MapLevelKey, level }, { Settings.MapScoreKey, score }, { Settings.MapStarKey, star } });
    }
}

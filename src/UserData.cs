/*
 * Keeps one lazily loaded copy of the player's progress and moves it field by field to and from
 * PlayerPrefs, under keys named after the fields. Load splits the MapsData preference on ';' and
 * ',', and Save joins it with the same separators, so the two must change together. Missing keys
 * load as PlayerPrefs defaults. Save writes every field and then flushes PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's progress, loaded from PlayerPrefs on first use. Each MapsData entry is one passed
/// level; they are kept in one preference as "level,score,star" entries joined by ';', and their
/// values stay strings until read.
/// </summary>
public class UserData
{
    /// <summary>
    /// Setting this to null makes the next Instance read reload from PlayerPrefs.
    /// </summary>
    internal static UserData instance;

    public static UserData Instance
    {
        get
        {
            if (instance == null)
                instance = Load();
            return instance;
        }
    }

    public List<Hashtable> MapsData = new List<Hashtable>();
    public int HightestLevel;
    public float Scoin;
    public float EarnScoin;
    public int Energy;
    public bool WasPlayedTutorial;
    public bool CompleteTutorialPhase1, CompleteTutorialPhase2, CompleteTutorialPhase3, CompleteTutorialPhase4;
    public bool CompleteToolkitTutorial;

    static UserData Load()
    {
        UserData data = new UserData();
        // "5,1200,3;6,800,2" gives two entries holding the strings "5", "1200" and "3", then "6",
        // "800" and "2"; an empty preference gives none, and an entry with fewer than three fields
        // throws IndexOutOfRange.
        foreach (string entry in PlayerPrefs.GetString("MapsData").Split(';', System.StringSplitOptions.RemoveEmptyEntries))
        {
            string[] values = entry.Split(',');
            // The values stay strings, while FinishLevel adds ints; CheckLevel compares through
            // ToString, so both kinds match.
            data.MapsData.Add(new Hashtable { { Settings.MapLevelKey, values[0] }, { Settings.MapScoreKey, values[1] }, { Settings.MapStarKey, values[2] } });
        }
        data.HightestLevel = PlayerPrefs.GetInt("HightestLevel");
        data.Scoin = PlayerPrefs.GetFloat("Scoin");
        data.EarnScoin = PlayerPrefs.GetFloat("EarnScoin");
        data.Energy = PlayerPrefs.GetInt("Energy");
        // Only a stored 1 reads as true; a missing key reads 0, which is false.
        data.WasPlayedTutorial = PlayerPrefs.GetInt("WasPlayedTutorial") == 1;
        data.CompleteTutorialPhase1 = PlayerPrefs.GetInt("CompleteTutorialPhase1") == 1;
        data.CompleteTutorialPhase2 = PlayerPrefs.GetInt("CompleteTutorialPhase2") == 1;
        data.CompleteTutorialPhase3 = PlayerPrefs.GetInt("CompleteTutorialPhase3") == 1;
        data.CompleteTutorialPhase4 = PlayerPrefs.GetInt("CompleteTutorialPhase4") == 1;
        data.CompleteToolkitTutorial = PlayerPrefs.GetInt("CompleteToolkitTutorial") == 1;
        return data;
    }

    public void Save()
    {
        List<string> entries = new List<string>();
        foreach (Hashtable mapData in MapsData)
            entries.Add(mapData[Settings.MapLevelKey] + "," + mapData[Settings.MapScoreKey] + "," + mapData[Settings.MapStarKey]);
        PlayerPrefs.SetString("MapsData", string.Join(";", entries));
        PlayerPrefs.SetInt("HightestLevel", HightestLevel);
        PlayerPrefs.SetFloat("Scoin", Scoin);
        PlayerPrefs.SetFloat("EarnScoin", EarnScoin);
        PlayerPrefs.SetInt("Energy", Energy);
        PlayerPrefs.SetInt("WasPlayedTutorial", WasPlayedTutorial ? 1 : 0);
        PlayerPrefs.SetInt("CompleteTutorialPhase1", CompleteTutorialPhase1 ? 1 : 0);
        PlayerPrefs.SetInt("CompleteTutorialPhase2", CompleteTutorialPhase2 ? 1 : 0);
        PlayerPrefs.SetInt("CompleteTutorialPhase3", CompleteTutorialPhase3 ? 1 : 0);
        PlayerPrefs.SetInt("CompleteTutorialPhase4", CompleteTutorialPhase4 ? 1 : 0);
        PlayerPrefs.SetInt("CompleteToolkitTutorial", CompleteToolkitTutorial ? 1 : 0);
        PlayerPrefs.Save();
    }
}

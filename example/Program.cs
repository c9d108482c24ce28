/*
 * Runs the map screen from the command line. Flags fill MapManager with the just-played level's
 * state before the scene is built, and every other argument becomes a tap: a HUD button name
 * mapped to a controller method, or LevelN for a level button. The chapter unlock taps act only
 * while their offer is shown. Three seconds of frames run and the screen is printed, then the same
 * happens after each tap. An unknown tap stops the loop with exit status 1, and PlayerPrefs are
 * saved in both cases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: does the engine's part for the map screen. Opens the map from the progress in
/// PlayerPrefs.txt, delivers the taps given as arguments, prints the screen after each, and saves
/// the progress on quit.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        // Fetched before the scene exists so the flags land on it; Singleton makes it a new
        // GameObject here, and later lookups return that same one.
        MapManager mapManager = Singleton<MapManager>.Instance;
        List<string> taps = new List<string>();
        for (int i = 0; i < args.Length; i++)
        {
            // ++i consumes the flag's value, as in "--played 5 --old-stars 2 Level5"; a flag with
            // no value after it throws IndexOutOfRange, and a non-number makes int.Parse throw.
            if (args[i] == "--played") mapManager.currentLevelPlayed = int.Parse(args[++i]);
            else if (args[i] == "--old-stars") mapManager.currentLevelStar = int.Parse(args[++i]);
            else if (args[i] == "--new-unlock") mapManager.isNewLevelUnlock = true;
            else taps.Add(args[i]);
        }

        MapScene scene = new MapScene();
        MapSelectionController map = scene.map;
        // The HUD's screen buttons and the methods they are wired to.
        Dictionary<string, Action> hud = new Dictionary<string, Action>
        {
            { "AddEnergy", map.AddEnergy },
            { "ScoresLeaderboard", map.ShowScoresLeaderboard },
            { "StarsLeaderboard", map.ShowStarsLeaderboard },
            { "Skin", map.OpenPopupShowSkin },
            { "Stats", map.OpenPopupStats },
            { "SuggestCoin", map.OpenPopupSuggestCoin },
            { "SuggestEnergy", map.OpenPopupSuggestEnergy },
            { "Setting", map.OpenSetting },
            { "UnlockChapter2", () => { if (map.unlockChapter2.activeSelf) map.UnlockChapter2(); } },
            { "UnlockChapter3", () => { if (map.unlockChapter3.activeSelf) map.UnlockChapter3(); } },
            { "Confirm", Singleton<PopupManager>.Instance.OnConfirmOk },
        };

        // Ninety frames, so Start and the opening tweens and coroutines run before the first
        // printout.
        scene.Run(3);
        Print(scene, "the map opened");
        int status = 0;
        foreach (string tap in taps)
        {
            // HUD names are checked first; "Level45" parses "45" from Substring(5), while
            // "Level0", "Level91" and "LevelX" count as unknown taps.
            if (hud.ContainsKey(tap))
                hud[tap]();
            else if (tap.StartsWith("Level") && int.TryParse(tap.Substring(5), out int level) && level >= 1 && level <= MapScene.LevelCount)
                scene.TapLevel(level);
            else
            {
                Console.Error.WriteLine("unknown tap: " + tap);
                status = 1;
                break;
            }
            scene.Run(3);
            Print(scene, tap);
        }
        // Runs after an unknown tap too; UserData writes its own keys only when its Save is
        // called.
        PlayerPrefs.Save();
        return status;
    }

    /// <summary>Levels: '#' locked, else the number of stars shown.</summary>
    static void Print(MapScene scene, string after)
    {
        Console.WriteLine("-- after " + after);
        // Three rows of thirty, one character per level: '#' when the button is not Interactable,
        // else its star count; {0,2} pads the first number, as in "levels  1-30".
        for (int first = 1; first <= MapScene.LevelCount; first += 30)
            Console.WriteLine("levels {0,2}-{1}: {2}", first, first + 29, string.Concat(Enumerable.Range(first, 30).Select(l => scene.Button(l).Interactable ? scene.Stars(l).ToString() : "#")));
        Console.WriteLine("chapter 2 offer {0}, chapter 3 offer {1}", scene.map.unlockChapter2.activeSelf ? "shown" : "hidden", scene.map.unlockChapter3.activeSelf ? "shown" : "hidden");
        foreach (Transform popup in Singleton<PopupManager>.Instance.transform)
        {
            if (popup.gameObject.activeSelf)
                Console.WriteLine("popup {0}: {1}", popup.name, string.Join(" / ", popup.Cast<Transform>().Select(label => label.GetComponent<Text>().text)));
        }
        // Effects are found by the "(Clone)" suffix that Instantiate adds, so anything made
        // through GameObjectHelper.Create appears here; casting to Vector2 drops z.
        foreach (GameObject effect in Host.Objects.Where(o => o.name.EndsWith("(Clone)")))
            Console.WriteLine("effect {0} at {1}", effect.name, (Vector2)effect.transform.position);
        UserData data = UserData.Instance;
        Console.WriteLine("Scoin {0}, EarnScoin {1}, energy {2}, camera y {3:0.##}", data.Scoin, data.EarnScoin, data.Energy, Camera.main.transform.position.y);
    }
}

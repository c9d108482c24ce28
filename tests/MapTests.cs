/*
 * Drives the map scene through the host's frame loop and checks what a player sees and what gets
 * saved. Each test starts from the constructor's reset and seeds PlayerPrefs with Progress, using
 * Levels for uniform level data. Open then sets the MapManager's hand-off fields, builds a
 * MapScene and runs it for a span of simulated seconds. Later steps feed input through Input's
 * fields and Host.Frame, or call MapSelectionController and PopupManager methods directly. The
 * tests then read buttons, stars, the camera, PlayerPrefs, UserData and the captured console.
 * Timed effects are checked by running the scene in slices and asserting between them.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using EasyMobile;
using UnityEngine;
using Xunit;

// The engine, UserData and PlayerPrefs are shared static state: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MapTests
{
    /// <summary>
    /// Collects everything printed during one test, including the stub's [sound] lines; xUnit
    /// builds a new instance for each test, so each test reads only its own output.
    /// </summary>
    readonly StringWriter console = new StringWriter();
    /// <summary>
    /// PopupManager is a shared singleton, so the popups the scene opens are read back through it.
    /// </summary>
    PopupManager Popups { get { return Singleton<PopupManager>.Instance; } }

    // A fresh device: no scene, no progress, game services not started, the console captured.
    public MapTests()
    {
        // The host's objects, the prefs, the cached UserData and the services flag are all static,
        // so without these resets one test's state would carry into the next.
        Host.Clear();
        PlayerPrefs.DeleteAll();
        UserData.instance = null;
        GameServiceManager.initialized = false;
        Console.SetOut(console);
    }

    /// <summary>
    /// Writes the three keys the map reads when it opens; MapsData holds ';'-separated
    /// "level,score,stars" entries.
    /// </summary>
    static void Progress(int hightestLevel, string mapsData, float scoin = 0)
    {
        PlayerPrefs.SetInt("HightestLevel", hightestLevel);
        PlayerPrefs.SetString("MapsData", mapsData);
        PlayerPrefs.SetFloat("Scoin", scoin);
    }

    /// <summary>
    /// Builds count entries, each with score 100 and the given stars; for example, Levels(2, 3)
    /// gives "1,100,3;2,100,3".
    /// </summary>
    static string Levels(int count, int star)
    {
        return string.Join(";", Enumerable.Range(1, count).Select(level => level + ",100," + star));
    }

    /// <summary>
    /// Sets the MapManager fields the scene reads on opening: the level just played, its stars
    /// before that play, and whether it has just unlocked the next level. It then runs a new scene
    /// for the given seconds, 3 by default.
    /// </summary>
    static MapScene Open(int played = 0, int oldStars = 0, bool newUnlock = false, float seconds = 3)
    {
        MapManager mapManager = Singleton<MapManager>.Instance;
        mapManager.currentLevelPlayed = played;
        mapManager.currentLevelStar = oldStars;
        mapManager.isNewLevelUnlock = newUnlock;
        MapScene scene = new MapScene();
        scene.Run(seconds);
        return scene;
    }

    [Fact]
    public void OpeningWithProgressShowsStarsOpensTheNextLevelScrollsSavesAndReports()
    {
        Progress(8, "1,100,3;2,200,2;3,300,1;4,100,3;5,100,3;6,100,3;7,100,3;8,100,2");
        Singleton<MapManager>.Instance.lastLevelPos = new Vector2(0, 1234);
        // Runs one frame only, so the restored scroll position is checked before the scene's later
        // steps run.
        MapScene scene = Open(seconds: MapScene.FrameTime);
        Assert.Equal(new Vector2(0, 1234), scene.map.mapContentPanel.anchoredPosition);
        scene.Run(2);

        // Levels 1 to 8 show their stored stars, while level 9, which has no entry yet, shows
        // none.
        Assert.Equal(new[] { 3, 2, 1, 3, 3, 3, 3, 2, 0 }, Enumerable.Range(1, 9).Select(scene.Stars));
        Assert.True(scene.Button(9).Interactable);
        Assert.False(scene.Button(10).Interactable);
        Assert.False(scene.map.unlockChapter2.GetComponent<NonCanvasButton>().Interactable);
        // Level 9 is levels[8] because the array is zero-based; the camera must match its height
        // to two decimal places.
        Assert.Equal(scene.levels[8].transform.position.y, Camera.main.transform.position.y, 2);
        Assert.Equal(1, PlayerPrefs.GetInt("CompleteToolkitTutorial"));
        Assert.Equal(0, PlayerPrefs.GetInt("CompleteTutorialPhase3"));
        Assert.Contains("[ads] banner at Bottom", console.ToString());
        // The scores sum to 100+200+300+5×100 = 1100 and the stars to 3+2+1+3+3+3+3+2 = 20; these
        // are the two totals reported.
        Assert.Contains("score 1100 to rank_score", console.ToString());
        Assert.Contains("score 20 to rank_star", console.ToString());
    }

    [Theory]
    [InlineData(29, true, false)]
    [InlineData(30, true, true)]
    [InlineData(31, false, true)]
    [InlineData(61, false, false)]
    public void ChapterOffersFollowTheHighestLevel(int hightestLevel, bool chapter2Shown, bool chapter3Shown)
    {
        Progress(hightestLevel, Levels(hightestLevel, 1));
        MapScene scene = Open();
        Assert.Equal(chapter2Shown, scene.map.unlockChapter2.activeSelf);
        Assert.Equal(chapter3Shown, scene.map.unlockChapter3.activeSelf);
    }

    [Fact]
    public void WithEveryLevelOpenTheMapScrollsToTheLast()
    {
        Progress(MapScene.LevelCount, Levels(MapScene.LevelCount, 1));
        MapScene scene = Open();
        // Uses a precision of one decimal place, looser than the two used for level 9.
        Assert.Equal(scene.levels[MapScene.LevelCount - 1].transform.position.y, Camera.main.transform.position.y, 1);
    }

    [Fact]
    public void UpToLevelSixTheSavedScrollIsCleared()
    {
        Progress(5, Levels(5, 1));
        Singleton<MapManager>.Instance.lastLevelPos = new Vector2(0, 1234);
        // With highest level 5, the stored scroll of 1234 is reset to zero, and the panel is
        // placed at y 4050 instead.
        MapScene scene = Open();
        Assert.Equal(Vector2.zero, Singleton<MapManager>.Instance.lastLevelPos);
        Assert.Equal(new Vector2(0, 4050), scene.map.mapContentPanel.anchoredPosition);
    }

    [Fact]
    public void OpeningWithNoProgressOpensOnlyLevelOneAndSavesNothing()
    {
        // With no PlayerPrefs set at all, the scene opens level 1 only and writes no HightestLevel
        // key, so opening alone saves no progress.
        MapScene scene = Open();
        Assert.True(scene.Button(1).Interactable);
        Assert.False(scene.Button(2).Interactable);
        Assert.False(scene.map.unlockChapter3.activeSelf);
        Assert.False(PlayerPrefs.HasKey("HightestLevel"));
    }

    [Fact]
    public void BackFromAReplayTheGainedStarsFillAfterASecondHalfASecondApart()
    {
        Progress(5, Levels(5, 3));
        // Level 5 was replayed from 1 star and is stored with 3: it still shows 1 at 1.2 s, 2 at
        // 1.7 s and 3 at 2.7 s, with the two star sounds in order.
        MapScene scene = Open(played: 5, oldStars: 1, seconds: 1.2f);
        Assert.Equal(1, scene.Stars(5));
        scene.Run(0.5f);
        Assert.Equal(2, scene.Stars(5));
        scene.Run(1);
        Assert.Equal(3, scene.Stars(5));
        Assert.Equal(20, UserData.Instance.EarnScoin);
        Assert.Contains("[sound] Star1" + Environment.NewLine + "[sound] Star2", console.ToString());
    }

    [Fact]
    public void BackFromAnUnlockTheStarsFillThenTheNextLevelOpensAndPressesItself()
    {
        Progress(6, Levels(6, 2));
        // At 0.1 s the unlock flag is already cleared, but neither the stored 2 stars nor level 7
        // have appeared yet.
        MapScene scene = Open(played: 6, newUnlock: true, seconds: 0.1f);
        Assert.Equal(0, scene.Stars(6));
        Assert.False(scene.Button(7).Interactable);
        Assert.False(Singleton<MapManager>.Instance.isNewLevelUnlock);

        // By 1.6 s the stars are filled, level 7 is open and a Chapter1Unlock clone sits at level
        // 7's position (levels[6]); the play popup only appears by 3.6 s.
        scene.Run(1.5f);
        Assert.Equal(2, scene.Stars(6));
        Assert.Equal(20, UserData.Instance.EarnScoin);
        Assert.True(scene.Button(7).Interactable);
        Assert.Equal(scene.levels[6].transform.position, Host.Objects.Single(o => o.name == "Chapter1Unlock(Clone)").transform.position);
        Assert.False(Popups.popupPlayLevel.activeSelf);

        scene.Run(2);
        Assert.True(Popups.popupPlayLevel.activeSelf);
        Assert.Equal("Level 7", Popups.playLevelText.text);
    }

    [Fact]
    public void AZeroStarUnlockOpensTheNextLevelAtOnce()
    {
        Progress(3, "1,100,3;2,100,3;3,100,0");
        // With zero stars there is nothing to fill, so a single frame is enough for level 4 to
        // open.
        MapScene scene = Open(played: 3, newUnlock: true, seconds: MapScene.FrameTime);
        Assert.True(scene.Button(4).Interactable);
    }

    [Fact]
    public void AStoredValueThatIsNotAnIntegerThrowsAtMapOpen()
    {
        // A score field that is not an integer makes opening throw FormatException.
        Progress(1, "1,many,3");
        Assert.Throws<FormatException>(() => Open());
    }

    [Fact]
    public void EntriesPastTheLastButtonAndStarsOutsideOneToThreeFillNothing()
    {
        // Level 1's 5 stars are out of range and show as 0, yet the level stays open; entry 200
        // has no button and is passed over without error.
        Progress(2, "1,100,5;2,100,2;200,100,3");
        MapScene scene = Open();
        Assert.Equal(0, scene.Stars(1));
        Assert.True(scene.Button(1).Interactable);
        Assert.Equal(2, scene.Stars(2));
    }

    [Fact]
    public void TappingALevelOpensItsPopupOnlyWhenOpenAndReleasedInside()
    {
        Progress(2, Levels(2, 3));
        MapScene scene = Open();
        // Level 4 is beyond the next level after highest level 2, so it is locked and tapping it
        // opens nothing.
        scene.TapLevel(4);
        Assert.False(Popups.popupPlayLevel.activeSelf);

        // WorldToScreenPoint inverts the stub camera's ScreenToWorldPoint, so this is the screen
        // point over the button's centre, narrowed to Vector2 by the stub's implicit conversion.
        Vector2 level2 = Camera.main.WorldToScreenPoint(scene.Button(2).transform.position);
        Input.mousePosition = level2;
        Input.mouseDown = true;
        Host.Frame(MapScene.FrameTime);
        Assert.Equal(scene.Button(2).highlightSprite, scene.Button(2).GetComponent<SpriteRenderer>().sprite);
        // Releasing at screen (0, 0), far from the button, leaves the play popup closed even
        // though the press highlighted the button.
        Input.mousePosition = Vector2.zero;
        Input.mouseUp = true;
        Host.Frame(MapScene.FrameTime);
        Assert.False(Popups.popupPlayLevel.activeSelf);

        // A touch that begins and then ends over the button, one frame each, opens the play popup
        // with the level's title and plays ButtonOpen.
        Input.touches = new[] { new Touch { position = level2, phase = TouchPhase.Began } };
        Host.Frame(MapScene.FrameTime);
        Input.touches = new[] { new Touch { position = level2, phase = TouchPhase.Ended } };
        Host.Frame(MapScene.FrameTime);
        Assert.Equal("Level 2", Popups.playLevelText.text);
        Assert.Contains("[sound] ButtonOpen", console.ToString());

        // Listeners added to onButtonPress also run on a tap, which the Hello check below relies
        // on.
        scene.Button(1).onButtonPress.AddListener(scene.Button(1).Hello);
        scene.TapLevel(1);
        Assert.Contains("Hello", console.ToString());

        // A button enabled in the inspector starts enabled: the scene sets the flag before Awake.
        NonCanvasButton enabled = scene.Button(90);
        typeof(NonCanvasButton).GetField("_interactable", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(enabled, true);
        enabled.Call("Awake");
        Assert.True(enabled.Interactable);
    }

    [Fact]
    public void AddEnergyAddsOneAndSaves()
    {
        // Energy starts unset after DeleteAll, so one call saves 1.
        Open().map.AddEnergy();
        Assert.Equal(1, PlayerPrefs.GetInt("Energy"));
        Assert.Contains("[sound] ButtonOpen", console.ToString());
    }

    [Fact]
    public void LeaderboardsStartTheGameServicesFirstThenShowTheirUI()
    {
        MapScene scene = Open();
        // The first call only starts the services; the second finds them started and shows the UI.
        // Each call plays ButtonOpen, giving the count of 2.
        scene.map.ShowScoresLeaderboard();
        Assert.Contains("[game services] started", console.ToString());
        Assert.DoesNotContain("leaderboard UI", console.ToString());
        scene.map.ShowStarsLeaderboard();
        Assert.Contains("leaderboard UI shown", console.ToString());
        Assert.Equal(2, Regex.Matches(console.ToString(), "ButtonOpen").Count);
    }

    [Fact]
    public void HudButtonsOpenTheirPopups()
    {
        MapSelectionController map = Open().map;
        map.OpenPopupShowSkin();
        map.OpenPopupStats();
        map.OpenPopupSuggestCoin();
        map.OpenPopupSuggestEnergy();
        map.OpenSetting();
        Assert.All(new[] { Popups.popupChangeSkin, Popups.popupUserStats, Popups.popupSuggestScoin, Popups.popupSuggestEnergy, Popups.popupMapSetting }, popup => Assert.True(popup.activeSelf));
        Assert.Equal("0", Popups.suggestScoinText.text);
        // Five calls give only four ButtonOpen sounds, so one of these popups opens without that
        // sound; with no saved scoin, the suggest text reads 0.
        Assert.Equal(4, Regex.Matches(console.ToString(), "ButtonOpen").Count);
    }

    [Fact]
    public void UnlockingAChapterAsksForTheShortfallOrConfirmsAndRecordsItsFirstLevel()
    {
        Progress(30, Levels(30, 1), scoin: 250);
        MapScene scene = Open();
        // Chapter 2 costs 300: with 250 scoin, the shortfall popup shows 50 and no confirm dialog
        // opens; with 400, the dialog opens but nothing is paid until OnConfirmOk.
        scene.map.UnlockChapter2();
        Assert.Equal("50", Popups.suggestScoinText.text);
        Assert.False(Popups.popupNotificationConfirm.activeSelf);

        UserData.Instance.Scoin = 400;
        scene.map.UnlockChapter2();
        Assert.Equal("Unlock chapter 2 / Unlock it for 300 coins?", Popups.confirmTitleText.text + " / " + Popups.confirmMessageText.text);
        Assert.Equal(400, UserData.Instance.Scoin);
        // Confirming saves 400 − 300 = 100, raises the highest level to 31, appends the blank
        // entry 31,0,0, opens level 32 and swaps the chapter 2 offer for the chapter 3 one.
        Popups.OnConfirmOk();
        Assert.Equal(100, PlayerPrefs.GetFloat("Scoin"));
        Assert.Equal(31, PlayerPrefs.GetInt("HightestLevel"));
        Assert.EndsWith(";30,100,1;31,0,0", PlayerPrefs.GetString("MapsData"));
        Assert.True(scene.Button(32).Interactable);
        Assert.False(scene.map.unlockChapter2.activeSelf);
        Assert.True(scene.map.unlockChapter3.activeSelf);
    }

    [Fact]
    public void UnlockingAChapterWhoseFirstLevelIsRecordedOnlyTakesThePrice()
    {
        // Entry 31 already exists while the highest level is 30, so confirming takes all 300 scoin
        // but adds no entry and leaves the highest level at 30.
        Progress(30, Levels(31, 1), scoin: 300);
        MapScene scene = Open();
        scene.map.UnlockChapter2();
        Popups.OnConfirmOk();
        Assert.Equal(0, UserData.Instance.Scoin);
        Assert.Equal(30, UserData.Instance.HightestLevel);
        Assert.Equal(31, UserData.Instance.MapsData.Count);
    }
}

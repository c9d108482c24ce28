/*
 * Builds the whole map screen in code and drives it. It makes a camera that follows a scrolled
 * content panel, and a MapSelectionController wired to that panel and to ninety level buttons,
 * each with three star children. It adds two chapter-unlock offers, a PopupManager with hidden
 * popups and labels, and a SoundManager with one clip for each SoundID. Components added here get
 * Awake at once and Start on the first Host.Frame, so the constructor must finish before any frame
 * runs. Afterwards Button and Stars read a level's state back from the hierarchy, and Run and
 * TapLevel push frames and mouse input through Host.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The level map scene, built as its scene file would build it, with blank placeholder art, and
/// the host's part around it: frames and taps. The example and the tests both use it.
/// </summary>
public class MapScene
{
    /// <summary>
    /// Thirty levels per chapter: chapter 2 starts at Settings.Chapter2Level 31 and chapter 3 at
    /// 61, so the last level is 90.
    /// </summary>
    public const int LevelCount = 90;
    /// <summary>
    /// Thirty frames per second, so Run(3) steps 90 frames.
    /// </summary>
    public const float FrameTime = 1f / 30;

    /// <summary>
    /// Every button shares these sprite instances, and Stars compares sprites by reference.
    /// </summary>
    static readonly Sprite buttonSprite = new Sprite { name = "button" };
    static readonly Sprite pressedSprite = new Sprite { name = "button_pressed" };
    static readonly Sprite lockedSprite = new Sprite { name = "button_locked" };
    /// <summary>
    /// Stars start with this sprite, so Stars counts a star only once the controller has swapped in
    /// map.starUI.
    /// </summary>
    static readonly Sprite emptyStarSprite = new Sprite { name = "star_empty" };

    public readonly MapSelectionController map;
    /// <summary>
    /// Index i holds level i + 1; the private button list is set to this same array below.
    /// </summary>
    public readonly GameObject[] levels = new GameObject[LevelCount];

    public MapScene()
    {
        Camera camera = new GameObject("Main Camera").AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 0, -10);
        ScrollRect scroll = new GameObject("Scroll View").AddComponent<ScrollRect>();
        RectTransform content = new GameObject("Content").AddComponent<RectTransform>();
        content.SetParent(scroll.transform);
        // CameraMovement maps the camera to y = (4050 - anchoredPosition.y) * 0.0099753095, so
        // this starting value puts the camera at y 0.
        content.anchoredPosition = new Vector2(0, 4050);
        camera.gameObject.AddComponent<CameraMovement>().mapContentPanel = content;

        // AddComponent has already run the controller's Awake before these fields are assigned, so
        // only Start and later code sees them filled in.
        map = new GameObject("MapSelection").AddComponent<MapSelectionController>();
        map.coinText = new GameObject("CoinText").AddComponent<Text>();
        map.mapScrollRect = scroll;
        map.mapContentPanel = content;
        map.starUI = new Sprite { name = "star" };
        map.starMapSelectionEffect = new GameObject("StarEffect");
        map.chapter1UnlockPref = new GameObject("Chapter1Unlock");
        map.chapter2UnlockPref = new GameObject("Chapter2Unlock");
        map.chapter3UnlockPref = new GameObject("Chapter3Unlock");

        // Laid out up the map in a zigzag, 1.5 units apart.
        for (int i = 0; i < LevelCount; i++)
        {
            int level = i + 1;
            // x cycles 0, 1.5, -1.5 while y climbs 1.5 per level: level 1 sits at (0, -3), level 2
            // at (1.5, -1.5) and level 3 at (-1.5, 0).
            Vector3 position = new Vector3((level % 3 - 1) * 1.5f, i * 1.5f - 3, 0);
            levels[i] = new GameObject("Level" + level);
            levels[i].transform.position = position;
            NonCanvasButton button = Button(Settings.MapButton, position);
            button.transform.SetParent(levels[i].transform);
            // level is declared inside the loop, so each listener keeps its own number; capturing
            // i would give every button the counter's final value.
            button.onButtonPress.AddListener(() => map.SelectLevel(level));
            // Star1 goes on the left, Star2 in the middle and Star3 on the right, each 0.4 apart
            // and 0.6 below the button.
            string[] stars = { Settings.MapStar1, Settings.MapStar2, Settings.MapStar3 };
            for (int s = 0; s < stars.Length; s++)
            {
                GameObject star = new GameObject(stars[s]);
                star.transform.SetParent(button.transform);
                star.transform.position = position + new Vector3((s - 1) * 0.4f, -0.6f, 0);
                star.AddComponent<SpriteRenderer>().sprite = emptyStarSprite;
            }
        }
        // The private serialized field, set as Unity's serializer sets it.
        typeof(MapSelectionController).GetField("_mapsBtnList", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(map, levels);
        // The offer sits 3 units right of the chapter's first level; index Chapter2Level - 1 = 30
        // is level 31. It is not a level child, so Stars never sees it.
        map.unlockChapter2 = Button("UnlockChapter2", levels[Settings.Chapter2Level - 1].transform.position + new Vector3(3, 0, 0)).gameObject;
        map.unlockChapter3 = Button("UnlockChapter3", levels[Settings.Chapter3Level - 1].transform.position + new Vector3(3, 0, 0)).gameObject;

        // Each popup hangs under the manager, and Program prints the manager's active children
        // with their labels in order, so a title prints before its message.
        PopupManager popups = new GameObject("PopupManager").AddComponent<PopupManager>();
        popups.popupPlayLevel = Popup(popups, "PlayLevel");
        popups.playLevelText = Label(popups.popupPlayLevel, "Level");
        popups.popupChangeSkin = Popup(popups, "ChangeSkin");
        popups.popupUserStats = Popup(popups, "UserStats");
        popups.popupSuggestScoin = Popup(popups, "SuggestScoin");
        popups.suggestScoinText = Label(popups.popupSuggestScoin, "Missing");
        popups.popupSuggestEnergy = Popup(popups, "SuggestEnergy");
        popups.popupNotificationConfirm = Popup(popups, "NotificationConfirm");
        popups.confirmTitleText = Label(popups.popupNotificationConfirm, "Title");
        popups.confirmMessageText = Label(popups.popupNotificationConfirm, "Message");
        popups.popupMapSetting = Popup(popups, "MapSetting");

        SoundManager sound = new GameObject("SoundManager").AddComponent<SoundManager>();
        sound.audioSource = sound.gameObject.AddComponent<AudioSource>();
        // One clip for each SoundID name, in declaration order, which matches PlaySound indexing
        // by (int)id; a new enum value gets its clip here with no other change.
        sound.clips = Array.ConvertAll(Enum.GetNames(typeof(SoundID)), name => new AudioClip { name = name });
    }

    /// <summary>
    /// Gives the button its pressed and locked sprites, a BoxCollider2D as its bound, and new press
    /// and release events, so the constructor's AddListener has an event to attach to.
    /// </summary>
    static NonCanvasButton Button(string name, Vector3 position)
    {
        GameObject go = new GameObject(name);
        go.transform.position = position;
        go.AddComponent<SpriteRenderer>().sprite = buttonSprite;
        NonCanvasButton button = go.AddComponent<NonCanvasButton>();
        button.highlightSprite = pressedSprite;
        button.disableSprite = lockedSprite;
        button.bound = go.AddComponent<BoxCollider2D>();
        button.onButtonPress = new UnityEvent();
        button.onButtonRelease = new UnityEvent();
        return button;
    }

    /// <summary>
    /// The popup starts inactive and shows only once a PopupManager open call activates it.
    /// </summary>
    static GameObject Popup(PopupManager popups, string name)
    {
        GameObject popup = new GameObject(name);
        popup.transform.SetParent(popups.transform);
        popup.SetActive(false);
        return popup;
    }

    static Text Label(GameObject popup, string name)
    {
        GameObject label = new GameObject(name);
        label.transform.SetParent(popup.transform);
        return label.AddComponent<Text>();
    }

    /// <summary>
    /// level is 1-based: 0 or more than 90 throws from the array, and a level with no MapButton
    /// child makes FindInChildren return null before GetComponent.
    /// </summary>
    public NonCanvasButton Button(int level)
    {
        return GameObjectHelper.FindInChildren(levels[level - 1], Settings.MapButton).GetComponent<NonCanvasButton>();
    }

    public int Stars(int level)
    {
        // Counts the button's direct children showing map.starUI, so with the three stars built
        // above the result runs from 0 to 3.
        return Button(level).transform.Cast<Transform>().Count(star => star.GetComponent<SpriteRenderer>().sprite == map.starUI);
    }

    public void Run(float seconds)
    {
        // The frame count is rounded: Run(3) gives 90 frames, while Run(0.01) rounds to 0 and runs
        // none.
        for (int i = Mathf.RoundToInt(seconds / FrameTime); i > 0; i--)
            Host.Frame(FrameTime);
    }

    /// <summary>A mouse press at the level button's point on the screen, a frame, then the release and a frame.</summary>
    public void TapLevel(int level)
    {
        // Host.Frame clears input after each frame, so the press and the release each get one
        // frame in which the buttons' Updates see them.
        Input.mousePosition = Camera.main.WorldToScreenPoint(Button(level).transform.position);
        Input.mouseDown = true;
        Host.Frame(FrameTime);
        Input.mouseUp = true;
        Host.Frame(FrameTime);
    }
}

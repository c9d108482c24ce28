/*
 * Drives the level-selection map. Start locks every level button, then SettingLevelBtn reads the
 * saved per-level records in UserData to unlock reached levels, paint their stars, restore or
 * animate the scroll position and show the chapter unlock buttons. When MapManager reports a
 * return from a level, DOTween sequences replay the star gain and a coin count-up, and the
 * UnlockLevel coroutine reveals the next button and may press it itself. MapManager's
 * currentLevelPlayed, isNewLevelUnlock and lastLevelPos carry state between visits, and
 * SettingLevelBtn consumes them by setting currentLevelPlayed to -1. The remaining public methods
 * are button handlers that open popups, show leaderboards or buy chapters.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
using EasyMobile;

public class MapSelectionController : MonoBehaviour
{
    public Text coinText;
    public ScrollRect  mapScrollRect;
    public RectTransform mapContentPanel;
    /// <summary>
    /// Sprite put on a star slot to show it as earned; nothing in this class switches a slot back.
    /// </summary>
    public Sprite starUI;
    public GameObject unlockChapter2, unlockChapter3;
    /// <summary>
    /// Particle prefab spawned at each star as it lights up in the animations.
    /// </summary>
    public GameObject starMapSelectionEffect;
	
	/// <summary>
	/// Level buttons in level order: index i holds level i + 1, and the clickable part is the child
	/// found by Settings.MapButton.
	/// </summary>
	[SerializeField] 
	private GameObject[] _mapsBtnList;
	
	/// <summary>
	/// Number of saved level records, set by SettingLevelBtn and used only as that method's loop
	/// bound.
	/// </summary>
	private int _passedLevels = 0;

    //particle level unlock
    public GameObject chapter1UnlockPref, chapter2UnlockPref, chapter3UnlockPref;

    public bool isSetAvatar = false;
	
	/// <summary>
	/// Every button is locked first, so SettingLevelBtn only has to switch on the reached ones; the
	/// two chapter unlock buttons are also made non-interactable, and later code only changes their
	/// visibility.
	/// </summary>
	void Start ()  
	{
		for(int i = 0; i < _mapsBtnList.Length; i ++)
        {
            GameObjectHelper.FindInChildren(_mapsBtnList[i], Settings.MapButton).GetComponent<NonCanvasButton>().Interactable = false;
        }
        unlockChapter2.GetComponent<NonCanvasButton>().Interactable = false;
        unlockChapter3.GetComponent<NonCanvasButton>().Interactable = false;
        SettingLevelBtn();
        Resources.UnloadUnusedAssets();

        AdManager.ShowBannerAd(BannerAdPosition.Bottom);

        // Totals across all stored maps are reported to the score and stars leaderboards.
        // int.Parse throws if a stored value is not an integer string.
        int starCount = 0, scoreCount = 0;
        // The null check sits in the loop condition, so missing data reports zero totals; two
        // records with scores 120 and 80 and stars 3 and 2 report 200 and 5.
        for (int i = 0; UserData.Instance.MapsData != null && i < UserData.Instance.MapsData.Count; i ++)
        {
            Hashtable mapData = UserData.Instance.MapsData[i];
            scoreCount += int.Parse(mapData[Settings.MapScoreKey].ToString());
            starCount += int.Parse(mapData[Settings.MapStarKey].ToString());
        }
        GameServiceManager.ReportScore(scoreCount, EM_GameServiceConstants.Leaderboard_rank_score);
        GameServiceManager.ReportScore(starCount, EM_GameServiceConstants.Leaderboard_rank_star);
    }
	
	/// <summary>
	/// Rebuilds the map from UserData and is called from Start and again after a chapter purchase.
	/// Levels are 1-based in the records while the button array is 0-based, so level n uses
	/// _mapsBtnList[n - 1].
	/// </summary>
	public void SettingLevelBtn()
    {
        // With no records only the first level is playable and the chapter 3 unlock button is
        // hidden; nothing is saved in this branch.
        if (UserData.Instance.MapsData == null || UserData.Instance.MapsData.Count == 0)
        {
            _passedLevels = 0;
            GameObjectHelper.FindInChildren(_mapsBtnList[0], Settings.MapButton).GetComponent<NonCanvasButton>().Interactable = true;
            unlockChapter3.SetActive(false);
        }
        else
        {
            _passedLevels = UserData.Instance.MapsData.Count;
            int hightestLevel = UserData.Instance.HightestLevel;
            // HightestLevel counts from 1, so i < hightestLevel enables buttons 0 to hightestLevel
            // - 1; it must not exceed the array length here.
            for (int i = 0; i < hightestLevel; i++)
            {
                GameObjectHelper.FindInChildren(_mapsBtnList[i], Settings.MapButton).GetComponent<NonCanvasButton>().Interactable = true;
            }

            int starOldLevel = 0;
            // Each record is painted by its own level number rather than its position in the list,
            // and records whose level lies beyond the button array are skipped.
            for (int i = 0; i < _passedLevels; i++)
            {
                Hashtable mapData = UserData.Instance.MapsData[i];
                int level = int.Parse(mapData[Settings.MapLevelKey].ToString());
                if (level - 1 < _mapsBtnList.Length)
                {
                    // After a fresh unlock the just-played level's stars are not painted here;
                    // their count is kept in starOldLevel and animated from zero by UnlockLevel.
                    if (Singleton<MapManager>.Instance.isNewLevelUnlock)
                    {
                        if (level != Singleton<MapManager>.Instance.currentLevelPlayed)
                        {
                            SetStar(GameObjectHelper.FindInChildren(_mapsBtnList[level - 1], Settings.MapButton), int.Parse(mapData[Settings.MapStarKey].ToString()));
                        }
                        else
                        {
                            starOldLevel = int.Parse(mapData[Settings.MapStarKey].ToString());
                        }
                    }
                    else if (Singleton<MapManager>.Instance.currentLevelPlayed == level)
                    {
                        if (int.Parse(mapData[Settings.MapStarKey].ToString()) > Singleton<MapManager>.Instance.currentLevelStar)
                            AppendStarAnim(GameObjectHelper.FindInChildren(_mapsBtnList[level - 1], Settings.MapButton),
                                    Singleton<MapManager>.Instance.currentLevelStar, int.Parse(mapData[Settings.MapStarKey].ToString()));
                        else SetStar(GameObjectHelper.FindInChildren(_mapsBtnList[level - 1], Settings.MapButton), int.Parse(mapData[Settings.MapStarKey].ToString()));
                    }
                    else
                    {
                        SetStar(GameObjectHelper.FindInChildren(_mapsBtnList[level - 1], Settings.MapButton), int.Parse(mapData[Settings.MapStarKey].ToString()));
                    }
                }
            }

            // A currentLevelPlayed of 0 falls back to hightestLevel. After one pass the field is
            // -1, which stays below the threshold of 6, so later calls do not restore the saved
            // scroll through it.
            var currentLevelPlayed = Singleton<MapManager>.Instance.currentLevelPlayed;
            if (currentLevelPlayed == 0) currentLevelPlayed = hightestLevel;
            // A saved scroll offset is reused only past the sixth level; otherwise it is cleared
            // and the panel is left where it is.
            if (Singleton<MapManager>.Instance.lastLevelPos != Vector2.zero && currentLevelPlayed > 6)
            {
                mapContentPanel.anchoredPosition = Singleton<MapManager>.Instance.lastLevelPos;
            }
            else
            {
                Singleton<MapManager>.Instance.lastLevelPos = Vector2.zero;
            }           

            // hightestLevel is also the 0-based index of the next locked level, so this branch
            // runs while such a button exists.
            if (hightestLevel < _mapsBtnList.Length )
            {
                if (!Singleton<MapManager>.Instance.isNewLevelUnlock)
                {
                    // Without a fresh unlock the next level becomes playable at once. GoToBtn
                    // below gets index currentLevelPlayed, which is the button one level after the
                    // one played.
                    GameObjectHelper.FindInChildren(_mapsBtnList[hightestLevel], Settings.MapButton).GetComponent<NonCanvasButton>().Interactable = true;
                    if(currentLevelPlayed > 6)
                        GoToBtn(_mapsBtnList[currentLevelPlayed].transform);
                }
                else
                {
                    if (currentLevelPlayed > 6)
                        GoToBtn(_mapsBtnList[currentLevelPlayed].transform);
                    // The played level's button comes from the MapManager field, not the local
                    // fallback. The newly reached button stays locked until UnlockLevel enables
                    // it.
                    StartCoroutine(UnlockLevel(GameObjectHelper.FindInChildren(_mapsBtnList[Singleton<MapManager>.Instance.currentLevelPlayed - 1], Settings.MapButton), starOldLevel,
                        GameObjectHelper.FindInChildren(_mapsBtnList[hightestLevel], Settings.MapButton).transform, hightestLevel));
                    // Cleared at once so that a later call, such as after a chapter purchase, does
                    // not replay the unlock.
                    Singleton<MapManager>.Instance.isNewLevelUnlock = false;
                }
            }
            else
            {
                // With every level reached, the map scrolls to the last button.
                GoToBtn(_mapsBtnList[hightestLevel - 1].transform);
            }

		    // Chapter 2's unlock button is hidden once its first level is reached. Chapter 3's is
		    // visible only while hightestLevel lies from Settings.Chapter2Level - 1 up to
		    // Settings.Chapter3Level - 1.
		    if (hightestLevel >= Settings.Chapter2Level)
			    unlockChapter2.SetActive(false);
		    if (hightestLevel >= Settings.Chapter3Level || hightestLevel < Settings.Chapter2Level - 1)
			    unlockChapter3.SetActive(false);
		    else unlockChapter3.SetActive(true);

            // Marks the return-from-level state as consumed; UnlockLevel's delayed auto-press
            // checks for this value.
            Singleton<MapManager>.Instance.currentLevelPlayed = -1;

            // Tutorial flags follow level thresholds: going beyond levels 2, 4, 5, 19 and 25 marks
            // the matching phases done. This method only sets them, so a purchase that raises
            // hightestLevel also skips the earlier tutorials.
            if(hightestLevel > 2)
            {
                UserData.Instance.CompleteTutorialPhase1 = true;
                UserData.Instance.WasPlayedTutorial = true;
            }
            if(hightestLevel > 4)
            {
                UserData.Instance.CompleteTutorialPhase2 = true;
                UserData.Instance.WasPlayedTutorial = true;
            }
            if (hightestLevel > 5)
            {
                UserData.Instance.CompleteToolkitTutorial = true;
                UserData.Instance.WasPlayedTutorial = true;
            }
            if(hightestLevel > 19)
            {
                UserData.Instance.CompleteTutorialPhase3 = true;
                UserData.Instance.WasPlayedTutorial = true;
            }
            if(hightestLevel > 25)
            {
                UserData.Instance.CompleteTutorialPhase4 = true;
                UserData.Instance.WasPlayedTutorial = true;
            }
            // Saved on every call that has records, even when nothing changed.
            UserData.Instance.Save();
        }
    }

    /// <summary>
    /// Plays the star gain of the level just finished, then unlocks and celebrates the next button.
    /// The one-second wait above level 6 is as long as the scroll GoToBtn starts. Yielding on
    /// WaitForCompletion keeps the unlock after the last star has lit.
    /// </summary>
    IEnumerator UnlockLevel(GameObject oldLevel, int starOldLevel, Transform levelBtn, int hightestLevel)
    {
        if(hightestLevel > 6)
            yield return new WaitForSeconds(1f);

        yield return  SetStarAnimForPassedLevel(oldLevel, starOldLevel).WaitForCompletion();
        levelBtn.GetComponent<NonCanvasButton>().Interactable = true;

        // The particle prefab is chosen by chapter: below Chapter2Level chapter 1's, below
        // Chapter3Level chapter 2's, otherwise chapter 3's. It is placed at the button's x and y
        // with z forced to 0.
        if(hightestLevel < Settings.Chapter2Level)
        {
            Instantiate(chapter1UnlockPref, new Vector3(levelBtn.position.x, levelBtn.position.y, 0), Quaternion.identity);
        } else if(hightestLevel < Settings.Chapter3Level)
        {
            Instantiate(chapter2UnlockPref, new Vector3(levelBtn.position.x, levelBtn.position.y, 0), Quaternion.identity);
        } else
        {
            Instantiate(chapter3UnlockPref, new Vector3(levelBtn.position.x, levelBtn.position.y, 0), Quaternion.identity);
        }

        // After 1.5 seconds, counted in unscaled time because of the true argument, the new button
        // releases itself and fires its events as a tap would. This is skipped if
        // currentLevelPlayed has changed from -1 in the meantime.
        DOVirtual.DelayedCall(1.5f, () => {
			if (Singleton<MapManager>.Instance.currentLevelPlayed == -1)
            	levelBtn.GetComponent<NonCanvasButton>().OnTouchRelease();
        }, true);
    }

    /// <summary>
    /// Pops the coin text and counts earned coins up by ten per star: scale +0.5 over 0.2 s, then
    /// the count over 0.2 s per star after the optional delay, then scale -0.5, so the text ends at
    /// its starting size. With EarnScoin 50 and amount 3, values 50 to 80 run over 0.6 s, about 1.0
    /// s in total. The start value is read when the tween is built, not when it plays.
    /// </summary>
    private Tween AddScoinAnim(int amount, float delay = 0)
    {
        var seq = DOTween.Sequence();
        var startValue = (int)UserData.Instance.EarnScoin;
        var endValue = (int)UserData.Instance.EarnScoin + amount * 10;
        return 
            seq.Append(coinText.transform.DOBlendableScaleBy(new Vector2(0.5f, 0.5f), 0.2f))
               .Append(DOTween.To((pNewValue) =>
                    {
                        // Each step calls SetEarnScoin with the rounded value rather than only
                        // updating the text.
                        Singleton<StatsManager>.Instance.SetEarnScoin(Mathf.RoundToInt(pNewValue));
                    }, 
                    startValue, 
                    endValue, 
                    0.2f * amount)
                   .SetDelay(delay)
               )
               .Append(coinText.transform.DOBlendableScaleBy(new Vector2(-0.5f, -0.5f), 0.2f));
    }

    /// <summary>
    /// Animates a replay's gain from oldStar to newStar. The old stars are painted immediately,
    /// while the sequence opens with a one-second pause; each new star then lights on a 0.5 s step
    /// with a punch, particle and sound. Handled pairs are 1 to 2, 1 to 3 and 2 to 3, plus 0 to n,
    /// which reuses the full animation; any other pair leaves only the pause.
    /// </summary>
    private Sequence AppendStarAnim(GameObject mapBtn, int oldStar, int newStar)
    {
        Sequence seq = DOTween.Sequence();

        seq.AppendInterval(1);
        SetStar(mapBtn, oldStar);
        if (oldStar == 1 && newStar == 2)
        {
            seq.Append(DOVirtual.DelayedCall(0.5f, () =>
            {
                GameObjectHelper.FindInChildren(mapBtn, Settings.MapStar2).GetComponent<SpriteRenderer>().sprite = starUI;
                // The punch size comes from this controller's own localScale times 1.5, not from
                // the star's scale.
                GameObjectHelper.FindInChildren(mapBtn, Settings.MapStar2).transform.DOPunchScale(transform.localScale * 1.5f, 0.5f, 0, 0);
                GameObjectHelper.Create(starMapSelectionEffect, null, GameObjectHelper.FindInChildren(mapBtn, Settings.MapStar2).transform.position);

                Singleton<SoundManager>.Instance.PlaySound(SoundID.Star1);
            }, true)).Join(AddScoinAnim(1));
        }
        else if (oldStar == 1 && newStar == 3)
        {
            seq.Append(DOVirtual.DelayedCall(0.5f, () =>
            {
                GameObjectHelper.FindInChildren(mapBtn, Settings.MapStar2).GetComponent<SpriteRenderer>().sprite = starUI;
                GameObjectHelper.FindInChildren(mapBtn, Settings.MapStar2).transform.DOPunchScale(transform.localScale * 1.5f, 0.5f, 0, 0);
                GameObjectHelper.Create(starMapSelectionEffect, null, GameObjectHelper.FindInChildren(mapBtn, Settings.MapStar2).transform.position);

                Singleton<SoundManager>.Instance.PlaySound(SoundID.Star1);
            }, true)).Append(DOVirtual.DelayedCall(0.5f, () =>
            {
                GameObjectHelper.FindInChildren(mapBtn, Settings.MapStar3).GetComponent<SpriteRenderer>().sprite = starUI;
                GameObjectHelper.FindInChildren(mapBtn, Settings.MapStar3).transform.DOPunchScale(transform.localScale * 1.5f, 0.5f, 0, 0);
                GameObjectHelper.Create(starMapSelectionEffect, null, GameObjectHelper.FindInChildren(mapBtn, Settings.MapStar3).transform.position);

                Singleton<SoundManager>.Instance.PlaySound(SoundID.Star2);
            }, true)).Join(AddScoinAnim(2));
        }
        else if (oldStar == 2 && newStar == 3)
        {
            seq.Append(DOVirtual.DelayedCall(0.5f, () =>
            {
                GameObjectHelper.FindInChildren(mapBtn, Settings.MapStar3).GetComponent<SpriteRenderer>().sprite = starUI;
                GameObjectHelper.FindInChildren(mapBtn, Settings.MapStar3).transform.DOPunchScale(transform.localScale * 1.5f, 0.5f, 0, 0);
                GameObjectHelper.Create(starMapSelectionEffect, null, GameObjectHelper.FindInChildren(mapBtn, Settings.MapStar3).transform.position);

                // The single new star plays Star1 although it fills slot 3; the sound follows how
                // many stars have lit in this animation, not the slot.
                Singleton<SoundManager>.Instance.PlaySound(SoundID.Star1);
            }, true)).Join(AddScoinAnim(1));
        }
        else if (oldStar == 0)
        {
            seq.Append(SetStarAnimForPassedLevel(mapBtn, newStar));
        }
        return seq;
    }

    /// <summary>
    /// Enables the button at once and returns a sequence lighting stars 1 to star in 0.5 s steps,
    /// with a coin count-up of ten per star joined to the last step. For star 3 the stars light at
    /// 0.5, 1.0 and 1.5 s and the 1.0 s coin tween runs from 1.0 s, so the sequence lasts 2.0 s.
    /// Values other than 1 to 3 give an empty sequence.
    /// </summary>
    private Sequence SetStarAnimForPassedLevel(GameObject mapBtn, int star)
    {
        Sequence seq = DOTween.Sequence();

        mapBtn.GetComponent<NonCanvasButton>().Interactable = true;
        switch (star)
        {
            case 1:
                seq.Append(DOVirtual.DelayedCall(0.5f, () =>
                {
                    GameObjectHelper.FindInChildren(mapBtn, Settings.MapStar1).GetComponent<SpriteRenderer>().sprite = starUI;
                    GameObjectHelper.FindInChildren(mapBtn, Settings.MapStar1).transform.DOPunchScale(transform.localScale * 1.5f, 0.5f, 0, 0);
                    GameObjectHelper.Create(starMapSelectionEffect, null, GameObjectHelper.FindInChildren(mapBtn, Settings.MapStar1).transform.position);

                    Singleton<SoundManager>.Instance.PlaySound(SoundID.Star1);
                }, true)).Join(AddScoinAnim(1));
                break;
            case 2:
                seq.Append(DOVirtual.DelayedCall(0.5f, () =>
                {
                    GameObjectHelper.FindInChildren(mapBtn, Settings.MapStar1).GetComponent<SpriteRenderer>().sprite = starUI;
                    GameObjectHelper.FindInChildren(mapBtn, Settings.MapStar1).transform.DOPunchScale(transform.localScale * 1.5f, 0.5f, 0, 0);
                    GameObjectHelper.Create(starMapSelectionEffect, null, GameObjectHelper.FindInChildren(mapBtn, Settings.MapStar1).transform.position);

                    Singleton<SoundManager>.Instance.PlaySound(SoundID.Star1);
                }, true)).Append(DOVirtual.DelayedCall(0.5f, () =>
                {
                    GameObjectHelper.FindInChildren(mapBtn, Settings.MapStar2).GetComponent<SpriteRenderer>().sprite = starUI;
                    GameObjectHelper.FindInChildren(mapBtn, Settings.MapStar2).transform.DOPunchScale(transform.localScale * 1.5f, 0.5f, 0, 0);
                    GameObjectHelper.Create(starMapSelectionEffect, null, GameObjectHelper.FindInChildren(mapBtn, Settings.MapStar2).transform.position);

                    Singleton<SoundManager>.Instance.PlaySound(SoundID.Star2);
                }, true)).Join(AddScoinAnim(2));
                break;
            case 3:
                seq.Append(DOVirtual.DelayedCall(0.5f, () =>
                {
                    GameObjectHelper.FindInChildren(mapBtn, Settings.MapStar1).GetComponent<SpriteRenderer>().sprite = starUI;
                    GameObjectHelper.FindInChildren(mapBtn, Settings.MapStar1).transform.DOPunchScale(transform.localScale * 1.5f, 0.5f, 0, 0);
                    GameObjectHelper.Create(starMapSelectionEffect, null, GameObjectHelper.FindInChildren(mapBtn, Settings.MapStar1).transform.position);

                    Singleton<SoundManager>.Instance.PlaySound(SoundID.Star1);
                }, true)).Append(DOVirtual.DelayedCall(0.5f, () =>
                {
                    GameObjectHelper.FindInChildren(mapBtn, Settings.MapStar2).GetComponent<SpriteRenderer>().sprite = starUI;
                    GameObjectHelper.FindInChildren(mapBtn, Settings.MapStar2).transform.DOPunchScale(transform.localScale * 1.5f, 0.5f, 0, 0);
                    GameObjectHelper.Create(starMapSelectionEffect, null, GameObjectHelper.FindInChildren(mapBtn, Settings.MapStar2).transform.position);

                    Singleton<SoundManager>.Instance.PlaySound(SoundID.Star2);
                }, true)).Append(DOVirtual.DelayedCall(0.5f, () =>
                {
                    GameObjectHelper.FindInChildren(mapBtn, Settings.MapStar3).GetComponent<SpriteRenderer>().sprite = starUI;
                    GameObjectHelper.FindInChildren(mapBtn, Settings.MapStar3).transform.DOPunchScale(transform.localScale * 1.5f, 0.5f, 0, 0);
                    GameObjectHelper.Create(starMapSelectionEffect, null, GameObjectHelper.FindInChildren(mapBtn, Settings.MapStar3).transform.position);

                    Singleton<SoundManager>.Instance.PlaySound(SoundID.Star3);
                }, true)).Join(AddScoinAnim(3));
                break;
        }
        return seq;
    }

    /// <summary>
    /// Enables the button and sets the first star slots to starUI without animation. It never
    /// reverts a slot, and any value other than 1 to 3 only enables the button.
    /// </summary>
    void SetStar (GameObject mapBtn, int star)
    {
        mapBtn.GetComponent<NonCanvasButton>().Interactable = true;
        switch (star)
        {
            case 1:
                GameObjectHelper.FindInChildren(mapBtn, Settings.MapStar1).GetComponent<SpriteRenderer>().sprite = starUI;
                break;
            case 2:
                GameObjectHelper.FindInChildren(mapBtn, Settings.MapStar1).GetComponent<SpriteRenderer>().sprite = starUI;
                GameObjectHelper.FindInChildren(mapBtn, Settings.MapStar2).GetComponent<SpriteRenderer>().sprite = starUI;
                break;
            case 3:
                GameObjectHelper.FindInChildren(mapBtn, Settings.MapStar1).GetComponent<SpriteRenderer>().sprite = starUI;
                GameObjectHelper.FindInChildren(mapBtn, Settings.MapStar2).GetComponent<SpriteRenderer>().sprite = starUI;
                GameObjectHelper.FindInChildren(mapBtn, Settings.MapStar3).GetComponent<SpriteRenderer>().sprite = starUI;
                break;
        }
    }	
    
    /// <summary>
    /// Opens the play popup for the level rather than starting it.
    /// </summary>
    public void SelectLevel (int level)
	{		
        Singleton<PopupManager>.Instance.OpenPopupPlayLevel(level);

        Singleton<SoundManager>.Instance.PlaySound(SoundID.ButtonOpen);
    }

    /// <summary>
    /// Adds one energy directly, with no cost or check in this method.
    /// </summary>
    public void AddEnergy()
    {
        Singleton<StatsManager>.Instance.IncreaseEnergy(1);

        Singleton<SoundManager>.Instance.PlaySound(SoundID.ButtonOpen);
    }

    /// <summary>
    /// If game services are not initialized yet, a tap only starts initialization and the board
    /// appears on a later tap. No leaderboard name is passed, so this and ShowStarsLeaderboard open
    /// the same UI.
    /// </summary>
    public void ShowScoresLeaderboard()
    {
        if (GameServiceManager.IsInitialized())
        {
            GameServiceManager.ShowLeaderboardUI(); 
        }
        else
        {
            GameServiceManager.Init();
        }

        Singleton<SoundManager>.Instance.PlaySound(SoundID.ButtonOpen);
    }

    /// <summary>
    /// Same flow as ShowScoresLeaderboard, including the init-only first tap.
    /// </summary>
    public void ShowStarsLeaderboard()
    {
        if (GameServiceManager.IsInitialized())
        {
            GameServiceManager.ShowLeaderboardUI();
        }
        else
        {
            GameServiceManager.Init();
        }

        Singleton<SoundManager>.Instance.PlaySound(SoundID.ButtonOpen);
    }

    public void OpenPopupShowSkin()
    {
        Singleton<PopupManager>.Instance.OpenPopupChangeSkin();
        Singleton<SoundManager>.Instance.PlaySound(SoundID.ButtonOpen);
    }

    public void OpenPopupStats()
    {
        Singleton<PopupManager>.Instance.OpenPopupUserStats();
        Singleton<SoundManager>.Instance.PlaySound(SoundID.ButtonOpen);
    }

    /// <summary>
    /// Opens the coin offer with no shortfall and InsufficientType.None, unlike CheckSCoin, which
    /// passes the missing amount.
    /// </summary>
    public void OpenPopupSuggestCoin()
    {
        Singleton<PopupManager>.Instance.OpenPopupSuggestScoin(0, true, InsufficientType.None);
        Singleton<SoundManager>.Instance.PlaySound(SoundID.ButtonOpen);
    }

    public void OpenPopupSuggestEnergy()
    {
        Singleton<PopupManager>.Instance.OpenPopupSuggestEnergy(true);
        Singleton<SoundManager>.Instance.PlaySound(SoundID.ButtonOpen);
    }

    /// <summary>
    /// Scrolls the map content toward the given button, changing only its y, which is derived from
    /// the button's world y by the fixed scale and offset. A button at world y 10 gives about 4050
    /// - 1002.5 = 3047.5. The camera is looked up once, and on each tween step it is updated when
    /// present.
    /// </summary>
    void GoToBtn(Transform btn)
    {
        Vector2 end = new Vector2(mapContentPanel.anchoredPosition.x, -btn.position.y / 0.0099753095f + 4050f);
        var camera = FindObjectOfType<CameraMovement>();
        mapContentPanel.DOAnchorPos(end, 1.0f).SetEase(Ease.OutSine).OnUpdate(() =>
        {
            if(camera)
                camera.CameraPosUpdate();
        });
        // Stored as soon as the scroll starts, so SettingLevelBtn can restore this target on the
        // next visit even if the tween is cut short.
        Singleton<MapManager>.Instance.lastLevelPos = end;
    }

    /// <summary>
    /// Buys chapter 2 after a coin check and a confirmation popup. On confirm the price is deducted
    /// first. If Chapter2Level has no record, one is created through FinishLevel with zeros,
    /// hightestLevel jumps to it and the data is saved. The deduction happens whether or not the
    /// record already exists, and the map is then rebuilt.
    /// </summary>
    public void UnlockChapter2()
    {
        if (!CheckSCoin(Settings.UnlockChapterPrice))
            return;
        Singleton<PopupManager>.Instance.OpenPopupNotificationConfirm(StringConstrain.UnlockMapConfirmTitleFormat(2), 
                    StringConstrain.UnlockMapConfirmMsgFormat(Settings.UnlockChapterPrice), delegate ()
                     {
                         Singleton<StatsManager>.Instance.DecreaseScoin(Settings.UnlockChapterPrice);
                         int chapter2Level = Settings.Chapter2Level;
                         if (!Singleton<MapManager>.Instance.CheckLevel(chapter2Level))
                         {
                             Singleton<MapManager>.Instance.FinishLevel(0, 0, chapter2Level);
                             UserData.Instance.HightestLevel = chapter2Level;
                             UserData.Instance.Save();
                         }
                         SettingLevelBtn();
                     });
    }
	
	/// <summary>
	/// Same flow as UnlockChapter2 for Settings.Chapter3Level. This method does not require chapter
	/// 2 itself; its button is only shown in the range SettingLevelBtn sets.
	/// </summary>
	public void UnlockChapter3()
    {
        if (!CheckSCoin(Settings.UnlockChapterPrice))
            return;
        Singleton<PopupManager>.Instance.OpenPopupNotificationConfirm(StringConstrain.UnlockMapConfirmTitleFormat(3), 
                    StringConstrain.UnlockMapConfirmMsgFormat(Settings.UnlockChapterPrice), delegate ()
                     {
                         Singleton<StatsManager>.Instance.DecreaseScoin(Settings.UnlockChapterPrice);
                         int chapter3Level = Settings.Chapter3Level;
                         if (!Singleton<MapManager>.Instance.CheckLevel(chapter3Level))
                         {
                             Singleton<MapManager>.Instance.FinishLevel(0, 0, chapter3Level);
                             UserData.Instance.HightestLevel = chapter3Level;
                             UserData.Instance.Save();
                         }
                         SettingLevelBtn();
                     });
    }

    /// <summary>
    /// Returns whether the balance covers cost, truncating Scoin to int first. If not, opens the
    /// coin offer with the shortfall: cost 100 and balance 60 ask for 40.
    /// </summary>
    bool CheckSCoin(int cost)
    {
        if ((int)UserData.Instance.Scoin < cost)
        {
            Singleton<PopupManager>.Instance.OpenPopupSuggestScoin(cost - (int)UserData.Instance.Scoin, false, InsufficientType.UnlockMap);
            return false;
        }
        else return true;
    }

    /// <summary>
    /// Unlike the other popup handlers, plays no button sound.
    /// </summary>
    public void OpenSetting()
    {
        Singleton<PopupManager>.Instance.OpenPopupMapSetting();
    }
}

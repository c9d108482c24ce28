using System;
using UnityEngine;
using UnityEngine.UI;

public enum InsufficientType { None, UnlockMap }

/// <summary>
/// Opens the popups that the scene hands in, filling their texts from the call.
/// </summary>
public class PopupManager : MonoBehaviour
{
    public GameObject popupPlayLevel, popupChangeSkin, popupUserStats, popupSuggestScoin, popupSuggestEnergy, popupNotificationConfirm, popupMapSetting;
    public Text playLevelText, suggestScoinText, confirmTitleText, confirmMessageText;

    private Action _confirmAction;

    public void OpenPopupPlayLevel(int level)
    {
        playLevelText.text = "Level " + level;
        popupPlayLevel.SetActive(true);
    }

    public void OpenPopupChangeSkin()
    {
        popupChangeSkin.SetActive(true);
    }

    public void OpenPopupUserStats()
    {
        popupUserStats.SetActive(true);
    }

    /// <summary>
    /// amount is the number of coins missing.
    /// </summary>
    public void OpenPopupSuggestScoin(int amount, bool fromMapButton, InsufficientType type)
    {
        suggestScoinText.text = amount.ToString();
        popupSuggestScoin.SetActive(true);
    }

    public void OpenPopupSuggestEnergy(bool fromMapButton)
    {
        popupSuggestEnergy.SetActive(true);
    }

    public void OpenPopupNotificationConfirm(string title, string message, Action onConfirm)
    {
        confirmTitleText.text = title;
        confirmMessageText.text = message;
        _confirmAction = onConfirm;
        popupNotificationConfirm.SetActive(true);
    }

    /// <summary>
    /// The confirm popup's OK button: closes it and runs its action once.
    /// </summary>
    public void OnConfirmOk()
    {
        popupNotificationConfirm.SetActive(false);
        Action action = _confirmAction;
        _confirmAction = null;
        if (action != null)
            action();
    }

    public void OpenPopupMapSetting()
    {
        popupMapSetting.SetActive(true);
    }
}

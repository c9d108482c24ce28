using UnityEngine;

/// <summary>
/// Changes the player's energy and coins in UserData.
/// </summary>
public class StatsManager : MonoBehaviour
{
    public void IncreaseEnergy(int amount)
    {
        UserData.Instance.Energy += amount;
        UserData.Instance.Save();
    }

    public void DecreaseScoin(int amount)
    {
        UserData.Instance.Scoin -= amount;
        UserData.Instance.Save();
    }

    public void SetEarnScoin(int value)
    {
        UserData.Instance.EarnScoin = value;
    }
}

/*
 * Adds amounts to SaveSystem's Money and Xp, which count from zero when unset.
 */
using UnityEngine;

public class MoneyPanelScript : MonoBehaviour
{
    public static void AddMoney(int amount)
    {
        SaveSystem.SetInt("Money", SaveSystem.GetInt("Money") + amount);
    }

    public static void AddXp(int amount)
    {
        SaveSystem.SetInt("Xp", SaveSystem.GetInt("Xp") + amount);
    }
}

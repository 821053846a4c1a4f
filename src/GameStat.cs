/*
 * Holds lifetime player totals (fruit eaten per kind, cakes passed, achievements, cats unlocked)
 * and one unlock flag per cat, and fills them all from PlayerPrefs in a single readLocal call. The
 * struct has no write path of its own, so it only mirrors what is already stored under these keys.
 */
using UnityEngine;

public struct GameStat
{
    public int totalFruitEaten;
    public int totalAppleEaten;
    public int totalBananaEaten;
    public int totalKiwiEaten;
    public int totalOrangeEaten;
    public int totalPapayaEaten;
    public int totalPineappleEaten;
    public int totalWatermelonEaten;
    public int totalCakePassed;
    public int achievements;
    public int totalCatUnlocked;
    public bool chocoUnlocked;
    public bool vanillaUnlocked;
    public bool mrWhiteUnlocked;
    public bool holaUnlocked;
    public bool puddinUnlocked;
    public bool luckyUnlocked;
    public bool sushiUnlocked;
    public bool panUnlocked;
    public bool batcatUnlocked;
    public bool gingerUnlocked;

    /// <summary>
    /// Each field reads its own key, so a key that was never stored yields PlayerPrefs' default of
    /// 0. Renaming a key here loses the link to previously saved data.
    /// </summary>
    public void readLocal()
    {
        totalFruitEaten = PlayerPrefs.GetInt("TotalFruitEaten");
        totalAppleEaten = PlayerPrefs.GetInt("TotalAppleEaten");
        totalBananaEaten = PlayerPrefs.GetInt("TotalBananaEaten");
        totalKiwiEaten = PlayerPrefs.GetInt("TotalKiwiEaten");
        totalOrangeEaten = PlayerPrefs.GetInt("TotalOrangeEaten");
        totalPapayaEaten = PlayerPrefs.GetInt("TotalPapayaEaten");
        totalPineappleEaten = PlayerPrefs.GetInt("TotalPineappleEaten");
        totalWatermelonEaten = PlayerPrefs.GetInt("TotalWatermelonEaten");
        totalCakePassed = PlayerPrefs.GetInt("TotalCakePassed");
        achievements = PlayerPrefs.GetInt("Achievements");
        totalCatUnlocked = PlayerPrefs.GetInt("TotalCatUnlocked");
        // Flags are stored as ints, and only an exact 1 counts as unlocked, so 0, a missing key or
        // any other number such as 2 reads as false.
        chocoUnlocked = PlayerPrefs.GetInt("ChocoUnlocked") == 1;
        vanillaUnlocked = PlayerPrefs.GetInt("VanillaUnlocked") == 1;
        mrWhiteUnlocked = PlayerPrefs.GetInt("MrWhiteUnlocked") == 1;
        holaUnlocked = PlayerPrefs.GetInt("HolaUnlocked") == 1;
        puddinUnlocked = PlayerPrefs.GetInt("PuddinUnlocked") == 1;
        luckyUnlocked = PlayerPrefs.GetInt("LuckyUnlocked") == 1;
        sushiUnlocked = PlayerPrefs.GetInt("SushiUnlocked") == 1;
        panUnlocked = PlayerPrefs.GetInt("PanUnlocked") == 1;
        batcatUnlocked = PlayerPrefs.GetInt("BatcatUnlocked") == 1;
        gingerUnlocked = PlayerPrefs.GetInt("GingerUnlocked") == 1;
    }
}

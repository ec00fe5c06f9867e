/*
 * Serializable level data: round parameters, shop costs, the wave list, medal thresholds and the
 * player's record for that level.
 */
using System;

[Serializable]
public class PlayerData
{
    public bool hasPlayedThrough;
    public int highestScore;
    public int starRating;
}

[Serializable]
public class CostSetting
{
    public int basicPawnCost = 1000;

    public int shieldCost_1 = 1000;
    public int shieldCost_2 = 5000;
    public int shieldCost_3 = 10000;

    public int weaponCost_1 = 5000;
    public int weaponCost_2 = 10000;
    public int weaponCost_3 = 50000;

    public int enemyDestroyValue = 5000;
}

[Serializable]
public class RoundSetting
{
    public Difficulty roundDifficulty;
    public string roundTitle = string.Empty;
    public int roundMatter = 50000;
    public int roundLengthInMin = 5;
    public int portalsUsed = 8;
    public CostSetting costSettings = new CostSetting();
    /// <summary>
    /// Starts as an empty array, so the editor can read its Length and copy it without a null
    /// check.
    /// </summary>
    public Wave[] waves = new Wave[0];

    /// <summary>
    /// Medal thresholds are in points, with gold the highest.
    /// </summary>
    public int goldScore = 150000;
    public int silverScore = 100000;
    public int bronzeScore = 50000;

    public PlayerData playerData = new PlayerData();
}

using System;
using UnityEngine;
using Persistent;

/// <summary>
/// The core loop demo's enemy: its stats and health.
/// </summary>
public class EnemyEntity
{
    public EnemyData data;

    public void Initialize(EnemyData data)
    {
        this.data = data;
    }

    public void TakeDamage(int amount)
    {
        data.stats.hp = Math.Max(0, data.stats.hp - amount);
    }

    public bool IsAlive()
    {
        return data.stats.hp > 0;
    }
}

/// <summary>
/// The core loop demo's cat: starting stats and level thresholds come from Database/Cat.
/// </summary>
public class CatEntity
{
    [Serializable]
    public class LevelData
    {
        public int nextXp;
    }

    [Serializable]
    class Config
    {
        public Stats stats;
        public int statPointsPerLevel;
        public LevelData[] levels;
    }

    public CatData data;
    public int extraStatPoints;
    public LevelData currentLevelData;
    /// <summary>
    /// Whether the last AddXp call raised the level.
    /// </summary>
    public bool wasLeveledUp;

    Config config;

    public CatEntity()
    {
        config = JsonUtility.FromJson<Config>(Resources.Load<TextAsset>("Database/Cat").text);
        data.stats = config.stats;
        currentLevelData = config.levels[data.stats.level - 1];
    }

    /// <summary>
    /// Spends one stat point on `amount` max hp; current hp is left to RestoreHp.
    /// </summary>
    public void AddHp(int amount)
    {
        extraStatPoints--;
        data.stats.maxhp += amount;
    }

    public void AddPDmg(int amount)
    {
        extraStatPoints--;
        data.stats.pdmg += amount;
    }

    public void RestoreHp()
    {
        data.stats.hp = data.stats.maxhp;
    }

    /// <summary>
    /// xp counts within the current level: each threshold passed is subtracted, raises the level
    /// and gives stat points. The last level in the data file is the cap.
    /// </summary>
    public void AddXp(int amount)
    {
        wasLeveledUp = false;
        data.stats.xp += amount;

        while (data.stats.level < config.levels.Length && data.stats.xp >= currentLevelData.nextXp)
        {
            data.stats.xp -= currentLevelData.nextXp;
            data.stats.level++;
            extraStatPoints += config.statPointsPerLevel;
            currentLevelData = config.levels[data.stats.level - 1];
            wasLeveledUp = true;
        }
    }

    public void TakeDamage(int amount)
    {
        data.stats.hp = Math.Max(0, data.stats.hp - amount);
    }

    public bool IsAlive()
    {
        return data.stats.hp > 0;
    }
}

/*
 * Loads fixed tuning and style values once, from a JSON text asset in Resources, into nested
 * serializable classes. JsonUtility matches the JSON keys to these field names, so a key that is
 * missing leaves its field at the type's default.
 */
using System;
using UnityEngine;

/// <summary>
/// Fixed values from Resources/Data/StaticGameData.json; the material there is a blank one.
/// </summary>
public class StaticGameData
{
    public Values values;

    public StaticGameData()
    {
        values = JsonUtility.FromJson<Values>(Resources.Load<TextAsset>("Data/StaticGameData").text);
    }

    [Serializable]
    public class Values
    {
        public Materials materials;
        public Tints tints;
        public Typography typography;
        public Config config;
        public PlayerStats playerStats;
    }

    [Serializable]
    public class Materials
    {
        public Material enemyBodySpriteMaterial;
    }

    [Serializable]
    public class Tints
    {
        public Color buttonHighlightTint;
    }

    [Serializable]
    public class Typography
    {
        public Color lightBrownTextColor;
        public Color goldTextColor;
    }

    [Serializable]
    public class Config
    {
        public float touchAttackMoveDelay;
    }

    [Serializable]
    public class PlayerStats
    {
        /// <summary>
        /// Game.Awake copies baseHealth into combat.hp and baseMana into combat.maxMana.
        /// </summary>
        public int baseHealth;
        public int baseMana;
        public int startingGold;
    }
}

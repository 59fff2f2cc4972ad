/*
 * Describes a flat snapshot of a game that JsonUtility can serialize. Reactive values become plain
 * ints, collections become arrays of small serializable records, and the current quests are stored
 * as ids with their index and subIndex.
 */
using System;
using UnityEngine;

/// <summary>
/// One saved game, the fields SaveManager writes and reads.
/// </summary>
[Serializable]
public class SaveObject
{
    public int level;
    public int xp;
    public int health;
    public int mana;
    public int defence;
    public int gold;
    public Vector3 checkpoint;

    public EquipmentSaveObject[] equipmentObtained;
    /// <summary>
    /// Shaped like player.equipment.equipped: the index is the PartType byte and -1 marks an empty
    /// part.
    /// </summary>
    public int[] equipmentEquipped;
    public SkillSaveObject[] skillsObtained;
    public string[] skillsEquipped;

    public QuestSaveObject[] questsCompleted;
    public string mainQuestId;
    public int mainQuestIndex;
    public int mainQuestSubIndex;
    public string sideQuestId;
    public int sideQuestIndex;
    public int sideQuestSubIndex;

    public ChestSaveObject[] chestsCollected;
    public MetaSaveObject[] monumentsVisited;
    public MetaSaveObject[] cavesCompleted;
    /// <summary>
    /// The Unlockables flags as their int value, e.g. Skills gives 1 and None gives 0.
    /// </summary>
    public int unlocks;
}

[Serializable]
public class SkillSaveObject
{
    public string id;
    public int level;
}

[Serializable]
public class EquipmentSaveObject
{
    public int id;
    public int level;
}

[Serializable]
public class QuestSaveObject
{
    public string id;
}

[Serializable]
public class ChestSaveObject
{
    public string id;
    /// <summary>
    /// A long rather than a DateTime, since JsonUtility does not serialize DateTime;
    /// SaveUtil.GetTimestamp produces UTC ticks of this kind.
    /// </summary>
    public long timestamp;
}

[Serializable]
public class MetaSaveObject
{
    public string id;
    public long timestamp;
}

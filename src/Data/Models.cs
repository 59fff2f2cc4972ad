using System;
using UniRx;

namespace CatQuest.Data.Static.EquipData
{
    /// <summary>The equipment parts; the byte value indexes player.equipment.equipped.</summary>
    public enum PartType : byte { Head, Body, Weapon }
}

[Flags]
public enum Unlockables
{
    None = 0,
    Skills = 1
}

/// <summary>A collected chest, completed cave or visited monument.</summary>
public class CollectionData
{
    public string id;
    public DateTime timestamp;
}

public class Inventory
{
    public ReactiveCollection<string> items = new ReactiveCollection<string>();
}

public class Equipment
{
    public int id;
    public ReactiveProperty<int> level;

    public Equipment(int id, int level)
    {
        this.id = id;
        this.level = new ReactiveProperty<int>(level);
    }
}

/// <summary>A skill's entry in Data/Skills: upgradeCosts[n] is the gold from level n to n + 1.</summary>
[Serializable]
public class SkillData
{
    public string id;
    public int[] upgradeCosts;
}

public class Skill
{
    public SkillData data;
    public int level;

    public Skill(SkillData data)
    {
        this.data = data;
    }
}

public class Quest
{
    public readonly string id;
    public readonly bool isMainQuest;
    public int index { get; private set; }
    public int subIndex { get; private set; }
    public bool isComplete { get; private set; }

    public Quest(string id, bool isMainQuest)
    {
        this.id = id;
        this.isMainQuest = isMainQuest;
        SetIndex(0, -1);
    }

    public void SetIsComplete(bool complete)
    {
        isComplete = complete;
    }

    public void SetIndex(int index, int subIndex)
    {
        this.index = index;
        this.subIndex = subIndex;
    }
}

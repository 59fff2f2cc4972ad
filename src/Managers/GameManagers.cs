using System;
using System.Collections.Generic;
using System.Linq;
using CatQuest.Data.Static.EquipData;
using UnityEngine;

/// <summary>
/// The quests of Resources/Data/Quests (main and side ids) in gameData.world.quests.
/// </summary>
public class QuestManager
{
    readonly Dictionary<string, Quest> quests;

    public QuestManager(GameData gameData)
    {
        quests = gameData.world.quests;
        var list = JsonUtility.FromJson<QuestList>(Resources.Load<TextAsset>("Data/Quests").text);
        foreach (var id in list.main) quests.Add(id, new Quest(id, true));
        foreach (var id in list.side) quests.Add(id, new Quest(id, false));
    }

    public Quest GetQuest(string id)
    {
        Quest quest;
        quests.TryGetValue(id, out quest);
        return quest;
    }

    /// <summary>Every quest back to not complete, at its first step.</summary>
    public void Reset()
    {
        foreach (var q in quests.Values)
        {
            q.SetIsComplete(false);
            q.SetIndex(0, -1);
        }
    }

    public int GetMainQuestsCompletedCount()
    {
        return quests.Values.Count(q => q.isMainQuest && q.isComplete);
    }

    public int GetSideQuestsCompletedCount()
    {
        return quests.Values.Count(q => !q.isMainQuest && q.isComplete);
    }

    [Serializable]
    public class QuestList
    {
        public string[] main;
        public string[] side;
    }
}

/// <summary>
/// The skills of Resources/Data/Skills, one Skill instance per id, and the four skill slots.
/// </summary>
public class SkillManager
{
    readonly GameData gameData;
    readonly Dictionary<string, Skill> skills = new Dictionary<string, Skill>();

    public SkillManager(GameData gameData)
    {
        this.gameData = gameData;
        foreach (var data in JsonUtility.FromJson<SkillList>(Resources.Load<TextAsset>("Data/Skills").text).skills)
        {
            skills.Add(data.id, new Skill(data));
        }
    }

    public Skill GetSkill(string id)
    {
        Skill skill;
        skills.TryGetValue(id, out skill);
        return skill;
    }

    /// <summary>Puts the skill in the slot, taking it out of any other slot first.</summary>
    public void Equip(Skill skill, int slot)
    {
        Unequip(skill);
        gameData.player.skills.equipped[slot] = skill;
    }

    public void Unequip(Skill skill)
    {
        var equipped = gameData.player.skills.equipped;
        for (int i = 0; i < equipped.Length; i++)
        {
            if (equipped[i] == skill) equipped[i] = null;
        }
    }

    public void ResetSkills()
    {
        foreach (var skill in skills.Values) skill.level = 0;
        Array.Clear(gameData.player.skills.equipped, 0, gameData.player.skills.equipped.Length);
    }

    /// <summary>Gold from the skill's level to the next; past the table the last cost holds.</summary>
    public int GetSkillUpgradeCost(Skill skill)
    {
        var costs = skill.data.upgradeCosts;
        return costs[Math.Min(skill.level, costs.Length - 1)];
    }

    [Serializable]
    public class SkillList
    {
        public SkillData[] skills;
    }
}

/// <summary>Equipped ids per part in player.equipment.equipped.</summary>
public class EquipmentManager
{
    readonly GameData gameData;

    public EquipmentManager(GameData gameData)
    {
        this.gameData = gameData;
    }

    public void Equip(int id, PartType part)
    {
        gameData.player.equipment.equipped[(byte)part] = id;
    }

    public void UnEquip(PartType part)
    {
        gameData.player.equipment.equipped[(byte)part] = -1;
    }
}

/*
 * Holds the in-memory state of one game, split into player, system and world parts. The managers
 * take these by reference; QuestManager, for example, fills world.quests with its Quest objects.
 * Most player values are UniRx reactive properties and collections, so other code can observe
 * changes. The equipped arrays, the current quests and the SystemData flags are plain fields that
 * notify no one when they change. The defaults describe a fresh game: level 1, zero gold and XP,
 * every equipment part empty, four empty skill slots and no unlocks.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;

/// <summary>
/// The live state of a game; SaveManager copies it to and from a SaveObject.
/// </summary>
public class GameData
{
    public PlayerData player = new PlayerData();
    public SystemData system = new SystemData();
    public WorldData world = new WorldData();

    public class PlayerData
    {
        public CombatData combat = new CombatData();
        public ProgressionData progression = new ProgressionData();
        public CurrencyData currency = new CurrencyData();
        public WorldMapData worldmap = new WorldMapData();
        public Inventory inventory = new Inventory();
        public EquipmentData equipment = new EquipmentData();
        public SkillsData skills = new SkillsData();
        public MetaData meta = new MetaData();
        public QuestData quest = new QuestData();
    }

    public class ProgressionData
    {
        /// <summary>
        /// Starts at 1; every other int here starts at 0.
        /// </summary>
        public ReactiveProperty<int> level = new ReactiveProperty<int>(1);
        public ReactiveProperty<int> xp = new ReactiveProperty<int>();
    }

    public class CurrencyData
    {
        public ReactiveProperty<int> gold = new ReactiveProperty<int>();
    }

    public class WorldMapData
    {
        public ReactiveProperty<Vector3> position = new ReactiveProperty<Vector3>();
        public ReactiveProperty<Vector3> lastCheckpoint = new ReactiveProperty<Vector3>();
    }

    public class EquipmentData
    {
        public ReactiveDictionary<int, Equipment> obtained = new ReactiveDictionary<int, Equipment>();
        /// <summary>Equipment id per PartType, -1 when the part is empty.</summary>
        public int[] equipped = { -1, -1, -1 };
    }

    public class SkillsData
    {
        public ReactiveCollection<Skill> obtained = new ReactiveCollection<Skill>();
        /// <summary>
        /// Four slots, null when empty; SkillManager.Equip keeps a skill in at most one slot.
        /// </summary>
        public Skill[] equipped = new Skill[4];
    }

    public class MetaData
    {
        /// <summary>
        /// Each entry pairs an id with when it happened; SaveObject keeps that time as ticks.
        /// </summary>
        public ReactiveCollection<CollectionData> chestsCollected = new ReactiveCollection<CollectionData>();
        public ReactiveCollection<CollectionData> cavesCompleted = new ReactiveCollection<CollectionData>();
        public ReactiveCollection<CollectionData> monumentsVisited = new ReactiveCollection<CollectionData>();
        public ReactiveCollection<string> questsCompleted = new ReactiveCollection<string>();
        public ReactiveProperty<Unlockables> unlocks = new ReactiveProperty<Unlockables>(Unlockables.None);
    }

    public class QuestData
    {
        /// <summary>
        /// Plain fields: setting a current quest raises nothing, unlike isOnSideQuest.
        /// </summary>
        public Quest currentMainQuest;
        public Quest currentSideQuest;
        public ReactiveProperty<bool> isOnSideQuest = new ReactiveProperty<bool>();
    }

    public class SystemData
    {
        /// <summary>
        /// Session and UI flags; SaveObject has no fields for any of them.
        /// </summary>
        public bool GameStarted;
        public bool IsTouchDown;
        public bool IsMinimapOpened, IsMinimapOpening, IsMinimapClosing;
        public bool IsInventoryOpened, IsInventoryOpening, IsInventoryClosing;
        public bool IsSystemMenuOpened;
    }

    public class WorldData
    {
        /// <summary>
        /// Filled by QuestManager, keyed by quest id; Dictionary.Add throws if the quest list
        /// repeats an id.
        /// </summary>
        public Dictionary<string, Quest> quests = new Dictionary<string, Quest>();
    }
}

public class CombatData
{
    public ReactiveProperty<int> currentHealth = new ReactiveProperty<int>();
    /// <summary>
    /// Game.Awake sets hp from baseHealth and maxMana from baseMana; the current values start at 0
    /// here.
    /// </summary>
    public ReactiveProperty<int> hp = new ReactiveProperty<int>();
    public ReactiveProperty<int> currentDefence = new ReactiveProperty<int>();
    public ReactiveProperty<int> defence = new ReactiveProperty<int>();
    public ReactiveProperty<int> currentMana = new ReactiveProperty<int>();
    public ReactiveProperty<int> maxMana = new ReactiveProperty<int>();
}

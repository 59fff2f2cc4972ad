/*
 * Keeps one in-memory SaveObject in step with the live game data and writes it to the main save
 * file. Initialize subscribes to game events and copies the matching part of the state (player,
 * skills, equipment, quests, meta) into that object, marking it dirty. A per-frame check then
 * writes the dirty object to disk and clears the flag, and three interval timers write it to
 * separate autosave files. Loading runs the other way: LoadSavedGame or Reset fills the object,
 * and UpdateGameState pushes every field back into the game data and managers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CatQuest.Data.Static.EquipData;
using UniRx;
using UnityEngine;

public class SaveManager : MonoBehaviour
{
    public static readonly string SAVE_FILE_NAME = "save.dat";
    /// <summary>
    /// Becomes true after a successful load or after the per-frame check has written the file.
    /// Reset clears it.
    /// </summary>
    public bool IsSavedGame { get; private set; }
    /// <summary>
    /// Set by every Update*Progress method and polled each frame; the file is written only while
    /// this is true.
    /// </summary>
    public bool IsDirty { get; private set; }

    /// <summary>
    /// The single save object that every event handler writes into and that the disk writes and
    /// autosaves serialize. Load, Reset and SetCurrentSaveObject replace or refill it.
    /// </summary>
    private SaveObject currentSaveObject = new SaveObject();
    private SaveObject cloudSaveObject;
    private bool UploadToCloud;

    private CompositeDisposable uploadSub = new CompositeDisposable();
    private CompositeDisposable downloadSub = new CompositeDisposable();

    public void Initialize()
    {
        IsDirty = false;
        IsSavedGame = false;

        var stream = Game.gameStream;
        var gameData = Game.instance.gameData;

        // Player saves
        stream.EventsOfType<PlayerEvent>()
            .Where(e => e.type == PlayerEvent.EventType.SLEPT)
            .Subscribe(e => UpdateSave(currentSaveObject))
            ;

        // Quest saves
        stream.EventsOfType<QuestEvent>()
            .Where(e => Game.instance.gameData.system.GameStarted)
            .Where(e => e.type == QuestEvent.EventType.QUEST_COMPLETE)
            .Subscribe(e => UpdateSave(currentSaveObject))
            ;

        // Starting or abandoning a quest triggers a full save, not only a quest update, so player,
        // skill, equipment and meta fields are refreshed in the same write.
        stream.EventsOfType<SaveEvent>()
            .Where(e => Game.instance.gameData.system.GameStarted)
            .Where(e =>
                e.type == SaveEvent.EventType.QUEST_STARTED ||
                e.type == SaveEvent.EventType.QUEST_ABANDONED
                )
            .Subscribe(e => UpdateSave(currentSaveObject))
            ;

        // Skill and Equipment saves
        stream.EventsOfType<SkillEvent>()
            .Where(e => Game.instance.gameData.system.GameStarted)
            .Where(e =>
                e.type == SkillEvent.EventType.OBTAINED ||
                e.type == SkillEvent.EventType.UPGRADED ||
                e.type == SkillEvent.EventType.EQUIPPED ||
                e.type == SkillEvent.EventType.UNEQUIPPED
                )
            .Throttle(TimeSpan.FromSeconds(0.5d))
            .Subscribe(e => UpdateSkillProgress(currentSaveObject))
            ;

        // Throttle delays the update until 0.5 s pass with no new matching event. For example,
        // four upgrades 0.2 s apart cause one UpdateEquipmentProgress call, 0.5 s after the last
        // upgrade.
        stream.EventsOfType<EquipmentEvent>()
            .Where(e => Game.instance.gameData.system.GameStarted)
            .Where(e =>
                e.type == EquipmentEvent.EventType.Obtained ||
                e.type == EquipmentEvent.EventType.Upgraded ||
                e.type == EquipmentEvent.EventType.Equipped ||
                e.type == EquipmentEvent.EventType.Unequipped
                )
            .Throttle(TimeSpan.FromSeconds(0.5d))
            .Subscribe(e => UpdateEquipmentProgress(currentSaveObject))
            ;

        // Meta progress saves
        stream.EventsOfType<SaveEvent>()
            .Where(e => Game.instance.gameData.system.GameStarted)
            .Where(e =>
                e.type == SaveEvent.EventType.CAVE_COMPLETED ||
                e.type == SaveEvent.EventType.CHEST_COLLECTED ||
                e.type == SaveEvent.EventType.MONUMENT_VISITED
                )
            .Subscribe(e => UpdateMetaProgress(currentSaveObject))
            ;

        // Player status saves
        stream.EventsOfType<SaveEvent>()
            .Where(e => Game.instance.gameData.system.GameStarted)
            .Where(e =>
                e.type == SaveEvent.EventType.LEVELED_UP ||
                e.type == SaveEvent.EventType.GOLD_CHANGED ||
                e.type == SaveEvent.EventType.EXP_CHANGED
                )
            .Throttle(TimeSpan.FromSeconds(0.5d))
            .Subscribe(v => UpdatePlayerProgress(currentSaveObject))
            ;

        // Force save game
        stream.EventsOfType<SaveEvent>()
            .Where(e => e.type == SaveEvent.EventType.FORCE)
            .Subscribe(e =>
            {
                // UpdateSave goes first because UpdatePlayerProgress sets checkpoint from
                // lastCheckpoint. The next line then replaces it with the current map position;
                // reversing the two would lose the live position.
                UpdateSave(currentSaveObject);
                currentSaveObject.checkpoint = Game.instance.gameData.player.worldmap.position.Value;
            })
            ;

        // Save Quest Reward
        stream.EventsOfType<SaveEvent>()
            .Where(e => e.type == SaveEvent.EventType.QUEST_ITEM_REWARDED)
            .Subscribe(e =>
            {
                // A quest reward refreshes only equipment and quests. Both methods set IsDirty, so
                // the reward reaches disk on the next frame check.
                UpdateEquipmentProgress(currentSaveObject);
                UpdateQuestProgress(currentSaveObject);
            })
            ;

        // Writes are batched here rather than done in each handler. Several updates in one frame
        // mark the object dirty repeatedly but produce a single write.
        Observable.EveryUpdate()
            .SubscribeOn(Scheduler.MainThreadIgnoreTimeScale)
            .Subscribe(_ => {
                if (IsDirty) {
                    SaveUtil.Save(SAVE_FILE_NAME, currentSaveObject);
                    IsDirty = false;
                    IsSavedGame = true;
                }
            })
            ;

        // Each timer fires only while the game has started. The 1, 3 and 5 minute periods give
        // backup files of different ages.
        IObservable<long> autoSaveOne = Observable.Interval(TimeSpan.FromMinutes(1))
            .Where(_ => Game.instance.gameData.system.GameStarted)
            .SubscribeOn(Scheduler.MainThreadIgnoreTimeScale);

        IObservable<long> autoSaveThree = Observable.Interval(TimeSpan.FromMinutes(3))
            .Where(_ => Game.instance.gameData.system.GameStarted)
            .SubscribeOn(Scheduler.MainThreadIgnoreTimeScale);

        IObservable<long> autoSaveFive = Observable.Interval(TimeSpan.FromMinutes(5))
            .Where(_ => Game.instance.gameData.system.GameStarted)
            .SubscribeOn(Scheduler.MainThreadIgnoreTimeScale);

        // Each autosave serializes the in-memory object directly, whether or not its changes have
        // already been flushed to the main save file.
        autoSaveOne.Subscribe(_ => Autosave("autosave1.dat.bak"));
        autoSaveThree.Subscribe(_ => Autosave("autosave3.dat.bak"));
        autoSaveFive.Subscribe(_ => Autosave("autosave5.dat.bak"));
    }

    /// <summary>
    /// Applies the current save object to the game without reading disk. It is used after a load
    /// and after Reset.
    /// </summary>
    public void ReloadSave()
    {
        UpdateGameState(currentSaveObject);
    }

    public void LoadSavedGame()
    {
        // On success the loaded object replaces the current one and is applied at once. On any
        // error the matching message is logged and Reset installs and applies default values
        // instead. An error type not listed logs nothing but still resets.
        SaveUtil.Load(SAVE_FILE_NAME,
            onSuccess: (SaveObject so) =>
            {
                IsSavedGame = true;
                currentSaveObject = so;
                ReloadSave();
            },
            onError: (err) =>
            {
                switch (err.type)
                {
                    case SaveUtil.LoadError.ErrorType.InvalidFileError:
                        Debug.LogError("Invalid save file.");
                        break;
                    case SaveUtil.LoadError.ErrorType.NoFileFoundError:
                        Debug.LogError("Save File not found");
                        break;
                    case SaveUtil.LoadError.ErrorType.ValidationError:
                        Debug.LogError("Save File Validation Error - save file may have been tampered with");
                        break;
                }

                Reset();
            }
            );
    }

    public bool HasSavedGame()
    {
        // A true result does not mean LoadSavedGame will succeed, since loading can still fail
        // with an invalid-file or validation error.
        return SaveUtil.HasSaveFile(SAVE_FILE_NAME);
    }

    /// <summary>
    /// Refreshes every section of the save object from the game data and marks it for the next
    /// per-frame write.
    /// </summary>
    void UpdateSave(SaveObject so)
    {
        UpdatePlayerProgress(so);
        UpdateSkillProgress(so);
        UpdateEquipmentProgress(so);
        UpdateQuestProgress(so);
        UpdateMetaProgress(so);

        IsDirty = true;
    }

    /// <summary>
    /// Copies level, xp, current combat stats, gold and the last checkpoint. Throttled level, gold
    /// and xp events call this directly instead of a full save.
    /// </summary>
    void UpdatePlayerProgress(SaveObject so)
    {
        var gameData = Game.instance.gameData;

        // player progression
        so.level = gameData.player.progression.level.Value;
        so.xp = gameData.player.progression.xp.Value;

        // player combat stats
        so.health = gameData.player.combat.currentHealth.Value;
        so.mana = gameData.player.combat.currentMana.Value;
        so.defence = gameData.player.combat.currentDefence.Value;

        // player money
        so.gold = gameData.player.currency.gold.Value;

        // player position
        so.checkpoint = gameData.player.worldmap.lastCheckpoint.Value;

        IsDirty = true;
    }

    void UpdateSkillProgress(SaveObject so)
    {
        var gameData = Game.instance.gameData;

        // Each obtained skill is stored as its data id plus its level. UpdateGameState looks the
        // skill up by id again through the skill manager.
        so.skillsObtained = gameData.player.skills.obtained.Select(skill => new SkillSaveObject()
        {
            id = skill.data.id,
            level = skill.level,
        }).ToArray();

        // An empty equip slot is null, so its entry is null. The loader skips null or empty ids,
        // which keeps the slot positions intact.
        so.skillsEquipped = gameData.player.skills.equipped.Select(skill => skill?.data.id).ToArray();

        IsDirty = true;
    }

    void UpdateEquipmentProgress(SaveObject so)
    {
        var gameData = Game.instance.gameData;

        // Obtained equipment is kept in a dictionary keyed by id. Only its values are stored, and
        // the loader rebuilds the keys from each entry's id.
        so.equipmentObtained = gameData.player.equipment.obtained.Values.Select(eq => new EquipmentSaveObject()
        {
            id = eq.id,
            level = eq.level.Value,
        }).ToArray();

        // The ToArray copy keeps later changes to the live equipped slots out of the save. An
        // entry of -1 marks an empty slot.
        so.equipmentEquipped = gameData.player.equipment.equipped.Select(i => i).ToArray();

        IsDirty = true;
    }

    void UpdateQuestProgress(SaveObject so)
    {
        var gameData = Game.instance.gameData;

        // Only quests flagged complete are stored, by id alone. Quests that are in progress are
        // kept only through the current main and side fields below.
        so.questsCompleted = gameData.world.quests.Values.Where(quest => quest.isComplete).Select(quest => new QuestSaveObject()
        {
            id = quest.id
        }).ToArray();

        // A missing current quest is stored as a null id with index and sub-index -1. The loader
        // treats a null or empty id as no quest.
        so.mainQuestId = gameData.player.quest.currentMainQuest != null ? gameData.player.quest.currentMainQuest.id : null;
        so.mainQuestIndex = gameData.player.quest.currentMainQuest != null ? gameData.player.quest.currentMainQuest.index : -1;
        so.mainQuestSubIndex = gameData.player.quest.currentMainQuest != null ? gameData.player.quest.currentMainQuest.subIndex : -1;

        so.sideQuestId = gameData.player.quest.currentSideQuest != null ? gameData.player.quest.currentSideQuest.id : null;
        so.sideQuestIndex = gameData.player.quest.currentSideQuest != null ? gameData.player.quest.currentSideQuest.index : -1;
        so.sideQuestSubIndex = gameData.player.quest.currentSideQuest != null ? gameData.player.quest.currentSideQuest.subIndex : -1;

        IsDirty = true;
    }

    void UpdateMetaProgress(SaveObject so)
    {
        var gameData = Game.instance.gameData;

        // Collection dates go through SaveUtil.GetTimestamp, and the loader reverses the
        // conversion with SaveUtil.GetDateTime.
        so.chestsCollected = gameData.player.meta.chestsCollected.Select(chest => new ChestSaveObject
        {
            id = chest.id,
            timestamp = SaveUtil.GetTimestamp(chest.timestamp)
        }).ToArray();

        // The unlocks value is stored as its int value, and UpdateGameState casts it back to
        // Unlockables.
        so.unlocks = (int) gameData.player.meta.unlocks.Value;

        so.monumentsVisited = gameData.player.meta.monumentsVisited.Select(datum => new MetaSaveObject
        {
            id = datum.id,
            timestamp = SaveUtil.GetTimestamp(datum.timestamp)
        }).ToArray();

        so.cavesCompleted = gameData.player.meta.cavesCompleted.Select(datum => new MetaSaveObject
        {
            id = datum.id,
            timestamp = SaveUtil.GetTimestamp(datum.timestamp)
        }).ToArray();

        IsDirty = true;
    }

    /// <summary>
    /// Rebuilds the game state from a save object. Each collection is cleared before it is
    /// refilled, so the result never mixes old and loaded data.
    /// </summary>
    void UpdateGameState(SaveObject so)
    {
        var gameData = Game.instance.gameData;

        // player progression
        gameData.player.worldmap.lastCheckpoint.Value = so.checkpoint;
        // Both the checkpoint and the live position are set to the saved checkpoint, so a loaded
        // game starts at the checkpoint.
        gameData.player.worldmap.position.Value = so.checkpoint;
        gameData.player.progression.level.Value = so.level;
        gameData.player.progression.xp.Value = so.xp;
        gameData.player.currency.gold.Value = so.gold;

        // inventory
        gameData.player.inventory.items.Clear();

        // equipment
        for (byte i = 0; i < 3; ++i) {
            // All three equipment slots are unequipped before the obtained list is cleared, so
            // nothing stays equipped that is not owned.
            Game.instance.equipmentManager.UnEquip(((PartType) i));
        }
        gameData.player.equipment.obtained.Clear();
        foreach (var ob in so.equipmentObtained)
        {
            var eq = new Equipment(ob.id, ob.level);
            // Obtained equipment must be rebuilt before the equip loop below, because equipping
            // looks items up by id.
            gameData.player.equipment.obtained.Add(ob.id, eq);
        }

        for (int i = 0; i < so.equipmentEquipped.Length; i++)
        {
            int equipId = so.equipmentEquipped[i];

            if (equipId != -1)
            {
                // The array index is the slot. Index i is cast to PartType, so entry 0 goes to the
                // part type with value 0.
                Game.instance.equipmentManager.Equip(equipId, (PartType) ((byte) i));
            }
        }

        Game.instance.skillManager.ResetSkills();
        gameData.player.skills.obtained.Clear();
        for (int i = 0; i < 4; ++i)
        {
            // Clears all four skill slots. This matches the four-entry skillsEquipped array that
            // ResetSaveObject creates.
            gameData.player.skills.equipped[i] = null;
        }
        
        for (int i = 0; i < so.skillsObtained.Length; ++i)
        {
            var ob = so.skillsObtained[i];
            var skill = Game.instance.skillManager.GetSkill(ob.id);

            // The save's level is written onto the skill object the manager returns, and that
            // object is then added to the obtained list.
            skill.level = ob.level;
            gameData.player.skills.obtained.Add(skill);
        }

        for (int i = 0; i < so.skillsEquipped.Length; ++i)
        {
            var equippedId = so.skillsEquipped[i];

            if (!String.IsNullOrEmpty(equippedId))
            {
                // A skill is equipped into slot i, the same position it had in the saved array.
                Game.instance.skillManager.Equip(
                    Game.instance.skillManager.GetSkill(equippedId), 
                    i
                    );
            }
        }

        // Collectibles
        gameData.player.meta.chestsCollected.Clear();
        foreach (var c in so.chestsCollected)
        {
            gameData.player.meta.chestsCollected.Add(new CollectionData()
            {
                id = c.id,
                timestamp = SaveUtil.GetDateTime(c.timestamp)
            });
        }

        // Quests
        gameData.player.meta.questsCompleted.Clear();
        // The quest manager is reset before completed quests are marked again. A saved id missing
        // from world.quests is skipped without error.
        Game.instance.questManager.Reset();
        gameData.player.quest.isOnSideQuest.Value = false;
        foreach (var qSO in so.questsCompleted)
        {
            Quest q;

            if (gameData.world.quests.TryGetValue(qSO.id, out q))
            {
                q.SetIsComplete(true);
                gameData.player.meta.questsCompleted.Add(q.id);
            }
        }

        if (!String.IsNullOrEmpty(so.sideQuestId))
        {
            var sideQuest = Game.instance.questManager.GetQuest(so.sideQuestId);
            // The quest's progress is restored from the saved index and sub-index before it
            // becomes the current side quest.
            sideQuest.SetIndex(so.sideQuestIndex, so.sideQuestSubIndex);
            gameData.player.quest.currentSideQuest = sideQuest;
            gameData.player.quest.isOnSideQuest.Value = true;
        }
        else
        {
            gameData.player.quest.currentSideQuest = null;
            gameData.player.quest.isOnSideQuest.Value = false;
        }
        if (!String.IsNullOrEmpty(so.mainQuestId))
        {
            var mainQuest = Game.instance.questManager.GetQuest(so.mainQuestId);
            mainQuest.SetIndex(so.mainQuestIndex, so.mainQuestSubIndex);
            gameData.player.quest.currentMainQuest = mainQuest;
        }
        else
        {
            gameData.player.quest.currentMainQuest = null;
        }

        // Unlocks
        gameData.player.meta.unlocks.Value = Unlockables.None;
        // A UniRx ReactiveProperty does not notify when a value equal to the current one is
        // assigned. Setting None first makes subscribers see the saved flags even when they equal
        // the previous value, unless the saved value is itself None.
        gameData.player.meta.unlocks.Value = (Unlockables) so.unlocks;

        // Caves
        gameData.player.meta.cavesCompleted.Clear();
        foreach (var cave in so.cavesCompleted)
        {
            gameData.player.meta.cavesCompleted.Add(new CollectionData()
            {
                id = cave.id,
                timestamp = SaveUtil.GetDateTime(cave.timestamp)
            });
        }

        // Monuments
        gameData.player.meta.monumentsVisited.Clear();
        foreach (var monument in so.monumentsVisited)
        {
            gameData.player.meta.monumentsVisited.Add(new CollectionData()
            {
                id = monument.id,
                timestamp = SaveUtil.GetDateTime(monument.timestamp)
            });
        }

        // Compatibility checks
        if (!Game.instance.IsUnlocked(Unlockables.Skills))
        {
            // Unequip all and refund their gold
            for (int i = 0; i < so.skillsEquipped.Length; ++i)
            {
                var equippedId = so.skillsEquipped[i];

                if (!String.IsNullOrEmpty(equippedId))
                {
                    Game.instance.skillManager.Unequip(
                        Game.instance.skillManager.GetSkill(equippedId)
                    );

                    // The slot is blanked in the save object itself so the unequip is kept on the
                    // next save.
                    so.skillsEquipped[i] = String.Empty;
                }
            }
            
            if (so.skillsObtained.Length > 0)
            {
                for (int i = 0; i < so.skillsObtained.Length; ++i)
                {
                    var ob = so.skillsObtained[i];
                    var skill = Game.instance.skillManager.GetSkill(ob.id);

                    skill.level = ob.level;

                    int refund = 0;
                    
                    // Refunds every upgrade by lowering the level one step at a time and adding
                    // the cost at each new level. For level 3 the loop adds the costs looked up at
                    // levels 2, 1 and 0, then stops at level 0.
                    while (skill.level > 0)
                    {
                        skill.level--;
                        refund += Game.instance.skillManager.GetSkillUpgradeCost(skill);
                    }

                    gameData.player.currency.gold.Value += refund;
                    gameData.player.skills.obtained.Remove(skill);
                }

                // The refunded skills are emptied from the save, and gold is re-read so the save
                // holds the total after refunds.
                so.skillsObtained = new SkillSaveObject[] {};
                so.gold = gameData.player.currency.gold.Value;
            }
        }

        // Player Combat Stats
        gameData.player.combat.currentHealth.Value = so.health;
        gameData.player.combat.currentMana.Value = so.mana;
        gameData.player.combat.currentDefence.Value = so.defence;
    }

    /// <summary>
    /// Loads default values and applies them. Both flags are cleared afterwards, so the defaults
    /// are not written until a save event marks the object dirty again.
    /// </summary>
    public void Reset()
    {
        ResetSaveObject(currentSaveObject);
        ReloadSave();

        IsDirty = false;
        IsSavedGame = false;
    }

    /// <summary>
    /// Fills the object with new-game values: level 1, base stats, starting gold, the origin as
    /// checkpoint, and empty collections.
    /// </summary>
    void ResetSaveObject(SaveObject saveObject)
    {
        var gameData = Game.instance.gameData;
        var gameValues = Game.instance.staticGameData.values;

        saveObject.level = 1;
        saveObject.xp = 0;
        saveObject.health = gameValues.playerStats.baseHealth;
        saveObject.mana = gameValues.playerStats.baseMana;
        saveObject.defence = 0;
        saveObject.gold = gameValues.playerStats.startingGold;
        saveObject.checkpoint = new Vector3(0f, 0f, 0f);

        saveObject.equipmentObtained = new EquipmentSaveObject[] { };
        // Three -1 entries mean three empty equipment slots, matching the three slots
        // UpdateGameState unequips.
        saveObject.equipmentEquipped = new [] { -1, -1, -1 };
        saveObject.skillsObtained = new SkillSaveObject[] { };
        // Four null entries mean four empty skill slots. The loader skips them because they are
        // null.
        saveObject.skillsEquipped = new string[4];

        saveObject.chestsCollected = new ChestSaveObject[] { };
        saveObject.questsCompleted = new QuestSaveObject[] { };

        saveObject.mainQuestId = "MainQuest_001";
        saveObject.mainQuestIndex = 0;
        // A sub-index of -1 is the same value used elsewhere for "no quest". Here it is paired
        // with main quest index 0.
        saveObject.mainQuestSubIndex = -1;
        saveObject.sideQuestId = null;
        saveObject.sideQuestIndex = -1;
        saveObject.sideQuestSubIndex = -1;
        saveObject.unlocks = 0;
        saveObject.monumentsVisited = new MetaSaveObject[]{};
        saveObject.cavesCompleted = new MetaSaveObject[]{};
    }

    void OnGameSaved(bool success)
    {
    }

    void OnSavedGameFetched(bool success, string jsonData)
    {
    }

    public bool HasCloudSavedGame()
    {
        // True only while a cloud save object is held. UnloadCloudSave sets it back to null.
        return cloudSaveObject != null;
    }

    public void LoadCloudSave()
    {
        // Replaces the current save object without applying it. ReloadSave must be called for the
        // game state to reflect it.
        currentSaveObject = cloudSaveObject;
    }

    public void UnloadCloudSave()
    {
        cloudSaveObject = null;
    }

    public void DownloadSavedGame()
    {
        Debug.Log("SaveManager - download saved game");
    }

    public void UploadSavedGame()
    {
        Debug.Log("SaveManager - upload saved game");
    }

    public void BackupLastSave()
    {
        // Backs up the main save file by its name through SaveUtil.
        SaveUtil.Backup(SAVE_FILE_NAME);
    }

    /// <summary>
    /// Autosave game. Overwrites file (filename) with the current save.
    /// </summary>
    /// <param name="filename">Filename to backup file to.</param>
    public void Autosave(string filename)
    {
        // The save is written to a .tmp file first, so the old file is deleted only after the full
        // new contents are on disk. File.Move throws if the destination exists, which is why the
        // delete comes before it; File.Delete does nothing when the file is missing.
        if (currentSaveObject != null)
        {
            var persiststentDataPath = SaveUtil.GetPersistentDataPath();
            var tmpFilePath = System.IO.Path.Combine(persiststentDataPath, string.Format("{0}.tmp", filename));
            var filePath = System.IO.Path.Combine(persiststentDataPath, filename);
            var contents = JsonUtility.ToJson(currentSaveObject, true);

            System.IO.File.WriteAllText(tmpFilePath, contents, System.Text.Encoding.UTF8);
            System.IO.File.Delete(filePath);
            System.IO.File.Move(tmpFilePath, filePath);
        }
    }

    public SaveObject GetCurrentSaveObject()
    {
        // Returns the live object, not a copy. Changes made by the caller end up in the next
        // write.
        return currentSaveObject;
    }

    public void SetCurrentSaveObject(SaveObject so)
    {
        // Replaces the object used by all handlers and disk writes without applying it to the
        // game. ReloadSave does that.
        currentSaveObject = so;
    }
}

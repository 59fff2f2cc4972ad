/*
 * Covers game start-up and the save manager. The tests check the starting state, when save.dat is
 * written and how often, what a load restores, how broken files fall back to defaults,
 * locked-skill refunds, timed backups and the quest-line cutscene. Each test starts a fresh Game
 * through TestGame, which also points persistentDataPath at a new temporary folder, so files never
 * carry over between tests. Saves are triggered by publishing events on Game.gameStream, and a
 * write lands only after a frame is stepped. That is why Force publishes FORCE and then steps
 * once.
 */
using System;
using System.IO;
using System.Linq;
using CatQuest.Data.Static.EquipData;
using UnityEngine;
using Xunit;

public class StartSaveTests
{
    /// <summary>
    /// Paths are built on each call because persistentDataPath changes with every TestGame reset.
    /// </summary>
    static string F(string n) => Path.Combine(Application.persistentDataPath, n);
    static void Pub(object e) => Game.gameStream.Publish(e);
    static void Force() { Pub(new SaveEvent { type = SaveEvent.EventType.FORCE }); Engine.Step(1f / 60f); }

    /// J1: the Game component loads data, makes the managers and initializes saving.
    [Fact]
    public void StartsGame()
    {
        var g = TestGame.Start();
        Assert.Same(g, Game.instance);
        Assert.Equal(100, g.staticGameData.values.playerStats.startingGold);
        Assert.Equal(100, g.gameData.player.combat.hp.Value);
        Assert.Equal(6, g.gameData.world.quests.Count);
        Assert.NotNull(g.skillManager.GetSkill("Fireball"));
        Assert.True(g.sceneManager && g.audioManager && g.input && LocalizationManager.instance != null && g.equipmentManager != null);
        // A SLEPT event followed by one frame is enough to produce a save that HasSavedGame sees.
        Pub(new PlayerEvent { type = PlayerEvent.EventType.SLEPT });
        Engine.Step(1f / 60f);
        Assert.True(g.saveManager.HasSavedGame());
    }

    /// J8: several save events in one frame give one write, next frame, with the game data's values.
    [Fact]
    public void SavesOncePerFrame()
    {
        var g = TestGame.Start();
        var p = g.gameData.player;
        p.progression.level.Value = 3;
        p.currency.gold.Value = 321;
        // Both events only mark the manager dirty. No file exists until a frame is stepped, which
        // here happens inside Force.
        Pub(new SaveEvent { type = SaveEvent.EventType.QUEST_ITEM_REWARDED });
        Pub(new PlayerEvent { type = PlayerEvent.EventType.SLEPT });
        Assert.True(g.saveManager.IsDirty);
        Assert.False(File.Exists(F("save.dat")));
        Force();
        Assert.False(g.saveManager.IsDirty);
        Assert.True(g.saveManager.IsSavedGame);
        // save.dat is a SaveFile wrapper whose data field holds a second JSON string, the
        // SaveObject, so it is parsed twice.
        var so = JsonUtility.FromJson<SaveObject>(JsonUtility.FromJson<SaveUtil.SaveFile>(File.ReadAllText(F("save.dat"))).data);
        Assert.Equal(3, so.level);
        Assert.Equal(321, so.gold);
        // Once written the manager is clean, so deleting the file and stepping again must not
        // bring it back.
        File.Delete(F("save.dat"));
        Engine.Step(1f / 60f);
        Assert.False(File.Exists(F("save.dat")));
    }

    /// J8 rules: progress events wait for GameStarted, status saves are throttled, FORCE saves the position, SLEPT the checkpoint.
    [Fact]
    public void SaveRules()
    {
        var g = TestGame.Start();
        var p = g.gameData.player;
        // None of these five events writes anything before GameStarted is set, even after a full
        // second.
        Pub(new QuestEvent { type = QuestEvent.EventType.QUEST_COMPLETE });
        Pub(new SkillEvent { type = SkillEvent.EventType.OBTAINED });
        Pub(new EquipmentEvent { type = EquipmentEvent.EventType.Obtained });
        Pub(new SaveEvent { type = SaveEvent.EventType.CHEST_COLLECTED });
        Pub(new SaveEvent { type = SaveEvent.EventType.GOLD_CHANGED });
        Engine.Run(1f);
        Assert.False(File.Exists(F("save.dat")));
        g.gameData.system.GameStarted = true;
        // Timeline after GameStarted: GOLD_CHANGED at 0 s and EXP_CHANGED at 0.3 s, still no file
        // at 0.7 s, and a file by 0.9 s. Status changes are held back for a while instead of being
        // saved at once.
        Pub(new SaveEvent { type = SaveEvent.EventType.GOLD_CHANGED });
        Engine.Run(0.3f);
        Pub(new SaveEvent { type = SaveEvent.EventType.EXP_CHANGED });
        Engine.Run(0.4f);
        Assert.False(File.Exists(F("save.dat")));
        Engine.Run(0.2f);
        Assert.True(File.Exists(F("save.dat")));
        p.worldmap.lastCheckpoint.Value = new Vector3(1, 0, 0);
        p.worldmap.position.Value = new Vector3(5, 0, 0);
        // A SLEPT save stores the checkpoint (1,0,0) as the position, not the current (5,0,0), so
        // loading puts the player back at the checkpoint.
        Pub(new PlayerEvent { type = PlayerEvent.EventType.SLEPT });
        Engine.Step(1f / 60f);
        g.saveManager.LoadSavedGame();
        Assert.Equal(new Vector3(1, 0, 0), p.worldmap.position.Value);
        p.worldmap.position.Value = new Vector3(5, 0, 0);
        // A FORCE save stores the current position instead, and on load that position comes back
        // as the last checkpoint.
        Force();
        g.saveManager.LoadSavedGame();
        Assert.Equal(new Vector3(5, 0, 0), p.worldmap.lastCheckpoint.Value);
    }

    /// J9: a saved game comes back after a reset, every section of it.
    [Fact]
    public void LoadsAfterReset()
    {
        var g = TestGame.Start();
        var sm = g.saveManager;
        var p = g.gameData.player;
        sm.Reset();
        p.progression.level.Value = 4;
        p.progression.xp.Value = 33;
        p.currency.gold.Value = 250;
        p.worldmap.position.Value = new Vector3(1, 2, 0);
        p.equipment.obtained.Add(5, new Equipment(5, 2));
        g.equipmentManager.Equip(5, PartType.Weapon);
        p.meta.unlocks.Value = Unlockables.Skills;
        var heal = g.skillManager.GetSkill("Heal");
        heal.level = 2;
        p.skills.obtained.Add(heal);
        g.skillManager.Equip(heal, 1);
        g.gameData.world.quests["MainQuest_001"].SetIsComplete(true);
        p.quest.currentMainQuest = g.questManager.GetQuest("MainQuest_002");
        p.quest.currentMainQuest.SetIndex(1, 0);
        p.quest.currentSideQuest = g.questManager.GetQuest("SideQuest_001");
        p.meta.chestsCollected.Add(new CollectionData { id = "c1", timestamp = DateTime.Now });
        p.meta.cavesCompleted.Add(new CollectionData { id = "v1", timestamp = DateTime.Now });
        p.meta.monumentsVisited.Add(new CollectionData { id = "m1", timestamp = DateTime.Now });
        p.combat.currentHealth.Value = 42;
        p.combat.currentMana.Value = 7;
        p.combat.currentDefence.Value = 3;
        Force();
        // Reset restores the defaults (level 1, 100 gold) and clears IsSavedGame but leaves the
        // file, so HasSavedGame stays true until the load.
        sm.Reset();
        Assert.Equal(1, p.progression.level.Value);
        Assert.Equal(100, p.currency.gold.Value);
        Assert.False(sm.IsSavedGame);
        Assert.True(sm.HasSavedGame());
        sm.LoadSavedGame();
        Assert.True(sm.IsSavedGame);
        // The saved position (1,2,0) comes back as lastCheckpoint, matching the FORCE rule shown
        // in SaveRules.
        Assert.Equal((4, 33, 250, new Vector3(1, 2, 0)), (p.progression.level.Value, p.progression.xp.Value, p.currency.gold.Value, p.worldmap.lastCheckpoint.Value));
        Assert.Equal(2, p.equipment.obtained[5].level.Value);
        // Equipment 5 sits in the third slot, the one Weapon maps to, and the empty slots hold -1.
        Assert.Equal(new[] { -1, -1, 5 }, p.equipment.equipped);
        Assert.Equal(new[] { heal }, p.skills.obtained);
        Assert.Same(heal, p.skills.equipped[1]);
        Assert.Equal(2, heal.level);
        Assert.True(g.gameData.world.quests["MainQuest_001"].isComplete);
        Assert.Equal(("MainQuest_002", 1, 0), (p.quest.currentMainQuest.id, p.quest.currentMainQuest.index, p.quest.currentMainQuest.subIndex));
        // Having a current side quest before saving makes isOnSideQuest true after the load.
        Assert.True(p.quest.isOnSideQuest.Value);
        Assert.Equal("c1v1m1", p.meta.chestsCollected[0].id + p.meta.cavesCompleted[0].id + p.meta.monumentsVisited[0].id);
        Assert.Equal(Unlockables.Skills, p.meta.unlocks.Value);
        Assert.Equal((42, 7, 3), (p.combat.currentHealth.Value, p.combat.currentMana.Value, p.combat.currentDefence.Value));
    }

    /// J9 errors: a missing, a non-save and an edited file all load as the defaults.
    [Fact]
    public void BadSavesLoadDefaults()
    {
        var g = TestGame.Start();
        var gold = g.gameData.player.currency.gold;
        g.saveManager.Reset();
        gold.Value = 777;
        Force();
        var file = JsonUtility.FromJson<SaveUtil.SaveFile>(File.ReadAllText(F("save.dat")));
        // Only the inner data string is edited, and the wrapper is written back around it, so the
        // file still parses as a SaveFile. The test expects it to load as defaults anyway.
        file.data = file.data.Replace("777", "9999");
        File.WriteAllText(F("save.dat"), JsonUtility.ToJson(file));
        // The loop tries three cases in turn: no file (null), text that isn't JSON, and the edited
        // save. Gold is set to 5 before each load, so reading 100 afterwards shows the defaults
        // were applied rather than the old value kept.
        foreach (var text in new[] { null, "not a save", JsonUtility.ToJson(file) })
        {
            File.Delete(F("save.dat"));
            if (text != null) File.WriteAllText(F("save.dat"), text);
            gold.Value = 5;
            g.saveManager.LoadSavedGame();
            Assert.Equal(100, gold.Value);
            Assert.False(g.saveManager.IsSavedGame);
        }
    }

    /// J9 refund: while Skills is locked, loaded skills are unequipped and refunded in gold, once.
    [Fact]
    public void RefundsLockedSkills()
    {
        var g = TestGame.Start();
        var p = g.gameData.player;
        g.saveManager.Reset();
        var fire = g.skillManager.GetSkill("Fireball");
        fire.level = 2;
        p.skills.obtained.Add(fire);
        g.skillManager.Equip(fire, 0);
        Force();
        g.saveManager.LoadSavedGame();
        // Fireball at level 2 turns the starting 100 gold into 400, a refund of 300. ReloadSave
        // must not pay it again.
        Assert.Equal(400, p.currency.gold.Value);
        Assert.Empty(p.skills.obtained);
        Assert.Null(p.skills.equipped[0]);
        Assert.Equal(0, fire.level);
        g.saveManager.ReloadSave();
        Assert.Equal(400, p.currency.gold.Value);
        Assert.Empty(p.skills.obtained);
    }

    /// J10: autosave1/3/5 backups are written as JSON at 1, 3 and 5 minutes once the game started.
    [Fact]
    public void AutosavesBackups()
    {
        var g = TestGame.Start();
        g.saveManager.Reset();
        // Elapsed time totals 61, 121, 181 and 301 s after each Run. Nothing is written while
        // GameStarted is false. autosave1 exists by 121 s, autosave3 first appears by 181 s, and
        // autosave5 by 301 s.
        Engine.Run(61f, 0.5f);
        Assert.False(File.Exists(F("autosave1.dat.bak")));
        g.gameData.system.GameStarted = true;
        Engine.Run(60f, 0.5f);
        // Backups are plain SaveObject JSON, without the SaveFile wrapper used by save.dat.
        Assert.Equal(100, JsonUtility.FromJson<SaveObject>(File.ReadAllText(F("autosave1.dat.bak"))).gold);
        Assert.False(File.Exists(F("autosave3.dat.bak")));
        Engine.Run(60f, 0.5f);
        Assert.True(File.Exists(F("autosave3.dat.bak")));
        Assert.False(File.Exists(F("autosave5.dat.bak")));
        Engine.Run(120f, 0.5f);
        Assert.Equal(1, JsonUtility.FromJson<SaveObject>(File.ReadAllText(F("autosave5.dat.bak"))).level);
    }

    /// J20: a completed questline pushes the leave-island cutscene; other quest events don't.
    [Fact]
    public void QuestlineEndPushesCutscene()
    {
        TestGame.Start();
        // The Tutorial object is what reacts: once it is destroyed, the same event leaves the
        // scene alone.
        var tutorial = new GameObject("Tutorial").AddComponent<Tutorial>();
        Engine.Step(1f / 60f);
        Pub(new QuestEvent { type = QuestEvent.EventType.QUEST_COMPLETE });
        Assert.Null(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Pub(new QuestEvent { type = QuestEvent.EventType.QUESTLINE_COMPLETE });
        Assert.Equal("Cutscene_LeaveFoundersIsle", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        UnityEngine.SceneManagement.SceneManager.LoadScene("MainWorldMap");
        UnityEngine.Object.Destroy(tutorial.gameObject);
        Engine.Step(1f / 60f);
        Pub(new QuestEvent { type = QuestEvent.EventType.QUESTLINE_COMPLETE });
        Assert.Equal("MainWorldMap", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }
}

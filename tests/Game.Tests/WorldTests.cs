/*
 * Checks the world side of the game: grid cells that activate spawners around the player, spawning
 * and respawning, touch input that moves or targets, Play Games achievements, and trigger zones
 * for quests, markers, sounds, sprites, chests and messages. Zone<T> is the common builder. It
 * creates an inactive object with a collider or other extra component, places it on the x axis,
 * lets the test configure it, then activates it. Results are read from the game's event stream,
 * public lists, audio sources and transforms after 1/60 s frames. Out captures Console text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames;
using UniRx;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

public class WorldTests
{
    static void Step(int n = 1) { for (int i = 0; i < n; i++) Engine.Step(1f / 60f); }
    /// <summary>
    /// This sets the world position to (x, 0, 0), so every zone and actor in these tests lies on
    /// one line.
    /// </summary>
    static void To(Component c, float x) => c.transform.position = new Vector3(x, 0, 0);

    /// <summary>
    /// Console output is redirected to a StringWriter while the action runs, and the text written
    /// is returned so logged errors and UI stubs can be asserted.
    /// </summary>
    static string Out(Action a)
    {
        var (o, w) = (Console.Out, new System.IO.StringWriter());
        Console.SetOut(w);
        a();
        Console.SetOut(o);
        return w + "";
    }

    /// <summary>
    /// The object stays inactive until set has run, so the component's Awake and OnEnable see the
    /// configured fields. col replaces the default BoxCollider2D and may be any component type,
    /// such as Rigidbody2D or Camera.
    /// </summary>
    static T Zone<T>(float x, Action<T> set = null, Type col = null, Transform parent = null) where T : Component
    {
        var go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        // The parent is set before positioning, so x stays a world position even under a grid.
        go.transform.SetParent(parent);
        go.AddComponent(col ?? typeof(BoxCollider2D));
        var t = go.AddComponent<T>();
        To(t, x);
        set?.Invoke(t);
        go.SetActive(true);
        return t;
    }

    /// <summary>
    /// The player gets a Rigidbody2D in place of the default collider, and the marker may be null.
    /// </summary>
    static Player MakePlayer(float x, GameObject marker = null) => Zone<Player>(x, p => Engine.SetField(p, "moveMarker", marker), typeof(Rigidbody2D));

    static Transform Grid(Player p) => Zone<WorldGrid>(0, g => Engine.SetField(g, "player", p)).transform;

    /// <summary>
    /// C is the collider type that bounds the spawn area, and shape adjusts it. With minLevel 2 and
    /// levelModifier 1.5, a player at level 4 is expected to meet level 6 enemies, since 4 × 1.5 =
    /// 6.
    /// </summary>
    static EnemySpawner Spawner<C>(Transform grid, float x, int max, int respawn, Action<C> shape = null, bool quest = false) where C : Collider2D =>
        Zone<EnemySpawner>(x, s =>
        {
            s.maxEnemies = max;
            s.respawnTime = respawn;
            s.minLevel = 2;
            s.levelModifier = 1.5f;
            s.isQuestOnly = quest;
            shape?.Invoke(s.GetComponent<C>());
        }, typeof(C), grid);

    /// <summary>J14: an active cell fills its spawners with enemies inside their circle, box or polygon.</summary>
    [Fact]
    public void ActiveCellSpawnsEnemies()
    {
        TestGame.Start().gameData.player.progression.level.Value = 4;
        var grid = Grid(MakePlayer(1));
        var shapes = new[] {
            Spawner<CircleCollider2D>(grid, 0, 20, 0, c => c.radius = 2),
            Spawner<BoxCollider2D>(grid, 5, 20, 0, c => c.size = new Vector2(4, 1)),
            Spawner<PolygonCollider2D>(grid, -5, 20, 0, c => c.points = new[] { Vector2.zero, new Vector2(3, 0), new Vector2(0, 3) }) };
        // At x 100 this spawner lies outside the active cell and must stay empty after the first
        // frame.
        var far = Spawner<CircleCollider2D>(grid, 100, 3, 0);
        Step();
        Assert.Empty(far.enemies);
        foreach (var s in shapes)
        {
            var col = s.GetComponent<Collider2D>();
            Assert.Equal(20, s.enemies.Count);
            // Each enemy must lie inside its collider shape. More than 15 distinct x positions
            // among 20 show the enemies are scattered rather than stacked.
            Assert.All(s.enemies, e => Assert.True(col.OverlapPoint(e.transform.position) && e.level == 6));
            Assert.True(s.enemies.Select(e => e.transform.position.x).Distinct().Count() > 15);
        }
    }

    /// <summary>J14: deaths respawn on the timer or clear; quests switch spawners; left cells despawn enemies.</summary>
    [Fact]
    public void SpawnerRules()
    {
        var game = TestGame.Start();
        var player = MakePlayer(1);
        var grid = Grid(player);
        // r holds one enemy and respawns after 2 s, n holds two with respawn time 0, and q is
        // quest-only.
        var r = Spawner<CircleCollider2D>(grid, 0, 1, 2);
        var n = Spawner<CircleCollider2D>(grid, 3, 2, 0);
        var q = Spawner<CircleCollider2D>(grid, 6, 2, 0, null, true);
        var cleared = new List<EnemySpawner>();
        Game.gameStream.EventsOfType<EnemySpawnerEvent>().Where(e => e.type == EnemySpawnerEvent.EventType.CLEARED).Subscribe(e => cleared.Add(e.spawner));
        Step();
        // A kill notifies the owning spawner before destroying the object.
        void Kill(Enemy e) { e.spawner.OnEnemyDied(e); UnityEngine.Object.Destroy(e.gameObject); }
        Kill(r.enemies[0]);
        // The 3 s spent paused must not count, so r refills its slot only between 1.9 and 2.1 s of
        // unpaused time.
        game.IsPaused = true;
        Engine.Run(3);
        game.IsPaused = false;
        Engine.Run(1.9f);
        Assert.Empty(r.enemies);
        Engine.Run(0.2f);
        Assert.Single(r.enemies);
        // With respawn time 0, CLEARED is published only when the last enemy dies, and only once.
        Kill(n.enemies[0]);
        Assert.Empty(cleared);
        Kill(n.enemies[0]);
        Assert.Equal(new[] { n }, cleared);

        // A quest-only spawner stays empty until Activate, and every enemy it then spawns is
        // marked as a quest objective.
        Assert.Empty(q.enemies);
        q.Activate();
        Assert.All(q.enemies, e => Assert.True(e.isQuestObjective));
        var (gone, kept) = (q.enemies[0], q.enemies[1]);
        // Moving the player to 35 leaves the cell. The enemy still at its spawn point is destroyed
        // and the spawners are deactivated, while the one moved to 25 stays in q's list.
        To(kept, 25);
        To(player, 35);
        Step();
        // The bool of a destroyed UnityEngine.Object is false, so gone must read false here.
        Assert.False(gone || q.gameObject.activeSelf || r.gameObject.activeSelf);
        Assert.Equal(new[] { kept }, q.enemies);
        // Returning to the cell reactivates q and refills it to its maximum of 2. Deactivate then
        // empties the list at once.
        To(player, 1);
        Step();
        Assert.True(q.gameObject.activeSelf && q.enemies.Count == 2);
        q.Deactivate();
        Assert.Empty(q.enemies);
    }

    /// <summary>J15: touches target enemies or walk the player with the marker; targeting holds movement a while.</summary>
    [Fact]
    public void TouchMovesAndTargets()
    {
        var sys = TestGame.Start().gameData.system;
        var marker = new GameObject("Marker");
        var player = MakePlayer(0, marker);
        var cam = Zone<CameraController>(0, c => Engine.SetField(c, "player", player), typeof(Camera)).GetComponent<Camera>();
        var enemy = new GameObject("Enemy").AddComponent<Enemy>();
        To(enemy, 3);
        var targets = new List<Enemy>();
        Game.gameStream.EventsOfType<PlayerAction>().Where(a => a.type == PlayerAction.ActionType.TARGET_ENEMY).Subscribe(a => targets.Add(a.enemy));
        // Each call replaces the touches with one touch at the screen point of world (x, y), then
        // steps a frame so the input is read.
        void Touch(TouchPhase ph, float x, float y, int id = 0)
        {
            Input.SetTouches(new UnityEngine.Touch { fingerId = id, phase = ph, position = cam.WorldToScreenPoint(new Vector3(x, y, 0)) });
            Step();
        }
        var at = player.transform;
        Step();

        // A touch on open ground sets IsTouchDown and shows the marker, which then follows the
        // finger to (-2, 0).
        Touch(TouchPhase.Began, 0, 2);
        Assert.True(sys.IsTouchDown && marker.activeSelf);
        Touch(TouchPhase.Moved, -2, 0);
        // A second finger landing on the enemy while the first is down is ignored, so no target is
        // raised.
        Touch(TouchPhase.Began, 3, 0, 1);
        Assert.Empty(targets);
        Assert.Equal(new Vector3(-2, 0, 0), marker.transform.position);
        Touch(TouchPhase.Ended, -2, 0);
        Assert.False(sys.IsTouchDown);
        // After release the player walks to the marker within 1.5 s.
        Engine.Run(1.5f);
        Assert.Equal(new Vector3(-2, 0, 0), at.position);

        // A touch that starts on the enemy targets it. Drags in the next 0.1 s do not move the
        // player, but a drag after 0.3 s takes it to (-2, 3).
        Touch(TouchPhase.Began, 3, 0);
        Assert.Equal(new[] { enemy }, targets);
        Touch(TouchPhase.Moved, -2, 3);
        Engine.Run(0.1f);
        Assert.Equal(new Vector3(-2, 0, 0), at.position);
        Engine.Run(0.2f);
        Touch(TouchPhase.Moved, -2, 3);
        Touch(TouchPhase.Ended, -2, 3);
        Engine.Run(1.5f);
        Assert.Equal(new Vector3(-2, 3, 0), at.position);
        // Three targets are expected in all: the earlier touch on the enemy, this tap, and the
        // next touch, which begins at (0, 3) but ends on the enemy.
        Touch(TouchPhase.Began, 3, 0);
        Touch(TouchPhase.Ended, 3, 0);
        Touch(TouchPhase.Began, 0, 3);
        Touch(TouchPhase.Ended, 3, 0);
        Assert.Equal(3, targets.Count);
    }

    /// <summary>J16: sign-in and achievement percentages; signed out, reports drop and the UI signs in first.</summary>
    [Fact]
    public void PlayServices()
    {
        var game = TestGame.Start();
        var p = game.gameData.player;
        int Steps(string id) => PlayGamesPlatform.Instance.GetSteps("ACHIEVEMENT_ID_" + id);
        // After start the game is signed in and has already reported 1 step for LEVEL99.
        Assert.True(Social.localUser.authenticated);
        Assert.Equal(1, Steps("LEVEL99"));
        // A level of 150 is expected to report 100 for LEVEL99, with the remaining ids reading 50,
        // 8, 3, 14 and 50 in the listed order.
        p.progression.level.Value = 150;
        for (int i = 0; i < 26; i++) p.meta.cavesCompleted.Add(new CollectionData());
        foreach (var id in new[] { "MainQuest_001", "SideQuest_001", "SideQuest_002" }) game.questManager.GetQuest(id).SetIsComplete(true);
        p.meta.questsCompleted.Add("SideQuest_002");
        p.skills.obtained.Add(game.skillManager.GetSkill("Heal"));
        for (int i = 0; i < 33; i++) p.equipment.obtained.Add(i, new Equipment(i, 1));
        Assert.Equal(new[] { 100, 50, 8, 3, 14, 50 }, "LEVEL99 CLEAR_ALL_DUNGEONS COMPLETE_ALL_MQ COMPLETE_ALL_SQ OBTAINED_ALL_SKILLS OBTAINED_ALL_EQUIPMENTS".Split(' ').Select(Steps));

        // A fresh platform starts signed out, so ReportProgress is dropped with 0 steps.
        // ShowAchievementsUI signs in before printing the achievements marker.
        var fresh = new PlayGamesPlatform();
        Social.Active = fresh;
        GBSocialManager.instance.ReportProgress(AchievementId.Level99, 40);
        Assert.Equal(0, fresh.GetSteps("ACHIEVEMENT_ID_LEVEL99"));
        Assert.Contains("[achievements]", Out(GBSocialManager.instance.ShowAchievementsUI));
        Assert.True(fresh.localUser.authenticated);

        // Sign-in always fails here. The callback must run exactly once, and a null callback must
        // not raise.
        Social.Active = new SignedOut();
        int calls = 0;
        GBSocialManager.instance.Authenticate(ok => calls++);
        GBSocialManager.instance.Authenticate(null);
        Assert.Equal(1, calls);
    }

    /// <summary>A platform whose sign-in always fails.</summary>
    class SignedOut : ISocialPlatform, ILocalUser
    {
        public bool authenticated => false;
        /// <summary>
        /// The callback runs synchronously with false, so the result is known before Authenticate
        /// returns.
        /// </summary>
        public void Authenticate(Action<bool> callback) => callback(false);
        public ILocalUser localUser => this;
        public void ShowAchievementsUI() { }
    }

    /// <summary>J17: the player entering and leaving publishes objective and marker events; a tree shakes once.</summary>
    [Fact]
    public void ZoneTriggers()
    {
        var game = TestGame.Start();
        var log = new List<string>();
        // Quest events log type plus trigger id, and trigger events log type plus trigger class
        // name, so the order of firings compares as strings.
        Game.gameStream.EventsOfType<QuestEvent>().Subscribe(e => log.Add(e.type + " " + e.triggerId));
        Game.gameStream.EventsOfType<GameTriggerEvent>().Subscribe(e => log.Add(e.type + " " + e.trigger.GetType().Name));
        Zone<ObjectiveTrigger>(0, t => t.triggerId = "q1");
        // Each marker trigger type is looked up by name in the game assembly and placed at x 10
        // with its own BoxCollider2D.
        var markers = "Town Cave CaveExit Catnap KitCat KitCatNpc ArcaneTemple ArcaneAltar".Split(' ').Select(n => typeof(Game).Assembly.GetType(n + "Trigger")).ToArray();
        foreach (var m in markers) To(new GameObject("M", typeof(BoxCollider2D), m).transform, 10);
        var tree = Zone<TreeShakeTrigger>(20);
        // A body that is not the player must fire no trigger, hence the empty log after the first
        // step.
        new GameObject("Mover", typeof(BoxCollider2D), typeof(Rigidbody2D));
        Step();
        Assert.Empty(log);
        var player = MakePlayer(0);
        Step();
        // Moving from 0 to 10 in one frame must log the objective exit after its enter, then each
        // marker's ENTER in the listed order.
        To(player, 10);
        Step();
        Assert.Equal(new[] { "OBJECTIVE_TRIGGER_ENTER q1", "OBJECTIVE_TRIGGER_EXIT q1" }.Concat(markers.Select(m => "ENTER " + m.Name)), log);
        log.Clear();
        To(player, 20);
        // Leaving for the tree at 20 logs every marker's EXIT. The tree squashes wider and
        // shorter, and the rustle plays on the game's second AudioSource.
        Step(4);
        Assert.Equal(markers.Select(m => "EXIT " + m.Name), log);
        Assert.True(tree.transform.localScale.x > 1 && tree.transform.localScale.y < 1);
        var sfx = game.GetComponents<AudioSource>()[1];
        Assert.True(sfx.isPlaying && sfx.clip.name == "sfx_rustle");
        sfx.Stop();
        // A second OnEnter while the player is still inside must neither replay the sound nor keep
        // the shake going, and the tree settles back to unit scale.
        tree.OnEnter();
        Engine.Run(0.3f);
        Assert.False(sfx.isPlaying);
        Assert.Equal(Vector3.one, tree.transform.localScale);
        // Leaving the tree re-arms it, so the next OnEnter plays the rustle again.
        To(player, 30);
        Step();
        tree.OnEnter();
        Assert.True(sfx.isPlaying);
    }

    static SpriteRenderer Child(Component z)
    {
        var r = new GameObject("S").AddComponent<SpriteRenderer>();
        r.transform.SetParent(z.transform);
        return r;
    }

    /// <summary>J18: ambience plays while the player is inside; sprites hide or show while a collider is.</summary>
    [Fact]
    public void SpriteAndSoundZones()
    {
        // The game's third AudioSource carries the ambience.
        var amb = TestGame.Start().GetComponents<AudioSource>()[2];
        Zone<AmbienceTrigger>(0, t => Engine.SetField(t, "soundId", "amb_forest"));
        var hide = Zone<HideSpriteTrigger>(10, t => Child(t)).GetComponentInChildren<SpriteRenderer>();
        var show = Zone<ShowSpriteTrigger>(10, t => Child(t)).GetComponentInChildren<SpriteRenderer>();
        Assert.Equal(0, show.color.a);
        // An enemy with a body sits inside the ambience zone at the origin and must not start it.
        new GameObject("E", typeof(Rigidbody2D), typeof(Enemy));
        var player = MakePlayer(5);
        Step();
        Assert.False(amb.isPlaying);
        // Entering the zone plays its soundId clip and leaving stops it.
        To(player, 0);
        Step();
        Assert.True(amb.isPlaying && amb.clip.name == "amb_forest");
        To(player, 10);
        Step();
        Assert.False(amb.isPlaying);
        // 0.5 s inside the sprite zones hides one sprite and shows the other, and 0.55 s after
        // leaving restores both.
        Engine.Run(0.5f);
        Assert.True(hide.color.a == 0 && show.color.a == 1);
        To(player, 5);
        Engine.Run(0.55f);
        Assert.True(hide.color.a == 1 && show.color.a == 0);
    }

    /// <summary>J19: chest sprites by type; messages found by id, an unknown id logs an error.</summary>
    [Fact]
    public void ChestsAndMessages()
    {
        TestGame.Start();
        // Each chest gets two child renderers with the second disabled, so the checks can see
        // whether the chest re-enables it. GetComponentsInChildren still returns disabled
        // components.
        SpriteRenderer[] Chest(ChestType t) => Zone<ChestTrigger>(0, c => { c.type = t; Child(c); Child(c).enabled = false; }).GetComponentsInChildren<SpriteRenderer>();
        var r = Chest(ChestType.Regular);
        var g = Chest(ChestType.Gold);
        var i = Chest(ChestType.Invisible);
        // Regular and gold chests pick the first sprite by type and enable the second, while an
        // invisible chest disables both.
        Assert.Equal("chest_regular", r[0].sprite.name);
        Assert.Equal("chest_gold", g[0].sprite.name);
        Assert.True(r[1].enabled && g[1].enabled);
        Assert.False(i[0].enabled || i[1].enabled);
        var m = Zone<MessageTrigger>(0, t => t.messageTriggerId = "sign_cave");
        MessageTrigger bad = null;
        // Out wraps both creation and one frame, so the error is captured whenever it is printed.
        // An unknown id must also leave data null, while a known id finds its message.
        Assert.Contains("Error: MessageTrigger - no data found for messageTriggerId nope", Out(() => { bad = Zone<MessageTrigger>(0, t => t.messageTriggerId = "nope"); Step(); }));
        Assert.StartsWith("Danger!", m.data.message);
        Assert.Null(bad.data);
    }
}

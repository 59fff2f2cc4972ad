/*
 * Plays the dungeon core loop through the HUD. Build wires a Game, a cat CharController, a
 * GuiSystem and a hand-made HUD prefab through private fields, steps one frame, and stores the
 * spawned window in shared static fields. Each test then presses buttons with Click, reads labels
 * with T and advances simulated time with Until until a label shows an expected value. Each test
 * has to call Build first, because the helpers read the fields it sets.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CoreLoopTests
{
    /// <summary>
    /// Shared by Build and the helpers and overwritten by every Build. Sharing them works only
    /// because TestGame turns off parallel test runs.
    /// </summary>
    static Transform w, canvas, game;

    static string T(string n) => w.Find(n).GetComponent<Text>().text;
    static void Click(string n) => Engine.Tap(w.Find(n).gameObject);
    /// <summary>
    /// Steps at most 6000 frames of 1/60 s, which is 100 simulated seconds. It returns the
    /// condition's final value, so a timeout makes the caller's Assert.True fail instead of
    /// hanging.
    /// </summary>
    static bool Until(Func<bool> c)
    {
        for (int i = 0; i < 6000 && !c(); i++) Engine.Step(1f / 60f);
        return c();
    }

    static void Build()
    {
        TestGame.Reset();
        var go = new GameObject("Game");
        // Kept inactive so Game and GuiSystem don't initialise before every field below is
        // assigned. Activating it further down starts them.
        go.SetActive(false);
        var g = go.AddComponent<Game>();
        game = go.transform;
        g.worldCamera = new GameObject("Cam").AddComponent<Camera>();
        new GameObject("Cat", typeof(CharController)).transform.SetParent(game);
        var c = new GameObject("Canvas").AddComponent<Canvas>();
        c.worldCamera = g.worldCamera;
        canvas = c.transform;
        GameObject P(string n, Type t) { var p = Engine.CreatePrefab(n); p.AddComponent<RectTransform>(); p.AddComponent(t); return p; }
        var hud = P("Hud", typeof(CoreLoopDemoWindow));
        var win = hud.GetComponent<CoreLoopDemoWindow>();
        // Each name gets a component by its suffix. For example, DungeonButton gets a Button,
        // XpProgressBar an Image, and DungeonButtonText a Text because it ends in Text. Names
        // ending in Hp get no field of their own and are gathered into m_CharHpTexts instead, cat
        // first and enemy second.
        foreach (var n in "DungeonButtonText StatusText PointsText LevelText HpText DmgText WaveText XpProgressText MaxWaveText DungeonButton AddHpButton AddDmgButton XpProgressBar CatHp EnemyHp".Split(' '))
        {
            var e = new GameObject(n);
            e.transform.SetParent(hud.transform);
            var r = e.AddComponent(n.EndsWith("Button") ? typeof(Button) : n.EndsWith("Bar") ? typeof(Image) : typeof(Text));
            if (!n.EndsWith("Hp")) Engine.SetField(win, "m_" + n, r);
        }
        Engine.SetField(win, "m_CharHpTexts", new[] { "CatHp", "EnemyHp" }.Select(n => hud.transform.Find(n).GetComponent<Text>()).ToArray());
        var gui = g.guiSystem = go.AddComponent<GuiSystem>();
        // Both canvas fields point at the same canvas, so after the first frame the HUD copy can
        // be found under it.
        foreach (var (f, v) in new (string, object)[] { ("Canvas", c), ("Canvas2", c), ("WorldMapHudPrefab", hud), ("SkillUIPrefab", Engine.CreatePrefab("S")),
            ("InventoryWindowPrefab", P("Inv", typeof(InventoryWindow))), ("PanelSystemPrefab", P("Panels", typeof(PanelSystem))) })
            Engine.SetField(gui, "m_" + f, v);
        go.SetActive(true);
        Engine.Step(1f / 60f);
        w = canvas.GetComponentInChildren<CoreLoopDemoWindow>().transform;
    }

    /// <summary>J13: a run trades blows, shows damage, levels up, spends points and exits to wave 1.</summary>
    [Fact]
    public void DungeonRun()
    {
        Build();
        Click("DungeonButton");
        Assert.True(Until(() => T("StatusText") == "Battle.."));
        Assert.Equal("Exit\nDungeon", T("DungeonButtonText"));
        Assert.Equal("Hp: 1/1", T("EnemyHp"));
        Assert.True(Until(() => canvas.Find("DamageFeedbackText(Clone)")));
        var dmg = canvas.Find("DamageFeedbackText(Clone)").GetComponent<Text>();
        float y = dmg.rectTransform.anchoredPosition.y;
        Assert.Equal("-1", dmg.text);
        // After one second the floating label should be partly faded and higher than where it
        // appeared. By 1.6 s it is destroyed, which Unity's object-to-bool test reports as false.
        Engine.Run(1f);
        Assert.InRange(dmg.color.a, 0.1f, 0.9f);
        Assert.True(dmg.rectTransform.anchoredPosition.y > y);
        Engine.Run(0.6f);
        Assert.False(dmg);
        Assert.Equal("1/3", T("XpProgressText"));
        // After the first exchange the XP reads 1 of 3, so the bar's fill is compared with 1/3 to
        // three decimal places.
        Assert.Equal(1f / 3, w.Find("XpProgressBar").GetComponent<Image>().fillAmount, 3);
        Assert.True(Until(() => T("StatusText") == "Level Up!!!"));
        Assert.True(Until(() => T("StatusText") == "Next Wave.."));
        Assert.Equal("Lv: 2", T("LevelText"));
        Assert.Equal("Points: 2", T("PointsText"));
        // The level up granted two points. Spending one on HP leaves the cat at 6 of 11 max HP,
        // while the starting max is 10, as CatDeathResets shows.
        Click("AddHpButton");
        Assert.Equal("Hp: 6/11", T("CatHp"));
        Click("AddDmgButton");
        Assert.Equal("Dmg: 2", T("DmgText"));
        // With no points left the damage button is hidden.
        Assert.False(w.Find("AddDmgButton").gameObject.activeSelf);
        Assert.True(Until(() => T("WaveText") == "Wave: 3"));
        // Leaving the dungeon resets the wave and HP but keeps the best wave, and no monster stays
        // under the Game.
        Click("DungeonButton");
        Assert.True(Until(() => T("StatusText") == ""));
        Assert.Equal("Wave: 1", T("WaveText"));
        Assert.Equal("Max Wave: 3", T("MaxWaveText"));
        Assert.Equal("Hp: 11/11", T("CatHp"));
        Assert.Null(game.Find("Monster(Clone)"));
    }

    /// <summary>J13: the cat's death ends the run; the next starts from the first enemy and keeps max wave.</summary>
    [Fact]
    public void CatDeathResets()
    {
        Build();
        Click("DungeonButton");
        // Without any points spent, the cat dies on its own after reaching wave 3. The restart
        // then faces the 1-HP first enemy again.
        Assert.True(Until(() => T("CatHp") == "Hp: 0/10"));
        Assert.True(Until(() => T("StatusText") == ""));
        Assert.Equal("Wave: 1", T("WaveText"));
        Assert.Equal("Max Wave: 3", T("MaxWaveText"));
        Assert.Equal("Hp: 10/10", T("CatHp"));
        Click("DungeonButton");
        Assert.True(Until(() => T("StatusText") == "Battle.."));
        Assert.Equal("Hp: 1/1", T("EnemyHp"));
    }
}

/*
 * Checks that GuiSystem, handed to a Game, builds the in-game HUD, inventory, panel system and
 * skill bar from prefabs. It also checks that Escape becomes the right PlayerAction on
 * Game.gameStream. Build makes the prefabs by hand, injects them into GuiSystem's private fields
 * while its object is inactive, activates it, gives it to the Game and steps one frame. Each test
 * then works on the returned tuple.
 */
using System.Collections.Generic;
using System.Linq;
using CatQuest.UI;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GuiTests
{
    static (Game, GuiSystem, Canvas, Canvas, Button, GameObject) Build()
    {
        TestGame.Reset();
        var game = new GameObject("Game").AddComponent<Game>();
        var canvas = new GameObject("Canvas").AddComponent<Canvas>();
        // The canvas is moved and its scale halved so the test can show that the HUD keeps its
        // prefab size, local position and scale instead of being adjusted to the parent.
        canvas.transform.position = new Vector3(100, 0, 0);
        canvas.transform.localScale = Vector3.one * 0.5f;
        var canvas2 = new GameObject("Canvas2").AddComponent<Canvas>();
        var hud = Engine.CreatePrefab("Hud");
        var rt = hud.AddComponent<RectTransform>();
        rt.sizeDelta = new Vector2(300, 200);
        rt.localPosition = new Vector3(5, 6, 0);
        rt.localScale = Vector3.one * 2;
        var leave = new GameObject("Leave").AddComponent<Button>();
        Engine.SetField(hud.AddComponent<DungeonWindow>(), "m_LeaveButton", leave);
        var inv = Engine.CreatePrefab("Inventory");
        inv.AddComponent<RectTransform>();
        inv.AddComponent<InventoryWindow>();
        var panels = Engine.CreatePrefab("Panels");
        panels.AddComponent<RectTransform>();
        panels.AddComponent<PanelSystem>();
        var panel = new GameObject("Panel");
        panel.AddComponent<UIPanel>();
        // The only panel starts hidden, so the panel stack should begin empty.
        panel.SetActive(false);
        panel.transform.SetParent(panels.transform, false);
        var go = new GameObject("Gui");
        go.SetActive(false);
        var gui = go.AddComponent<GuiSystem>();
        foreach (var (f, v) in new (string, object)[] { ("m_Canvas", canvas), ("m_Canvas2", canvas2), ("m_WorldMapHudPrefab", hud),
            ("m_InventoryWindowPrefab", inv), ("m_PanelSystemPrefab", panels), ("m_SkillUIPrefab", Engine.CreatePrefab("Skills")) })
            Engine.SetField(gui, f, v);
        go.SetActive(true);
        game.guiSystem = gui;
        Engine.Step(1f / 60f);
        return (game, gui, canvas, canvas2, leave, panel);
    }

    /// <summary>J11: Game.Start builds the HUD, inventory, panels and skill bar; a reload destroys the old HUD.</summary>
    [Fact]
    public void GameStartBuildsTheInGameGui()
    {
        var (game, gui, canvas, canvas2, leave, _) = Build();
        var hud = canvas.GetComponentInChildren<DungeonWindow>();
        Assert.True(hud && hud.gameObject.activeInHierarchy);
        var rt = (RectTransform)hud.transform;
        Assert.Equal(new Vector2(300, 200), rt.sizeDelta);
        Assert.Equal(new Vector3(5, 6, 0), rt.localPosition);
        Assert.Equal(Vector3.one * 2, rt.localScale);
        var inv = canvas.GetComponentsInChildren<InventoryWindow>(true).Single();
        Assert.False(inv.gameObject.activeSelf);
        // The inventory toggles on the publish itself, with no frame stepped in between.
        Game.gameStream.Publish(new PlayerAction { type = PlayerAction.ActionType.OPEN_INVENTORY });
        Assert.True(inv.gameObject.activeInHierarchy && game.gameData.system.IsInventoryOpened);
        Game.gameStream.Publish(new PlayerAction { type = PlayerAction.ActionType.CLOSE_INVENTORY });
        Assert.False(inv.gameObject.activeSelf || game.gameData.system.IsInventoryOpened);
        Assert.Equal(canvas.transform, gui.panelSystem.transform.parent);
        Assert.Equal(0, gui.panelSystem.StackCount);
        Assert.NotNull(canvas2.transform.Find("Skills(Clone)"));

        int clicks = 0;
        leave.onClick.AddListener(() => clicks++);
        // Reloading and stepping a frame destroys the first HUD and builds a new one. The leave
        // button lives outside the HUD and survives, and invoking it must not reach the listener
        // added before the reload.
        gui.Load(game.state);
        Engine.Step(1f / 60f);
        leave.onClick.Invoke();
        Assert.Equal(0, clicks);
        Assert.False(hud);
        Assert.True(canvas.GetComponentInChildren<DungeonWindow>());
    }

    /// <summary>J12: the back key picks minimap, inventory or pause by what is open, and waits out scene changes.</summary>
    [Fact]
    public void BackKeyInGame()
    {
        var (game, gui, canvas, _, _, _) = Build();
        var sys = game.gameData.system;
        var panel = gui.panelSystem.GetComponentsInChildren<UIPanel>(true).Single();
        var inv = canvas.GetComponentsInChildren<InventoryWindow>(true).Single();
        var acts = new List<PlayerAction.ActionType>();
        Game.gameStream.EventsOfType<PlayerAction>().Subscribe(a => acts.Add(a.type));
        // Clears the log, presses Escape for one frame and returns the published types joined by
        // commas. An empty string means the key produced no action.
        string Back()
        {
            acts.Clear();
            Input.SetKeyDown(KeyCode.Escape);
            Engine.Step(1f / 60f);
            return string.Join(",", acts);
        }

        Assert.Equal("UI_SYSTEM_PAUSE", Back());
        panel.Show();
        // An open panel swallows the key, unless the system menu is also open, in which case
        // Escape pauses again.
        Assert.Equal("", Back());
        sys.IsSystemMenuOpened = true;
        Assert.Equal("UI_SYSTEM_PAUSE", Back());
        sys.IsSystemMenuOpened = false;
        panel.Hide();
        sys.IsMinimapOpened = true;
        Assert.Equal("TOGGLE_MINIMAP", Back());
        sys.IsMinimapOpened = false;
        Game.gameStream.Publish(new PlayerAction { type = PlayerAction.ActionType.OPEN_INVENTORY });
        // With the inventory open, Escape closes it directly without publishing anything.
        Assert.Equal("", Back());
        Assert.False(inv.gameObject.activeSelf || sys.IsInventoryOpened);
        // While the scene change runs, Escape does nothing. 1.1 s later it pauses again.
        game.sceneManager.ChangeScene("Cutscene_Intro", Color.black);
        Assert.Equal("", Back());
        Engine.Run(1.1f);
        Assert.Equal("UI_SYSTEM_PAUSE", Back());
    }
}

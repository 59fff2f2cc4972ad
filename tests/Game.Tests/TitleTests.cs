/*
 * Exercises the title screen built by TitleScene: menu layout, new game with and without a save,
 * continue, language choice, the Android back action and the end of the title animation. Objects
 * are looked up by name in TitleScene.Objects, and taps and pointer events go through Engine. Back
 * publishes an AndroidAction on Game.gameStream. Open rebuilds the scene from a clean engine,
 * optionally after first writing a save that holds 555 gold.
 */
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TitleTests
{
    static GameObject O(string n) => TitleScene.Objects[n];
    static void Tap(string n) => Engine.Tap(O(n));
    static string Scene() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
    static void Back() => Game.gameStream.Publish(new AndroidAction { type = AndroidAction.ActionType.BACK });

    static void Open(bool save = false)
    {
        TestGame.Reset();
        TitleScene.Build();
        Engine.Step(1f / 60f);
        if (!save) return;
        Game.instance.gameData.player.currency.gold.Value = 555;
        Game.gameStream.Publish(new SaveEvent { type = SaveEvent.EventType.FORCE });
        Engine.Step(1f / 60f);
        // Using Engine.Reset instead of TestGame.Reset keeps persistentDataPath, so the save just
        // written is still there for the rebuilt title.
        Engine.Reset();
        TitleScene.Build();
        Engine.Step(1f / 60f);
    }

    /// J2: title sprite, menu with one divider, music, glyph, hidden panels, grey Continue.
    [Fact]
    public void TitleOpens()
    {
        Open();
        Assert.Equal("title_en", O("Title Image").GetComponent<Image>().sprite.name);
        // The menu group is expected in this order: New Game, then the single Divider clone, then
        // Continue.
        Assert.Equal((0, 1, 2), (O("New Game").transform.GetSiblingIndex(), O("HGroup").transform.Find("Divider(Clone)").GetSiblingIndex(), O("Continue").transform.GetSiblingIndex()));
        var music = Game.instance.GetComponent<AudioSource>();
        Assert.True(music.isPlaying);
        Assert.Equal("bgm_overworld", music.clip.name);
        Assert.Equal("glyph_en", O("Language").GetComponent<Image>().sprite.name);
        Assert.False(O("LanguageSelectPanel").activeSelf || O("SettingsPanel").activeSelf || O("ConfirmationPanel").activeSelf);
        // Continue is grey because no save exists yet.
        Assert.Equal(Color.gray, O("Continue").GetComponent<TextMeshProUGUI>().color);
    }

    /// J3 without a save: the game is reset and the intro starts; a release after leaving the entry selects nothing.
    [Fact]
    public void NewGameWithoutSave()
    {
        Open();
        Game.instance.gameData.player.currency.gold.Value = 5;
        // Pressing, leaving and then releasing outside the entry must not start any scene.
        Engine.PointerEnter(O("New Game"));
        Engine.PointerDown(O("New Game"));
        Engine.PointerExit(O("New Game"));
        Engine.PointerUp(O("New Game"));
        Engine.Run(1f);
        Assert.Null(Scene());
        Tap("New Game");
        Engine.Run(1f);
        Assert.Equal("Cutscene_Intro", Scene());
        // Gold was set to 5 beforehand, so reading 100 shows the data was reset for the new game.
        Assert.Equal(100, Game.instance.gameData.player.currency.gold.Value);
        Assert.True(Game.instance.gameData.system.GameStarted);
    }

    /// J3 with a save: No keeps the title and the save, Yes backs it up, resets and starts the intro.
    [Fact]
    public void NewGameWithSaveAsks()
    {
        Open(true);
        Tap("New Game");
        Assert.True(O("ConfirmationPanel").activeSelf);
        Assert.Equal("Start a new game? Your saved progress will be lost.", O("Confirmation Title").GetComponent<TextMeshProUGUI>().text);
        // No closes the panel, and a second later still no scene is loaded. Back below closes the
        // panel the same way.
        Tap("No");
        Engine.Run(1f);
        Assert.False(O("ConfirmationPanel").activeSelf);
        Assert.Null(Scene());
        Tap("New Game");
        Back();
        Assert.False(O("ConfirmationPanel").activeSelf);
        Tap("New Game");
        Tap("Yes");
        Engine.Run(1f);
        Assert.Equal("Cutscene_Intro", Scene());
        Assert.Equal(100, Game.instance.gameData.player.currency.gold.Value);
        // Accepting backs up the old save as save.dat.bak and resets the saved 555 gold to 100.
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "save.dat.bak")));
    }

    /// J4: Continue loads the save and opens the world map; without a save nothing starts.
    [Fact]
    public void ContinueLoadsSave()
    {
        Open(true);
        Assert.NotEqual(Color.gray, O("Continue").GetComponent<TextMeshProUGUI>().color);
        // Gold is changed to 1 so that the 555 seen after Continue can only come from the save.
        Game.instance.gameData.player.currency.gold.Value = 1;
        Tap("Continue");
        Engine.Run(1f);
        Assert.Equal("MainWorldMap", Scene());
        Assert.Equal(555, Game.instance.gameData.player.currency.gold.Value);
        // Open without a save uses a fresh folder, so Continue must leave the scene and
        // GameStarted untouched.
        Open();
        Assert.False(Game.instance.saveManager.HasSavedGame());
        Tap("Continue");
        Engine.Run(1f);
        Assert.Null(Scene());
        Assert.False(Game.instance.gameData.system.GameStarted);
    }

    /// J5: the language panel opens with its close button, a choice hides it and switches language, sprites and texts.
    [Fact]
    public void ChoosesLanguage()
    {
        Open();
        Tap("Language");
        Assert.True(O("LanguageSelectPanel").activeSelf && O("Close").activeSelf);
        Tap("Close");
        Assert.False(O("LanguageSelectPanel").activeSelf);
        Tap("Language");
        Tap("French");
        Assert.False(O("LanguageSelectPanel").activeSelf);
        Assert.Equal("fr", LocalizationManager.instance.currentLanguage);
        Assert.Equal("title_fr", O("Title Image").GetComponent<Image>().sprite.name);
        Assert.Equal("glyph_fr", O("Language").GetComponent<Image>().sprite.name);
        // Back now opens the quit question in French, which shows the language switch reaches
        // texts too.
        Back();
        Assert.Equal("Quitter le jeu ?", O("Confirmation Title").GetComponent<TextMeshProUGUI>().text);
    }

    /// J6: back closes the language panel, else asks to quit; No stays, Yes quits.
    [Fact]
    public void BackOnTitle()
    {
        Open();
        Tap("Language");
        // With the language panel open, Back only closes it. Only a second Back asks to quit.
        Back();
        Assert.False(O("LanguageSelectPanel").activeSelf || O("ConfirmationPanel").activeSelf);
        Back();
        Assert.True(O("ConfirmationPanel").activeSelf);
        Assert.Equal("Quit the game?", O("Confirmation Title").GetComponent<TextMeshProUGUI>().text);
        Tap("No");
        Assert.False(O("ConfirmationPanel").activeSelf || Application.quitRequested);
        Back();
        Tap("Yes");
        Assert.True(Application.quitRequested);
    }

    /// J7: the animation end starts the game once, also after the menu started it.
    [Fact]
    public void AnimationEndStartsOnce()
    {
        Open();
        var anim = O("TitleAnimation").GetComponent<TitleAnimation>();
        // Console output is captured so scene log lines can be counted. It is restored before the
        // final assertions so a failing check doesn't leave it redirected.
        var output = new StringWriter();
        var console = System.Console.Out;
        System.Console.SetOut(output);
        anim.OnTitleAnimationEnd();
        var data = Game.instance.gameData.player;
        // The first animation end already applies the new-game defaults: 100 gold, 100 HP, 50 mana
        // and the first main quest.
        Assert.Equal((100, 100, 50, "MainQuest_001"), (data.currency.gold.Value, data.combat.currentHealth.Value, data.combat.currentMana.Value, data.quest.currentMainQuest?.id));
        Tap("New Game");
        anim.OnTitleAnimationEnd();
        Engine.Run(2f);
        System.Console.SetOut(console);
        Assert.Equal("Cutscene_Intro", Scene());
        // Exactly one line starting with [scene] means the intro was loaded once, even though both
        // the menu and the animation end tried to start the game.
        Assert.Single(output.ToString().Split('\n'), l => l.StartsWith("[scene]"));
    }
}

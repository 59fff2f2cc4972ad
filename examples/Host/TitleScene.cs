/*
 * Builds the title scene by hand. Every object is created inactive through Make, which records it
 * by name in Objects (the host's tap command looks names up there) and by creation order in a
 * list. Components are added and their references are wired through Engine.SetField by field name;
 * the Title component gets all of its references from one table. Game's object is activated as
 * soon as it has its component, before any other object exists. The rest are activated only at the
 * end, in creation order. Build clears both collections first, so calling it again replaces the
 * lookup rather than mixing two scenes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Builds the title scene the way the scene file holds it: the Game object first, then the title
/// canvas. Serialized fields are set while each object is inactive, so Awake sees them.
/// </summary>
public static class TitleScene
{
    /// <summary>
    /// Language code given to the second button inside the language panel; English uses "en".
    /// </summary>
    public const string SecondLanguage = "fr";

    /// <summary>
    /// Keyed by object name, so a repeated name would overwrite the earlier entry and only the last
    /// object could be tapped.
    /// </summary>
    public static readonly Dictionary<string, GameObject> Objects = new Dictionary<string, GameObject>();
    /// <summary>
    /// Creation order, replayed at the end of Build so objects activate in the same order they were
    /// made.
    /// </summary>
    private static readonly List<GameObject> order = new List<GameObject>();

    public static Title Build()
    {
        Objects.Clear();
        order.Clear();
        var game = Make("Game");
        game.AddComponent<Game>();
        game.SetActive(true);

        var canvas = Make("Canvas");
        canvas.AddComponent<Canvas>();
        var root = canvas.transform;

        var titleImage = Make("Title Image", root).AddComponent<Image>();
        var hGroup = Make("HGroup", root);
        var newGame = MakeText("New Game", hGroup.transform, "New Game");
        var continueGame = MakeText("Continue", hGroup.transform, "Continue");
        // Made through Engine.CreatePrefab rather than Make, so the divider is not in Objects or
        // order and Build never activates it.
        var divider = Engine.CreatePrefab("Divider");
        divider.AddComponent<Image>();

        // Created with a null language code, unlike the two buttons inside the panel, which carry
        // "en" and SecondLanguage.
        var languageButton = MakeLanguageButton("Language", root, null);
        var languagePanel = Make("LanguageSelectPanel", root).AddComponent<LanguageSelectPanel>();
        var close = Make("Close", languagePanel.transform).AddComponent<Button>();
        // Both buttons are made inside the array, so they become children of the panel after
        // Close, in the order English then French.
        Engine.SetField(languagePanel, "languageButtons", new[] {
            MakeLanguageButton("English", languagePanel.transform, "en"),
            MakeLanguageButton("French", languagePanel.transform, SecondLanguage) });
        Engine.SetField(languagePanel, "closeButton", close);

        var settingsPanel = Make("SettingsPanel", root).AddComponent<SettingsPanel>();

        var confirmation = Make("ConfirmationPanel", root).AddComponent<ConfirmationPanel>();
        var ct = confirmation.transform;
        Engine.SetField(confirmation, "titleText", MakeText("Confirmation Title", ct, ""));
        Engine.SetField(confirmation, "text", MakeText("Confirmation Text", ct, ""));
        Engine.SetField(confirmation, "yesButton", Make("Yes", ct).AddComponent<Button>());
        Engine.SetField(confirmation, "noButton", Make("No", ct).AddComponent<Button>());

        var cloudPanel = Make("TitleCloudPanel", root).AddComponent<TitleCloudPanel>();
        var title = Make("Title", root).AddComponent<Title>();
        Engine.SetField(cloudPanel, "titleScript", title);
        // Fills cloudInfo, cloudPlayerEquip, localInfo and localPlayerEquip; the object names get
        // a space instead, e.g. "cloud Info".
        foreach (var side in new[] { "cloud", "local" })
        {
            Engine.SetField(cloudPanel, side + "Info", Make(side + " Info", cloudPanel.transform).AddComponent<CloudInfoPanel>());
            Engine.SetField(cloudPanel, side + "PlayerEquip", Make(side + " Player Equip", cloudPanel.transform).AddComponent<PlayerEquip>());
        }

        var fields = new Dictionary<string, object> {
            { "title", titleImage }, { "HGroup", hGroup }, { "HGroupDividerPrefab", divider },
            { "newGameText", newGame }, { "continueGameText", continueGame },
            { "buyNowText", MakeText("Buy Now", root, "Buy Now") }, { "settingsText", MakeText("Settings", root, "Settings") },
            { "copyright", MakeText("Copyright", root, "(c) The Developers") },
            { "copyrightNorreLor", MakeText("Copyright NorreLor", root, "(c) NorreLor") },
            { "selectLanguageButton", languageButton }, { "languageSelectPanel", languagePanel },
            { "settingsPanel", settingsPanel }, { "confirmationPanel", confirmation },
            { "upsyncButton", MakeIconButton("Upsync", root) }, { "downsyncButton", MakeIconButton("Downsync", root) },
            { "infoButton", MakeIconButton("Info", root) }, { "titleCloudPanel", cloudPanel } };
        foreach (var f in fields)
        {
            Engine.SetField(title, f.Key, f.Value);
        }

        // Made after Title has every field, and handed a reference back to it through its script
        // field.
        Engine.SetField(Make("TitleAnimation", root).AddComponent<TitleAnimation>(), "script", title);

        // The dialog and the cloud panel start hidden in the scene; everything else is active.
        foreach (var go in order)
        {
            // Game's object is already active, so activating it again changes nothing. The
            // confirmation and cloud panels are left inactive.
            if (go != confirmation.gameObject && go != cloudPanel.gameObject) go.SetActive(true);
        }
        return title;
    }

    /// <summary>
    /// Every scene object passes through here. Parenting with worldPositionStays false keeps the
    /// new object's local transform values.
    /// </summary>
    private static GameObject Make(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        if (parent) go.transform.SetParent(parent, false);
        Objects[name] = go;
        order.Add(go);
        return go;
    }

    private static TextMeshProUGUI MakeText(string name, Transform parent, string text)
    {
        var t = Make(name, parent).AddComponent<TextMeshProUGUI>();
        t.text = text;
        return t;
    }

    private static LanguageSelectButton MakeLanguageButton(string name, Transform parent, string code)
    {
        var go = Make(name, parent);
        go.AddComponent<Button>();
        go.AddComponent<Image>();
        var b = go.AddComponent<LanguageSelectButton>();
        b.languageCode = code;
        return b;
    }

    private static IconButton MakeIconButton(string name, Transform parent)
    {
        var go = Make(name, parent);
        go.AddComponent<Button>();
        var b = go.AddComponent<IconButton>();
        // The icon is a separate child object named after its button, e.g. "Upsync Icon", and is
        // also reachable through Objects.
        b.icon = Make(name + " Icon", go.transform).AddComponent<Image>();
        return b;
    }
}

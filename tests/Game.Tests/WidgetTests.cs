/*
 * Builds each HUD widget on a fresh inactive GameObject, wires its serialized fields by name and
 * drives it through combat values, pointer events and the test Engine's clock. Make<T> is the
 * shared setup path. It adds the extra component types first, applies name/value pairs through
 * Engine.SetField, and only then activates the object. Each test calls TestGame.Start first so
 * widgets find game data, sprites and tints. Engine.Step and Engine.Run advance time before sizes,
 * alphas and text are read.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WidgetTests
{
    static Image Img() => new GameObject("i").AddComponent<Image>();

    /// <summary>
    /// Arguments mix component Types and name/value pairs. The Types are filtered out first, so the
    /// rest must alternate string name then value, and an odd count would index past the end.
    /// </summary>
    static T Make<T>(params object[] a) where T : Component
    {
        var go = new GameObject(typeof(T).Name);
        // Unity defers Awake and OnEnable on an inactive object, so the fields set below are in
        // place before the component's own setup reads them. Extra types are added before T so
        // lookups in T find them.
        go.SetActive(false);
        foreach (var t in a.OfType<Type>()) go.AddComponent(t);
        var c = go.AddComponent<T>();
        var f = a.Where(x => !(x is Type)).ToArray();
        for (int i = 0; i < f.Length; i += 2) Engine.SetField(c, (string)f[i], f[i + 1]);
        go.SetActive(true);
        return c;
    }

    /// <summary>J21: player hp, defence and mana bars size to combat values; midground trails; defence icon swaps.</summary>
    [Fact]
    public void PlayerBarsFollowCombat()
    {
        var c = TestGame.Start().gameData.player.combat;
        Image icon = Img(), bg = Img(), hpMid = Img(), hpFg = Img(), defMid = Img(), defFg = Img(), mMid = Img();
        bg.rectTransform.sizeDelta = new Vector2(200, 20);
        var hpBar = Make<PlayerHpBar>("icon", icon, "backgroundBar", bg, "hpMidgroundBar", hpMid, "hpForegroundBar", hpFg, "defMidgroundBar", defMid, "defForegroundBar", defFg);
        var manaBar = Make<PlayerManaBar>("icon", Img(), "backgroundBar", bg, "midgroundBar", mMid, "foregroundBar", Img());
        // One frame lets Start run, and before any combat value changes the icon shows the health
        // sprite.
        Engine.Step(1f / 60f);
        Assert.Equal("UI_iconHealth", icon.sprite.name);
        // Widths are fractions of the 200-wide background: health 50/100 gives 100, mana 10/40
        // gives 50 and defence 5/10 gives 100.
        c.hp.Value = 100; c.currentHealth.Value = 50;
        c.maxMana.Value = 40; c.currentMana.Value = 10;
        c.defence.Value = 10; c.currentDefence.Value = 5;
        // This is checked without a step, so the icon swap follows the value change at once rather
        // than on the next frame.
        Assert.Equal("UI_statDef", icon.sprite.name);
        var half = new Vector2(100, 20);
        // At 0.3 s the foreground is at half width while the midground still trails. By 0.7 s in
        // total, both midgrounds have caught up.
        Engine.Run(0.3f);
        Assert.Equal(half, hpFg.rectTransform.sizeDelta);
        Assert.NotEqual(half, hpMid.rectTransform.sizeDelta);
        Engine.Run(0.4f);
        Assert.Equal(half, hpMid.rectTransform.sizeDelta);
        Assert.Equal(half, defMid.rectTransform.sizeDelta);
        Assert.Equal(new Vector2(50, 20), mMid.rectTransform.sizeDelta);
        // A maximum defence of zero is expected to collapse the defence foreground to width 0
        // rather than yield a division result.
        c.defence.Value = 0;
        Engine.Run(0.3f);
        Assert.Equal(new Vector2(0, 20), defFg.rectTransform.sizeDelta);
        c.currentDefence.Value = 0;
        Assert.Equal("UI_iconHealth", icon.sprite.name);
        // Destroy takes effect at the end of a frame, hence the step. The later value changes must
        // leave both midgrounds where they were.
        UnityEngine.Object.Destroy(hpBar.gameObject);
        UnityEngine.Object.Destroy(manaBar.gameObject);
        Engine.Step(1f / 60f);
        c.currentHealth.Value = 100; c.currentMana.Value = 40;
        Engine.Run(0.7f);
        Assert.True(half == hpMid.rectTransform.sizeDelta && new Vector2(50, 20) == mMid.rectTransform.sizeDelta);
    }

    /// <summary>J21: the enemy bar follows position, size and sorting order; repeated pulses do not stack.</summary>
    [Fact]
    public void EnemyBarFollowsEnemy()
    {
        TestGame.Start();
        Image bg = Img(), fg = Img(), mid = Img(), icon = Img();
        var bar = Make<EnemyHpBar>(typeof(RectTransform), typeof(Canvas), "backgroundBar", bg, "foregroundBar", fg, "midgroundBar", mid, "icon", icon);
        bar.UpdatePosition(new Vector3(1, 3.2f, 0));
        Assert.True(new Vector3(1, 3, 0) == bar.transform.position);
        Assert.Equal(-300, bar.GetComponent<Canvas>().sortingOrder);
        bar.UpdateSize(2);
        // UpdateSize(2) is expected to give an 88 by 16 background. Later widths are fractions of
        // 88: 1/4 gives 22 and 2/4 gives 44.
        Assert.Equal(new Vector2(88, 16), bg.rectTransform.sizeDelta);
        bar.UpdateBar(1, 4);
        Engine.Run(0.3f);
        Assert.Equal(new Vector2(22, 16), fg.rectTransform.sizeDelta);
        Assert.NotEqual(new Vector2(22, 16), mid.rectTransform.sizeDelta);
        Engine.Run(0.4f);
        Assert.Equal(new Vector2(22, 16), mid.rectTransform.sizeDelta);
        // An update to 4/4 is replaced at once by 2/4 with the flag false, and both foreground and
        // midground must still settle at 44.
        bar.UpdateBar(4, 4);
        bar.UpdateBar(2, 4, false);
        Engine.Run(0.7f);
        Assert.True(new Vector2(44, 16) == fg.rectTransform.sizeDelta && new Vector2(44, 16) == mid.rectTransform.sizeDelta);
        bar.ShowIcon(true);
        Engine.Run(0.25f);
        Assert.Equal(1.2, icon.transform.localScale.x, 2);
        // A second ShowIcon must reach the same 1.2 scale after 0.25 s, not a larger one, so
        // pulses do not compound.
        bar.ShowIcon(true);
        Engine.Run(0.25f);
        Assert.Equal(1.2, icon.transform.localScale.x, 2);
    }

    /// <summary>J22: ExpText centres its labels, IconText sets, fades and counts, FPSText refreshes each interval.</summary>
    [Fact]
    public void TextWidgets()
    {
        TestGame.Start();
        TMP_Text t = new GameObject("t").AddComponent<TextMeshPro>(), xp = new GameObject("x").AddComponent<TextMeshPro>();
        xp.text = "XP";
        var exp = Make<ExpText>("text", t, "xp", xp);
        exp.SetText("abcd");
        exp.SetFontSize(10);
        exp.Center();
        Assert.Equal(new Vector2(20, 10), t.rectTransform.sizeDelta);
        Assert.Equal(-3.28, t.rectTransform.anchoredPosition.x, 4);
        Assert.Equal(10.03, xp.rectTransform.anchoredPosition.x, 4);

        var icon = Img();
        var text = new GameObject("l").AddComponent<TextMeshProUGUI>();
        var it = Make<IconText>("icon", icon, "text", text);
        var s = SpriteLoader.Get("Sprites/ui_undithered", "UI_statDef");
        it.Set(s, "7");
        Engine.Step(1f / 60f);
        Assert.True(icon.sprite == s && icon.enabled && icon.color.a == 1 && text.text == "7");
        // A 0.5 s fade restarts the text alpha at 0 and must end fully visible, with the icon left
        // opaque.
        it.SetText("8", 0.5f);
        Assert.Equal(0, text.alpha);
        Engine.Run(0.5f);
        Assert.True(text.alpha == 1 && icon.color.a == 1);
        it.SetIcon(null);
        Assert.False(icon.enabled);
        // The old text must still show 0.15 s in. By 0.4 s it must show the new number, the end
        // colour and unit scale.
        it.SetTextAnimated(42, 0.1f, Color.white, Color.black);
        Engine.Run(0.15f);
        Assert.Equal("8", text.text);
        Engine.Run(0.25f);
        Assert.True(text.text == "42" && text.color == Color.black && text.transform.localScale == Vector3.one);

        // The label stays empty until its first refresh, on the frame after 0.56 s of 0.07 s
        // frames. The next reading gives 70.0 ms, and 1 / 0.07 ≈ 14.3 shows as 14 fps.
        var fps = Make<FPSText>(typeof(TextMeshProUGUI)).GetComponent<TMP_Text>();
        Engine.Run(0.56f, 0.07f);
        Assert.Equal("", fps.text);
        Engine.Step(0.07f);
        Assert.Equal("62.2 ms (16 fps)", fps.text);
        Engine.Run(0.56f, 0.07f);
        Assert.Equal("70.0 ms (14 fps)", fps.text);
    }

    /// <summary>J23: icon, animated, masked and gamepad buttons and the character controller react as pressed.</summary>
    [Fact]
    public void Buttons()
    {
        var game = TestGame.Start();
        var icon = Img();
        var ib = Make<IconButton>(typeof(Button), "icon", icon);
        int n = 0;
        ib.OnButtonPress += () => n++;
        // A pointer-up with no matching down must not fire. One down/up pair fires once, and a
        // stray extra up adds nothing.
        Engine.PointerUp(ib.gameObject);
        Engine.PointerDown(ib.gameObject);
        Engine.PointerUp(ib.gameObject);
        Engine.PointerUp(ib.gameObject);
        Assert.Equal(1, n);
        ib.enabled = false;
        Assert.Equal(0.32f, icon.color.a);
        ib.enabled = true;
        Assert.Equal(1, icon.color.a);

        var ab = Make<AnimatedButton>(typeof(Image), typeof(Button));
        var img = ab.GetComponent<Image>();
        // Scale 2 is set before the first frame and the release returns to it, so the pressed
        // scale 1.8 is 0.9 × 2. The highlight keeps the 0.5 alpha set below, and release restores
        // that exact colour.
        ab.transform.localScale = Vector3.one * 2;
        Engine.Step(1f / 60f);
        img.color = new Color(0, 0, 0, 0.5f);
        Engine.PointerEnter(ab.gameObject);
        var tint = game.staticGameData.values.tints.buttonHighlightTint;
        tint.a = 0.5f;
        Assert.Equal(tint, img.color);
        Engine.PointerDown(ab.gameObject);
        Assert.True(Vector3.one * 1.8f == ab.transform.localScale);
        Engine.PointerUp(ab.gameObject);
        Assert.True(Vector3.one * 2 == ab.transform.localScale && img.color == new Color(0, 0, 0, 0.5f));

        var gb = Make<AnimatedGUIButton>(typeof(Image), typeof(Button));
        Engine.Step(1f / 60f);
        // The GUI variant releases to unit scale and plain white, whatever colour was set before
        // the press.
        gb.GetComponent<Image>().color = Color.gray;
        Engine.PointerDown(gb.gameObject);
        Assert.True(Vector3.one * 0.9f == gb.transform.localScale);
        Engine.PointerUp(gb.gameObject);
        Assert.True(Vector3.one == gb.transform.localScale && gb.GetComponent<Image>().color == Color.white);

        var btn = new GameObject("b").AddComponent<Button>();
        ((RectTransform)btn.transform).sizeDelta = new Vector2(80, 100);
        var mask = new GameObject("m").AddComponent<RectMask2D>();
        var mb = Make<MaskedButton>("baseImage", Img(), "mask", mask, "button", btn);
        // With a 100-high button, a fill of 0.5 gives a mask 51 high and Reset gives 1, consistent
        // with 1 + 0.5 × 100.
        mb.UpdateButton(0.5f);
        Engine.Run(0.35f);
        Assert.Equal(new Vector2(80, 51), mask.rectTransform.sizeDelta);
        mb.Reset();
        Assert.Equal(new Vector2(80, 1), mask.rectTransform.sizeDelta);

        var pad = Make<GamepadButton>(typeof(Image));
        // In the test environment the gamepad prompt is expected to hide its own object on its
        // first frame.
        Engine.Step(1f / 60f);
        Assert.False(pad.gameObject.activeSelf);

        var cc = Make<CharController>(typeof(SkinnedMeshRenderer));
        var mat = cc.GetComponent<SkinnedMeshRenderer>().material;
        // The attack must move the model forward in x within 0.1 s and be back at the origin by
        // 0.3 s. Fade out reaches alpha 0 within 0.25 s, and fade in returns it to 1 within 0.1 s.
        cc.StartCoroutine(cc.AttackCoroutine());
        Engine.Step(0.1f);
        Assert.True(cc.transform.localPosition.x > 0);
        Engine.Run(0.2f);
        Assert.True(Vector3.zero == cc.transform.localPosition);
        cc.StartCoroutine(cc.FadeOutCoroutine());
        Engine.Run(0.25f);
        Assert.Equal(0, mat.color.a);
        cc.StartCoroutine(cc.FadeInCoroutine());
        Engine.Run(0.1f);
        Assert.Equal(1, mat.color.a);
    }
}

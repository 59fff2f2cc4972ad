/*
 * Keeps the player's health and defence bars in step with the combat data. Start subscribes to the
 * reactive values and routes each change into UpdateHpBar or UpdateDefBar, which size the fills
 * against the background bar. The icon shows a defence sprite while current defence is above zero
 * and a health sprite otherwise.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PlayerHpBar : MonoBehaviour {
    [SerializeField] private Image icon;
    [SerializeField] private Image backgroundBar;
    [SerializeField] private Image hpMidgroundBar;
    [SerializeField] private Image hpForegroundBar;
    [SerializeField] private Image defMidgroundBar;
    [SerializeField] private Image defForegroundBar;

    void Start() {
        CombatData c = Game.instance.gameData.player.combat;

        // AddTo disposes each subscription along with this GameObject, so the callbacks stop once
        // the bar is destroyed.
        c.currentDefence.Subscribe(def => {
            if (def > 0) {
                icon.sprite = SpriteLoader.Get("Sprites/ui_undithered", "UI_statDef");
            }
            else {
                icon.sprite = SpriteLoader.Get("Sprites/ui_undithered", "UI_iconHealth");
            }
        }).AddTo(this);

        // A change to either the current or the maximum value redraws from both values, so raising
        // the maximum shrinks the fill.
        Observable.Merge(c.currentDefence, c.defence).Subscribe(def => {
            UpdateDefBar(c.currentDefence.Value, c.defence.Value, true);
        }).AddTo(this);

        Observable.Merge(c.currentHealth, c.hp).Subscribe(hp => {
            UpdateHpBar(c.currentHealth.Value, c.hp.Value, true);
        }).AddTo(this);
    }

    public void UpdateDefBar(int value, int max, bool animated = true) {
        // A zero maximum gives an empty bar instead of dividing by zero.
        var v = (max == 0) ? 0.0f : Mathf.Clamp01((float)value / (float)max);
        var parentRect = backgroundBar.rectTransform.rect;
        var sz = new Vector2(v * parentRect.width, parentRect.height);

        if (animated) {
            defForegroundBar.rectTransform.DOSizeDelta(sz, 0.2f, false);
            defMidgroundBar.rectTransform.DOSizeDelta(sz, 0.2f, false).SetDelay(0.4f);
        }
        else {
            // Only the foreground is snapped here, and the midground keeps its current size.
            defForegroundBar.rectTransform.DOKill();
            defForegroundBar.rectTransform.sizeDelta = sz;
        }
    }

    public void UpdateHpBar(int value, int max, bool animated = true) {
        var v = Mathf.Clamp01((float)value / (float)max);
        var parentRect = backgroundBar.rectTransform.rect;
        var sz = new Vector2(v * parentRect.width, parentRect.height);

        if (animated) {
            hpForegroundBar.rectTransform.DOSizeDelta(sz, 0.2f, false);
            hpMidgroundBar.rectTransform.DOSizeDelta(sz, 0.2f, false).SetDelay(0.4f);
        }
        else {
            hpForegroundBar.rectTransform.DOKill();
            hpForegroundBar.rectTransform.sizeDelta = sz;
        }
    }
}

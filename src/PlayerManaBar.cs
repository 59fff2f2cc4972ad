/*
 * Keeps the player's mana bar in step with current and maximum mana from the combat data, sizing
 * the fills against the background bar's rect.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PlayerManaBar : MonoBehaviour {
    [SerializeField] private Image icon;
    [SerializeField] private Image backgroundBar;
    [SerializeField] private Image midgroundBar;
    [SerializeField] private Image foregroundBar;

    void Start() {
        var combat = Game.instance.gameData.player.combat;

        // Either stream firing redraws from both values, so a change of max mana rescales the bar.
        Observable.Merge(combat.currentMana, combat.maxMana).Subscribe(mana => {
            UpdateManaBar(combat.currentMana.Value, Game.instance.gameData.player.combat.maxMana.Value, true);
        }).AddTo(this);
    }

    public void UpdateManaBar(int value, int max, bool animated = true) {
        // For 15 of 60 mana on a 200-wide background, v is 0.25 and the fill is 50 wide.
        var v = Mathf.Clamp01((float)value / (float)max);
        var parentRect = backgroundBar.rectTransform.rect;
        var sz = new Vector2(v * parentRect.width, parentRect.height);
        
        if (animated) {
            foregroundBar.rectTransform.DOSizeDelta(sz, 0.2f, false);
            // The midground starts 0.4 s later, so it trails the foreground and the change stays
            // visible for a moment.
            midgroundBar.rectTransform.DOSizeDelta(sz, 0.2f, false).SetDelay(0.4f);
        }
        else {
            foregroundBar.rectTransform.DOKill();
            foregroundBar.rectTransform.sizeDelta = sz;
        }
    }
}

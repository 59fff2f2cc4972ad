/*
 * Places, sizes and fills a health bar for an enemy, drawing the fill as a foreground image with a
 * trailing midground. UpdateBar measures the fill against the bar's own rect, so UpdateSize should
 * run before it. ShowIcon pulses an icon by scale.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class EnemyHpBar : MonoBehaviour {
    public static float widthToSizeRatio = 44;

    [SerializeField] protected Image backgroundBar;
    [SerializeField] protected Image foregroundBar;
    [SerializeField] protected Image midgroundBar;
    [SerializeField] protected Image icon;
    RectTransform rectTransform;
    Canvas canvas;
    RectTransform iconRectTransform;

    Vector3 cachedIconScale;

    void Awake() {
        rectTransform = GetComponent<RectTransform>();
        canvas = GetComponent<Canvas>();
        iconRectTransform = icon.rectTransform;
        cachedIconScale = iconRectTransform.localScale;
    }

    public void UpdatePosition(Vector3 position) {
        // The bar sits 0.2 below the given point, and its sorting order is taken from that lowered
        // y.
        position.y -= 0.2f;
        rectTransform.position = position;
        canvas.sortingOrder = Formula.GetSortingOrder(position.y);
    }

    //value is the size of the character box, not a percentage
    public void UpdateSize(float size) {
        // widthToSizeRatio is width per unit of size, so size 2 gives an 88 by 16 bar.
        rectTransform.sizeDelta = new Vector2(widthToSizeRatio * size, 16.0f);
        backgroundBar.rectTransform.sizeDelta = rectTransform.sizeDelta;
    }

    public void UpdateBar(int value, int max, bool animated = true) {
        // For 30 of 120 hp, v is 0.25, so an 88-wide bar gets a 22-wide fill.
        float v = Mathf.Clamp01((float)value / (float)max);
        var sz = new Vector2(v * rectTransform.rect.width, rectTransform.rect.height);
        
        if (animated) {
            foregroundBar.rectTransform.DOSizeDelta(sz, 0.2f, false);
            // The midground waits 0.4 s and then tweens for 0.2 s, so it trails the foreground and
            // the gap shows the change briefly.
            midgroundBar.rectTransform.DOSizeDelta(sz, 0.2f, false).SetDelay(0.4f);
        }
        else {
           // Pending tweens are stopped so they don't overwrite the snapped sizes.
           foregroundBar.rectTransform.DOKill();
           midgroundBar.rectTransform.DOKill();
           foregroundBar.rectTransform.sizeDelta = sz;
           midgroundBar.rectTransform.sizeDelta = sz;
        }
    }

    public void ShowIcon(bool show) {
        icon.gameObject.SetActive(show);
        // The scale is reset and old tweens are killed first, so repeated calls do not stack the
        // additive 0.2 growth before the endless yoyo starts.
        iconRectTransform.localScale = cachedIconScale;
        iconRectTransform.DOKill();
        iconRectTransform.DOBlendableScaleBy(new Vector3(0.2f, 0.2f, 0), 0.25f).SetLoops(-1, LoopType.Yoyo);
    }
}

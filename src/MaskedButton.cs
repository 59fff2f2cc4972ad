/*
 * Reveals a button through a RectMask2D by growing the mask's height from 1 toward the button's
 * height.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MaskedButton : MonoBehaviour {
    [SerializeField] private Image baseImage;
    [SerializeField] private RectMask2D mask;
    [SerializeField] private Button button;

    public void UpdateButton(float t) {
        var masked = button.GetComponent<RectTransform>().sizeDelta;
        // For t of 0.5 on a 200 by 80 button, the mask tweens to 200 by 41.
        mask.rectTransform.DOSizeDelta(new Vector2(masked.x, 1.0f + t * masked.y), 0.35f);
    }

    public void Reset() {
        var masked = button.GetComponent<RectTransform>().sizeDelta;
        mask.rectTransform.sizeDelta = new Vector2(masked.x, 1.0f);
    }
}

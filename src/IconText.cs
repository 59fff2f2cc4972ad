/*
 * Drives an icon and a TextMeshPro label together, setting each directly or fading it in from
 * transparent with DOTween. A null sprite hides the icon instead.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class IconText : MonoBehaviour {
    [SerializeField] private Image icon;
    [SerializeField] private TextMeshProUGUI text;

    public void Set(Sprite sprite, string text) {
        SetIcon(sprite, 0.0f);
        SetText(text);
    }

    public void SetIcon(Sprite sprite) {
        if (sprite == null) {
            icon.enabled = false;
        }
        else {
            icon.enabled = true;
            icon.sprite = sprite;
        }
    }

    public void SetIcon(Sprite sprite, float duration) {
        if (sprite == null) {
            icon.enabled = false;
        }
        else {
            icon.enabled = true;
            icon.sprite = sprite;

            // Alpha is zeroed before the tween so that every call fades in from fully transparent.
            icon.SetAlpha(0.0f);
            icon.DOFade(1.0f, duration);
        }
    }

    public void SetText(string text) {
        this.text.text = text;
    }

    public void SetTextColor(Color color) {
        text.color = color;
    }

    public void SetText<T>(T value) {
        text.text = value.ToString();
    }

    public void SetText(string text, float duration) {
        this.text.text = text;

        // The text starts transparent and fades in over the duration.
        this.text.SetAlpha(0.0f);
        this.text.DOFade(1.0f, duration);
    }

    /// <summary>
    /// The sequence holds for twice the duration and then grows the text to 1.5 while tinting to
    /// toColor and typing out the value. It then shrinks back to 1 in half the duration. With a
    /// duration of 0.2 that is 0.4 + 0.2 + 0.1 = 0.7 s.
    /// </summary>
    public void SetTextAnimated<T>(T value, float duration, Color fromColor, Color toColor) {
        // fromColor is applied at once, so it shows throughout the opening wait.
        text.color = fromColor;
        var seq = DOTween.Sequence();
        seq.AppendInterval(duration * 2.0f);
        seq.Append(text.transform.DOScale(new Vector3(1.5f, 1.5f, 1.0f), duration).SetEase(Ease.InOutExpo));
        seq.Join(text.DOBlendableColor(toColor, duration));
        seq.Join(text.DOText(value.ToString(), duration));
        seq.Append(text.transform.DOScale(new Vector3(1.0f, 1.0f, 1.0f), duration * 0.5f).SetEase(Ease.Linear));

        seq.Play();
    }
}

// Stand-in for DOTween: the shortcut extension methods (DOScale, DOFade, DOSizeDelta, ...) the game calls.
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static float L(float a, float b, float t) => t >= 1f ? b : a + (b - a) * t;
        static Vector2 L(Vector2 a, Vector2 b, float t) => new Vector2(L(a.x, b.x, t), L(a.y, b.y, t));
        static Vector3 L(Vector3 a, Vector3 b, float t) => new Vector3(L(a.x, b.x, t), L(a.y, b.y, t), L(a.z, b.z, t));
        static Color A(Color c, float a) { c.a = a; return c; }

        static Tweener Float(object target, float d, Func<float> get, Action<float> set, float end) =>
            DOTween.To(target, d, () => { float s = get(); return e => set(L(s, end, e)); });

        /// <summary>
        /// This stub takes no complete flag, unlike DOTween's DOKill, which can complete tweens
        /// before killing them.
        /// </summary>
        public static int DOKill(this Component target) => DOTween.Kill(target);

        public static Tweener DOScale(this Transform t, Vector3 end, float duration) =>
            DOTween.To(t, duration, () => { var s = t.localScale; return e => t.localScale = L(s, end, e); });

        public static Tweener DOScale(this Transform t, float end, float duration) => t.DOScale(new Vector3(end, end, end), duration);

        // Blendable: adds only the change since its last step, so it stacks with other scaling.
        public static Tweener DOBlendableScaleBy(this Transform t, Vector3 by, float duration) =>
            DOTween.To(t, duration, () => { float last = 0f; return e => { t.localScale = t.localScale + by * (e - last); last = e; }; });

        /// <summary>
        /// Fast lerps each Euler angle directly, so going from 350 to 10 turns 340 degrees through
        /// 180; DOTween's Fast takes the shortest way, 20 degrees.
        /// </summary>
        public static Tweener DOLocalRotate(this Transform t, Vector3 end, float duration, RotateMode mode = RotateMode.Fast) =>
            DOTween.To(t, duration, () => { var s = t.localEulerAngles; var to = mode == RotateMode.LocalAxisAdd ? s + end : end; return e => t.localEulerAngles = L(s, to, e); });

        // Swings localPosition along punch, vibrato times, fading out, and ends where it began.
        public static Tweener DOPunchPosition(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f) =>
            DOTween.To(t, duration, () =>
            {
                var s = t.localPosition;
                return e =>
                {
                    float w = e >= 1f ? 0f : MathF.Sin(e * MathF.PI * Math.Max(1, vibrato)) * (1f - e);
                    if (w < 0f) w *= Math.Clamp(elasticity, 0f, 1f);
                    t.localPosition = w == 0f ? s : s + punch * w;
                };
            }).SetEase(Ease.Linear);

        public static Tweener DOSizeDelta(this RectTransform t, Vector2 end, float duration, bool snapping = false) =>
            DOTween.To(t, duration, () => { var s = t.sizeDelta; return e => { var v = L(s, end, e); t.sizeDelta = snapping ? new Vector2(MathF.Round(v.x), MathF.Round(v.y)) : v; }; });

        public static Tweener DOAnchorPosY(this RectTransform t, float end, float duration) =>
            Float(t, duration, () => t.anchoredPosition.y, y => { var p = t.anchoredPosition; p.y = y; t.anchoredPosition = p; }, end);

        public static Tweener DOFade(this Graphic g, float end, float duration) => Float(g, duration, () => g.color.a, a => g.color = A(g.color, a), end);
        public static Tweener DOFade(this SpriteRenderer r, float end, float duration) => Float(r, duration, () => r.color.a, a => r.color = A(r.color, a), end);
        public static Tweener DOFade(this Material m, float end, float duration) => Float(m, duration, () => m.color.a, a => m.color = A(m.color, a), end);

        // Moves the colour from its value at start to end (the game runs no other colour tween beside it).
        public static Tweener DOBlendableColor(this Graphic g, Color end, float duration) =>
            DOTween.To(g, duration, () => { var s = g.color; return e => g.color = new Color(L(s.r, end.r, e), L(s.g, end.g, e), L(s.b, end.b, e), L(s.a, end.a, e)); });

        // Types end over the duration: the text shows a growing prefix of it.
        public static Tweener DOText(this TMP_Text text, string end, float duration) =>
            DOTween.To(text, duration, () => e => text.text = e >= 1f ? end : end.Substring(0, (int)(end.Length * e)));
    }
}

// Stand-in for DOTween (DG.Tweening): the shortcut tweens that the scripts call. Each moves its value
// every frame from the value it had when the tween started, along a simple ease curve.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening.Plugins.Options { }

namespace DG.Tweening {
    public enum Ease { OutQuad, Linear, InCubic, InCirc, InOutCubic, InOutBack, OutBack, OutBounce }

    public class Tweener {
        internal UnityEngine.Object target;
        internal bool paused;
        float duration, delay, elapsed;
        int loops = 1, done;
        Ease ease;
        Func<Action<float>> begin;
        Action<float> apply;
        Action complete;

        internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> begin) {
            this.target = target;
            this.duration = duration;
            this.begin = begin;
        }

        public Tweener SetEase(Ease ease) { this.ease = ease; return this; }
        public Tweener SetLoops(int loops) { this.loops = loops; return this; }
        public Tweener SetDelay(float delay) { this.delay = delay; return this; }
        public Tweener OnComplete(Action action) { complete = action; return this; }

        float Curve(float t) {
            var n = ease.ToString();
            // Only four curves exist here: InOut eases use smoothstep, other In eases t squared,
            // Linear stays linear and the rest use OutQuad, so InOutBack, OutBack and OutBounce
            // lose the overshoot and bounce they have in DOTween.
            return n == "Linear" ? t : n.StartsWith("InOut") ? t * t * (3 - 2 * t) : n.StartsWith("In") ? t * t : 1 - (1 - t) * (1 - t);
        }

        // False once the tween has ended: all loops done, or its target destroyed.
        internal bool Step(float dt) {
            if (!target) return false;
            if (paused) return true;
            if (delay > 0) {
                delay -= dt;
                if (delay > 0) return true;
                dt = -delay;
            }
            apply ??= begin();
            elapsed += dt;
            var t = duration <= 0 ? 1 : Math.Min(elapsed / duration, 1);
            apply(Curve(t));
            if (t < 1) return true;
            if (loops == -1 || ++done < loops) {
                elapsed = 0;
                return true;
            }
            complete?.Invoke();
            return false;
        }
    }

    public static class ShortcutExtensions {
        static List<Tweener> tweens = new List<Tweener>();

        internal static void Step(float dt) {
            foreach (var t in tweens.ToList())
                if (!t.Step(dt)) tweens.Remove(t);
        }

        static Tweener To(UnityEngine.Object target, float duration, Func<Action<float>> begin) {
            var t = new Tweener(target, duration, begin);
            tweens.Add(t);
            return t;
        }

        static Tweener Float(UnityEngine.Object target, float end, float duration, Func<float> get, Action<float> set) =>
            To(target, duration, () => { var a = get(); return p => set(p < 1 ? a + (end - a) * p : end); });

        static Tweener Tint(UnityEngine.Object target, Color end, float duration, Func<Color> get, Action<Color> set) =>
            To(target, duration, () => { var a = get(); return p => set(p < 1 ? Color.Lerp(a, end, p) : end); });

        public static Tweener DOAnchorPosX(this RectTransform t, float x, float duration) =>
            Float(t, x, duration, () => t.anchoredPosition.x, v => t.anchoredPosition = new Vector2(v, t.anchoredPosition.y));
        public static Tweener DOAnchorPosY(this RectTransform t, float y, float duration) =>
            Float(t, y, duration, () => t.anchoredPosition.y, v => t.anchoredPosition = new Vector2(t.anchoredPosition.x, v));
        public static Tweener DOFade(this Image i, float alpha, float duration) => Float(i, alpha, duration, () => i.color.a, v => i.color.a = v);
        public static Tweener DOFillAmount(this Image i, float fill, float duration) => Float(i, fill, duration, () => i.fillAmount, v => i.fillAmount = v);
        public static Tweener DOColor(this Image i, Color c, float duration) => Tint(i, c, duration, () => i.color, v => i.color = v);
        public static Tweener DOColor(this SpriteRenderer r, Color c, float duration) => Tint(r, c, duration, () => r.color, v => r.color = v);
        public static Tweener DOMove(this Transform t, Vector3 end, float duration) =>
            To(t, duration, () => { var a = t.position; return p => t.position = p < 1 ? a + (end - a) * p : end; });
        public static Tweener DOMoveX(this Transform t, float x, float duration) =>
            Float(t, x, duration, () => t.position.x, v => t.position = new Vector3(v, t.position.y, t.position.z));
        public static Tweener DOMoveY(this Transform t, float y, float duration) =>
            Float(t, y, duration, () => t.position.y, v => t.position = new Vector3(t.position.x, v, t.position.z));
        public static Tweener DOLocalMoveX(this Transform t, float x, float duration) => Float(t, x, duration, () => t.localPosition.x, v => t.localPosition.x = v);
        public static Tweener DOLocalMoveY(this Transform t, float y, float duration) => Float(t, y, duration, () => t.localPosition.y, v => t.localPosition.y = v);
        public static Tweener DOScaleY(this Transform t, float y, float duration) => Float(t, y, duration, () => t.localScale.y, v => t.localScale.y = v);
        /// <summary>
        /// Only the z angle is tweened here, while DOTween's DORotate moves all three axes.
        /// </summary>
        public static Tweener DORotate(this Transform t, Vector3 end, float duration) => Float(t, end.z, duration, () => t.eulerAngles.z, v => t.eulerAngles.z = v);
        public static Tweener DOOrthoSize(this Camera c, float size, float duration) => Float(c, size, duration, () => c.orthographicSize, v => c.orthographicSize = v);
        /// <summary>
        /// Vibrato and randomness are ignored here: the offset is redrawn every frame within
        /// ±strength and shrinks linearly, whereas DOTween uses vibrato to set how often it shakes.
        /// </summary>
        public static Tweener DOShakePosition(this Camera c, float duration, float strength, int vibrato, float randomness) =>
            To(c, duration, () => {
                var a = c.transform.position;
                return p => c.transform.position = p < 1 ? a + new Vector3(UnityEngine.Random.Range(-strength, strength), UnityEngine.Random.Range(-strength, strength), 0) * (1 - p) : a;
            });

        public static int DOPause(this Component target) {
            var paused = tweens.Where(t => t.target == target).ToList();
            paused.ForEach(t => t.paused = true);
            return paused.Count;
        }
    }
}

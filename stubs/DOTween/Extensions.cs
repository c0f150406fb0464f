// Stand-in for DOTween (DG.Tweening): the chained settings (SetEase, SetLoops, OnComplete, Play...) and the
// shortcut tweens on Transform, RectTransform, Image, TextMeshProUGUI, CanvasGroup and AudioSource.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        /// <summary>
        /// Tweens here run only after Play is called, or while they sit in a sequence that is
        /// playing; DOTween, by default, plays each new tween on its own as soon as it is created.
        /// </summary>
        public static T Play<T>(this T t) where T : Tween
        {
            DOTween.Play(t);
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetSpeedBased<T>(this T t, bool isSpeedBased = true) where T : Tween
        {
            t.speedBased = isSpeedBased;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStart = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onUpdate = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// Takes no complete flag, so killing never jumps a tween to its end values, which
        /// DOTween's DOKill(true) does.
        /// </summary>
        public static int DOKill(this Component target)
        {
            return DOTween.Kill(target);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(Vector3.one * endValue, duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return TweenVector(target, () => target.localScale, v => target.localScale = v, endValue, duration, false);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return TweenVector(target, () => target.position, v => target.position = v, endValue, duration, false);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return TweenVector(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, false);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return DOTween.Float(target, () => target.position.y, y =>
            {
                Vector3 p = target.position;
                p.y = y;
                target.position = p;
            }, endValue, duration);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, endValue, duration, mode, false);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, endValue, duration, mode, true);
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            Vector2 start = Vector2.zero;
            return new Tweener(target, duration, () =>
            {
                start = target.anchoredPosition;
                return (endValue - start).magnitude;
            }, p => target.anchoredPosition = start + (endValue - start) * p);
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return DOTween.Float(target, () => target.color.a, a =>
            {
                Color c = target.color;
                c.a = a;
                target.color = c;
            }, endValue, duration);
        }

        public static Tweener DOFade(this TextMeshProUGUI target, float endValue, float duration)
        {
            return DOTween.Float(target, () => target.color.a, a =>
            {
                Color c = target.color;
                c.a = a;
                target.color = c;
            }, endValue, duration);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.Float(target, () => target.alpha, a => target.alpha = a, endValue, duration);
        }

        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            return DOTween.Float(target, () => target.volume, v => target.volume = v, endValue, duration);
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return DOTween.Float(target, () => target.fillAmount, f => target.fillAmount = f, endValue, duration);
        }

        // Fast: each Euler angle turns the short way. LocalAxisAdd: turns by endValue about the local axes.
        static Tweener Rotate(Transform target, Vector3 endValue, float duration, RotateMode mode, bool local)
        {
            if (mode == RotateMode.LocalAxisAdd)
            {
                Quaternion start = Quaternion.identity;
                return new Tweener(target, duration, () =>
                {
                    start = target.rotation;
                    return endValue.magnitude;
                }, p => target.rotation = start * Quaternion.Euler(endValue * p));
            }
            if (local)
            {
                return TweenVector(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration, true);
            }
            return TweenVector(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration, true);
        }

        static Tweener TweenVector(Transform target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration, bool angles)
        {
            Vector3 start = Vector3.zero, change = Vector3.zero;
            return new Tweener(target, duration, () =>
            {
                start = getter();
                change = endValue - start;
                if (angles)
                {
                    change = new Vector3(ShortAngle(change.x), ShortAngle(change.y), ShortAngle(change.z));
                }
                return change.magnitude;
            }, p => setter(start + change * p));
        }

        static float ShortAngle(float a)
        {
            a %= 360;
            return a > 180 ? a - 360 : a < -180 ? a + 360 : a;
        }
    }
}

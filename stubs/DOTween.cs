// Stand-in for DOTween (DG.Tweening): a rotation lands on its end value at once; a shake leaves the
// position as it is.
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Linear }

    public class Tweener { }

    public static class DOTween
    {
        public static void Init() { }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            target.rotation = Quaternion.Euler(endValue);
            return new Tweener();
        }

        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10) => new Tweener();

        public static Tweener SetEase(this Tweener t, Ease ease) => t;
    }
}

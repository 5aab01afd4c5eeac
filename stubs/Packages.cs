// Small working replacements, written here from the game's calls, for the Unity packages it uses
// and that no registry here serves: DOTween (DG.Tweening), TextMeshPro (TMPro), Unity.Mathematics,
// Visual Scripting's IsDestroyed, and Cartoon FX's particle text.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>Changes a transform linearly over its duration in scaled time, then calls OnComplete.</summary>
    public class Tween
    {
        readonly Transform target;
        readonly float duration;
        readonly Action<float> apply;
        float elapsed;
        TweenCallback onComplete;

        internal Tween(Transform target, float duration, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.apply = apply;
            DOTween.running.Add(this);
        }

        public Tween OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        internal void Step(float seconds)
        {
            // A tween whose target was destroyed ends with it.
            if (target == null)
            {
                DOTween.running.Remove(this);
                return;
            }

            elapsed += seconds;
            apply(duration > 0 ? Math.Min(1, elapsed / duration) : 1);
            if (elapsed < duration) return;
            DOTween.running.Remove(this);
            onComplete?.Invoke();
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> running = new List<Tween>();

        internal static void Update(float seconds)
        {
            foreach (var tween in running.ToArray()) tween.Step(seconds);
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOScale(this Transform target, float endValue, float duration)
        {
            var from = target.localScale;
            return new Tween(target, duration, k => target.localScale = from + (new Vector3(endValue, endValue, endValue) - from) * k);
        }

        public static Tween DOMoveY(this Transform target, float endValue, float duration)
        {
            var from = target.position.y;
            return new Tween(target, duration, k => target.position = target.position with { y = from + (endValue - from) * k });
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text;
    }
}

namespace Unity.Mathematics
{
    /// <summary>A seeded xorshift generator: the same seed gives the same sequence.</summary>
    public struct Random
    {
        public uint state;

        public Random(uint seed)
        {
            state = seed;
        }

        uint Next()
        {
            state ^= state << 13;
            state ^= state >> 17;
            state ^= state << 5;
            return state;
        }

        /// <summary>From min up to, not including, max.</summary>
        public int NextInt(int min, int max) => min + (int)((ulong)Next() * (ulong)(max - min) >> 32);

        public float NextFloat(float min, float max) => min + (max - min) * (Next() >> 8) / (float)(1 << 24);
    }
}

namespace Unity.VisualScripting
{
    public static class UnityObjectUtility
    {
        /// <summary>True for an object that was destroyed, false for a live one or a null reference.</summary>
        public static bool IsDestroyed(this UnityEngine.Object target) => !(target is null) && target == null;
    }
}

namespace CartoonFX
{
    public class CFXR_ParticleText : MonoBehaviour
    {
        public string text;
        public void UpdateText(string newText) => text = newText;
    }
}

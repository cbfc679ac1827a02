// Stand-in for the Unity engine (not the engine itself): a colour gradient over time 0 to 1, evaluated
// for real from its keys.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum GradientMode
    {
        Blend,
        Fixed
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color color, float time)
        {
            this.color = color;
            this.time = time;
        }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    /// <summary>
    /// Colour comes from the colour keys and alpha from the alpha keys; the alpha of a colour key is
    /// not used.
    /// </summary>
    [Serializable]
    public class Gradient
    {
        private GradientColorKey[] _colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        private GradientAlphaKey[] _alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientMode mode { get; set; }
        public GradientColorKey[] colorKeys => (GradientColorKey[])_colorKeys.Clone();
        public GradientAlphaKey[] alphaKeys => (GradientAlphaKey[])_alphaKeys.Clone();

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            _colorKeys = colorKeys.OrderBy(k => k.time).ToArray();
            _alphaKeys = alphaKeys.OrderBy(k => k.time).ToArray();
        }

        public Color Evaluate(float time)
        {
            Color color = Sample(_colorKeys.Select(k => (k.time, k.color)).ToArray(), time, Color.Lerp);
            color.a = Sample(_alphaKeys.Select(k => (k.time, k.alpha)).ToArray(), time, (a, b, t) => a + (b - a) * t);
            return color;
        }

        /// <summary>
        /// Before the first key and after the last the end key holds; Fixed mode takes the next key
        /// without blending.
        /// </summary>
        private T Sample<T>((float time, T value)[] keys, float time, Func<T, T, float, T> lerp)
        {
            int next = 0;
            while (next < keys.Length && keys[next].time < time)
                next++;

            if (next == 0)
                return keys[0].value;
            if (next == keys.Length)
                return keys[keys.Length - 1].value;
            if (mode == GradientMode.Fixed)
                return keys[next].value;

            var previous = keys[next - 1];
            return lerp(previous.value, keys[next].value, (time - previous.time) / (keys[next].time - previous.time));
        }
    }
}

// Stand-in for the Unity engine, not the engine: the value types and curves, with only the members
// that the game, its example and its tests call. Curves and gradients interpolate linearly.
using System;
using System.Linq;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 one => new Vector2(1, 1);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(Mathf.Lerp(a.x, b.x, t), Mathf.Lerp(a.y, b.y, t), Mathf.Lerp(a.z, b.z, t));
        }
    }

    public struct Vector4
    {
        public float x, y, z, w;

        public Vector4(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public static Quaternion identity => new Quaternion { w = 1 };
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1, 1, 1);
        public static Color red => new Color(1, 0, 0);

        public static Color Lerp(Color a, Color b, float t)
        {
            return new Color(Mathf.Lerp(a.r, b.r, t), Mathf.Lerp(a.g, b.g, t), Mathf.Lerp(a.b, b.b, t), Mathf.Lerp(a.a, b.a, t));
        }
    }

    public static class Mathf
    {
        public static float Floor(float f) => (float)Math.Floor(f);
        public static float Max(float a, float b) => Math.Max(a, b);
        /// <summary>
        /// Math.Clamp throws when min is above max, where Unity's Mathf.Clamp returns a value
        /// instead.
        /// </summary>
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0, 1);
    }

    public struct Keyframe
    {
        public float time, value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public float Evaluate(float time)
        {
            // An empty key array throws here, where Unity's AnimationCurve.Evaluate returns 0.
            if (time <= keys[0].time)
                return keys[0].value;
            if (time >= keys[keys.Length - 1].time)
                return keys[keys.Length - 1].value;
            Keyframe last = keys.Last(k => k.time <= time), next = keys.First(k => k.time > time);
            return Mathf.Lerp(last.value, next.value, (time - last.time) / (next.time - last.time));
        }
    }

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

    public class Gradient
    {
        public GradientColorKey[] colorKeys;

        public Color Evaluate(float time)
        {
            // Alpha is taken from the colour keys, and a gradient whose keys were never set
            // throws; Unity reads alpha from separate alpha keys and gives a new Gradient default
            // keys.
            Func<Func<Color, float>, float> channel = c => new AnimationCurve(colorKeys.Select(k => new Keyframe(k.time, c(k.color))).ToArray()).Evaluate(time);
            return new Color(channel(c => c.r), channel(c => c.g), channel(c => c.b), channel(c => c.a));
        }
    }
}

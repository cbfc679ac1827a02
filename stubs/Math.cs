// Stand-in for the Unity engine (not the engine itself): the maths types that src/ uses, computed for
// real on top of System.Numerics.
using System;
using System.Globalization;
using N = System.Numerics;

namespace UnityEngine
{
    [Serializable]
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    [Serializable]
    public struct Vector3 : IEquatable<Vector3>
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 one => new Vector3(1f, 1f, 1f);
        public static Vector3 up => new Vector3(0f, 1f, 0f);
        public static Vector3 forward => new Vector3(0f, 0f, 1f);

        /// <summary>
        /// This is private in this stub, whereas Unity's magnitude is public.
        /// </summary>
        private float magnitude => MathF.Sqrt(x * x + y * y + z * z);

        /// <summary>
        /// A vector too short to have a direction gives zero.
        /// </summary>
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

        public void Normalize()
        {
            this = normalized;
        }

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);

        internal static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        internal N.Vector3 Numerics => new N.Vector3(x, y, z);

        internal static Vector3 From(N.Vector3 v) => new Vector3(v.X, v.Y, v.Z);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

        /// <summary>
        /// Exact comparison of the components.
        /// </summary>
        public static bool operator ==(Vector3 a, Vector3 b) => a.x == b.x && a.y == b.y && a.z == b.z;
        /// <summary>
        /// Both operators compare exactly in this stub, unlike Unity, whose == treats vectors
        /// closer than about 1e-5 as equal.
        /// </summary>
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

        public static implicit operator Vector4(Vector3 v) => new Vector4(v.x, v.y, v.z, 0f);

        public bool Equals(Vector3 other) => this == other;
        public override bool Equals(object obj) => obj is Vector3 other && this == other;
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }

    [Serializable]
    public struct Vector4
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Vector4(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2}, {3:F2})", x, y, z, w);
    }

    [Serializable]
    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        /// <summary>
        /// Degrees; turns around Z first, then X, then Y.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z) =>
            From(N.Quaternion.CreateFromYawPitchRoll(y * Mathf.Deg2Rad, x * Mathf.Deg2Rad, z * Mathf.Deg2Rad));

        public static Quaternion AngleAxis(float angle, Vector3 axis) =>
            From(N.Quaternion.CreateFromAxisAngle(N.Vector3.Normalize(axis.Numerics), angle * Mathf.Deg2Rad));

        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
        {
            var from = N.Vector3.Normalize(fromDirection.Numerics);
            var to = N.Vector3.Normalize(toDirection.Numerics);
            float dot = Mathf.Clamp(N.Vector3.Dot(from, to), -1f, 1f);
            var axis = N.Vector3.Cross(from, to);
            if (axis.LengthSquared() < 1e-12f)
            {
                if (dot > 0f)
                    return identity;

                // Opposite directions: half a turn around any axis square to the start.
                axis = N.Vector3.Cross(from, MathF.Abs(from.X) < 0.9f ? N.Vector3.UnitX : N.Vector3.UnitY);
            }

            return From(N.Quaternion.CreateFromAxisAngle(N.Vector3.Normalize(axis), MathF.Acos(dot)));
        }

        /// <summary>
        /// Turns Z forward onto the direction, keeping Y as close to world up as it can.
        /// </summary>
        public static Quaternion LookRotation(Vector3 forward)
        {
            var z = N.Vector3.Normalize(forward.Numerics);
            var x = N.Vector3.Cross(N.Vector3.UnitY, z);
            if (x.LengthSquared() < 1e-12f)
                return FromToRotation(Vector3.forward, forward);

            x = N.Vector3.Normalize(x);
            var y = N.Vector3.Cross(z, x);
            var basis = new N.Matrix4x4(x.X, x.Y, x.Z, 0f, y.X, y.Y, y.Z, 0f, z.X, z.Y, z.Z, 0f, 0f, 0f, 0f, 1f);
            return From(N.Quaternion.CreateFromRotationMatrix(basis));
        }

        public static Quaternion Lerp(Quaternion a, Quaternion b, float t) =>
            From(N.Quaternion.Lerp(a.Numerics, b.Numerics, Mathf.Clamp01(t)));

        internal static Quaternion Inverse(Quaternion q) => From(N.Quaternion.Inverse(q.Numerics));

        internal N.Quaternion Numerics => new N.Quaternion(x, y, z, w);

        internal static Quaternion From(N.Quaternion q) => new Quaternion(q.X, q.Y, q.Z, q.W);

        /// <summary>
        /// The right-hand rotation is applied first.
        /// </summary>
        public static Quaternion operator *(Quaternion a, Quaternion b) => From(a.Numerics * b.Numerics);

        public static Vector3 operator *(Quaternion q, Vector3 v) => Vector3.From(N.Vector3.Transform(v.Numerics, q.Numerics));

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2}, {3:F2})", x, y, z, w);
    }

    /// <summary>
    /// Column-vector convention (M * v); held transposed in a System.Numerics matrix, which uses rows.
    /// </summary>
    [Serializable]
    public struct Matrix4x4
    {
        private N.Matrix4x4 _transposed;

        private Matrix4x4(N.Matrix4x4 transposed)
        {
            _transposed = transposed;
        }

        public Matrix4x4 inverse
        {
            get
            {
                N.Matrix4x4.Invert(_transposed, out var result);
                return new Matrix4x4(result);
            }
        }

        /// <summary>
        /// The right-hand matrix is applied first.
        /// </summary>
        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b) => new Matrix4x4(b._transposed * a._transposed);

        internal static Matrix4x4 TRS(Vector3 position, Quaternion rotation, Vector3 scale) =>
            new Matrix4x4(N.Matrix4x4.CreateScale(scale.Numerics) * N.Matrix4x4.CreateFromQuaternion(rotation.Numerics)
                * N.Matrix4x4.CreateTranslation(position.Numerics));

        internal static Matrix4x4 Perspective(float fieldOfView, float aspect, float near, float far) =>
            new Matrix4x4(N.Matrix4x4.CreatePerspectiveFieldOfView(fieldOfView * Mathf.Deg2Rad, aspect, near, far));
    }

    [Serializable]
    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color clear => new Color(0f, 0f, 0f, 0f);
        public static Color white => new Color(1f, 1f, 1f, 1f);
        public static Color red => new Color(1f, 0f, 0f, 1f);
        public static Color green => new Color(0f, 1f, 0f, 1f);
        public static Color blue => new Color(0f, 0f, 1f, 1f);
        public static Color yellow => new Color(1f, 0.92f, 0.016f, 1f);

        /// <summary>
        /// t is not clamped in this stub, unlike Unity's Color.Lerp, which clamps it to 0..1.
        /// </summary>
        internal static Color Lerp(Color from, Color to, float t) =>
            new Color(from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t, from.b + (to.b - from.b) * t, from.a + (to.a - from.a) * t);

        public override bool Equals(object obj) => obj is Color c && c.r == r && c.g == g && c.b == b && c.a == a;
        public override int GetHashCode() => HashCode.Combine(r, g, b, a);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
    }

    [Serializable]
    public struct Bounds
    {
        public Vector3 center;
        public Vector3 size;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            this.size = size;
        }

        public Vector3 min => center - size / 2f;
        public Vector3 max => center + size / 2f;
    }

    [Serializable]
    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public static class Mathf
    {
        public const float Deg2Rad = MathF.PI / 180f;

        public static float Sin(float f) => MathF.Sin(f);
        public static float Cos(float f) => MathF.Cos(f);
        public static int Min(int a, int b) => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
        public static float Clamp01(float value) => Clamp(value, 0f, 1f);

        /// <summary>
        /// Halves round to the even neighbour.
        /// </summary>
        public static int RoundToInt(float f) => (int)MathF.Round(f);
        public static int CeilToInt(float f) => (int)MathF.Ceiling(f);

        /// <summary>
        /// Eases in and out between from and to as t goes from 0 to 1.
        /// </summary>
        public static float SmoothStep(float from, float to, float t)
        {
            t = Clamp01(t);
            t = t * t * (3f - 2f * t);
            return from + (to - from) * t;
        }
    }

    public static class Random
    {
        private static readonly System.Random _generator = new System.Random();

        public static float value => (float)_generator.NextDouble();

        /// <summary>
        /// NextDouble never gives 1, so this stub never returns the maximum, which Unity's float
        /// Range includes.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + value * (maxInclusive - minInclusive);

        /// <summary>
        /// The maximum is excluded; an empty range gives the minimum.
        /// </summary>
        public static int Range(int minInclusive, int maxExclusive) =>
            maxExclusive <= minInclusive ? minInclusive : _generator.Next(minInclusive, maxExclusive);

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f);
                float angle = Range(0f, 2f * MathF.PI);
                float ring = MathF.Sqrt(1f - z * z);
                return new Vector3(ring * MathF.Cos(angle), ring * MathF.Sin(angle), z);
            }
        }

        /// <summary>
        /// Uniform in the ball: the cube root spreads points evenly by volume.
        /// </summary>
        public static Vector3 insideUnitSphere => onUnitSphere * MathF.Cbrt(value);
    }
}

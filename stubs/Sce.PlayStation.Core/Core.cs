// Stand-in for the PlayStation Mobile SDK: the maths types the game calls.
using System;
using System.Runtime.CompilerServices;

namespace Sce.PlayStation.Core
{
    public struct Vector2
    {
        public float X;
        public float Y;

        public static readonly Vector2 Zero = new Vector2(0, 0);

        public Vector2(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float Length()
        {
            return MathF.Sqrt(LengthSquared());
        }

        public float LengthSquared()
        {
            return X * X + Y * Y;
        }

        public Vector2 Normalize()
        {
            float length = Length();
            return length == 0 ? this : this / length;
        }

        public bool Equals(Vector2 other)
        {
            return X == other.X && Y == other.Y;
        }

        public static float Dot(Vector2 a, Vector2 b)
        {
            return a.X * b.X + a.Y * b.Y;
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.X + b.X, a.Y + b.Y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.X - b.X, a.Y - b.Y);
        public static Vector2 operator -(Vector2 a) => new Vector2(-a.X, -a.Y);
        public static Vector2 operator *(Vector2 a, float s) => new Vector2(a.X * s, a.Y * s);
        public static Vector2 operator *(float s, Vector2 a) => new Vector2(a.X * s, a.Y * s);
        public static Vector2 operator /(Vector2 a, float s) => new Vector2(a.X / s, a.Y / s);
    }

    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public static readonly Vector3 Zero = new Vector3(0, 0, 0);

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public float LengthSquared()
        {
            return X * X + Y * Y + Z * Z;
        }

        public Vector3 Normalize()
        {
            float length = MathF.Sqrt(LengthSquared());
            return length == 0 ? this : new Vector3(X / length, Y / length, Z / length);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.X, -a.Y, -a.Z);
        public static Vector3 operator *(Vector3 a, float s) => new Vector3(a.X * s, a.Y * s, a.Z * s);
        public static Vector3 operator /(Vector3 a, Vector3 b) => new Vector3(a.X / b.X, a.Y / b.Y, a.Z / b.Z);
    }

    public struct Vector4
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public static readonly Vector4 Zero = new Vector4(0, 0, 0, 0);
        public static readonly Vector4 One = new Vector4(1, 1, 1, 1);

        public Vector4(float x, float y, float z, float w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }

        public float A
        {
            get { return W; }
            set { W = value; }
        }

        public static Vector4 operator /(Vector4 a, Vector4 b)
        {
            return new Vector4(a.X / b.X, a.Y / b.Y, a.Z / b.Z, a.W / b.W);
        }
    }

    // Column vectors (M * v); in A * B, B applies first. Element (row r, column c) is at m[r * 4 + c].
    public struct Matrix4
    {
        [InlineArray(16)]
        private struct Elements
        {
            private float m_first;
        }

        private Elements m;

        public static readonly Matrix4 Identity = Diagonal(1, 1, 1);

        private static Matrix4 Diagonal(float x, float y, float z)
        {
            Matrix4 r = new Matrix4();
            r.m[0] = x;
            r.m[5] = y;
            r.m[10] = z;
            r.m[15] = 1;
            return r;
        }

        public static Matrix4 RotationY(float radians)
        {
            float c = MathF.Cos(radians);
            float s = MathF.Sin(radians);
            Matrix4 r = Identity;
            r.m[0] = c;
            r.m[2] = s;
            r.m[8] = -s;
            r.m[10] = c;
            return r;
        }

        public static Matrix4 Translation(Vector3 t)
        {
            Matrix4 r = Identity;
            r.m[3] = t.X;
            r.m[7] = t.Y;
            r.m[11] = t.Z;
            return r;
        }

        public static Matrix4 Scale(Vector3 s)
        {
            return Diagonal(s.X, s.Y, s.Z);
        }

        // Right-handed, looking down -Z; clip w = -z.
        public static Matrix4 Perspective(float fovY, float aspect, float near, float far)
        {
            float f = 1 / MathF.Tan(fovY / 2);
            Matrix4 r = new Matrix4();
            r.m[0] = f / aspect;
            r.m[5] = f;
            r.m[10] = (far + near) / (near - far);
            r.m[11] = 2 * far * near / (near - far);
            r.m[14] = -1;
            return r;
        }

        public static Matrix4 operator *(Matrix4 a, Matrix4 b)
        {
            Matrix4 r = new Matrix4();
            for (int row = 0; row < 4; row++)
            {
                for (int col = 0; col < 4; col++)
                {
                    float sum = 0;
                    for (int k = 0; k < 4; k++)
                    {
                        sum += a.m[row * 4 + k] * b.m[k * 4 + col];
                    }
                    r.m[row * 4 + col] = sum;
                }
            }
            return r;
        }

        // M * (x, y, z, 1), without division by w.
        public Vector3 TransformPoint(Vector3 p)
        {
            return new Vector3(
                m[0] * p.X + m[1] * p.Y + m[2] * p.Z + m[3],
                m[4] * p.X + m[5] * p.Y + m[6] * p.Z + m[7],
                m[8] * p.X + m[9] * p.Y + m[10] * p.Z + m[11]);
        }
    }

    public static class FMath
    {
        public const float PI = MathF.PI;

        public static float Sin(float x) => MathF.Sin(x);
        public static float Cos(float x) => MathF.Cos(x);
        public static float Sqrt(float x) => MathF.Sqrt(x);
        public static float Pow(float x, float y) => MathF.Pow(x, y);
        public static float Abs(float x) => MathF.Abs(x);
        public static float Min(float a, float b) => MathF.Min(a, b);
        public static float Max(float a, float b) => MathF.Max(a, b);
        public static float Clamp(float x, float min, float max) => MathF.Min(MathF.Max(x, min), max);
    }
}

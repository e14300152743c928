// Stand-in for the Unity engine, which can't run here: the vector, rotation, colour and maths
// types that the scripts and the player call.
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;


        public Vector2(float _x, float _y)
        {
            x = _x;
            y = _y;
        }


        public static Vector2 zero => new Vector2(0f, 0f);
    }


    public struct Vector3
    {
        public float x;
        public float y;
        public float z;


        public Vector3(float _x, float _y, float _z)
        {
            x = _x;
            y = _y;
            z = _z;
        }


        public static Vector3 zero => new Vector3(0f, 0f, 0f);

        public static Vector3 up => new Vector3(0f, 1f, 0f);

        public static Vector3 right => new Vector3(1f, 0f, 0f);

        public static Vector3 forward => new Vector3(0f, 0f, 1f);


        public static Vector3 operator +(Vector3 _a, Vector3 _b) => new Vector3(_a.x + _b.x, _a.y + _b.y, _a.z + _b.z);

        public static Vector3 operator -(Vector3 _a, Vector3 _b) => new Vector3(_a.x - _b.x, _a.y - _b.y, _a.z - _b.z);

        public static Vector3 operator *(Vector3 _v, float _f) => new Vector3(_v.x * _f, _v.y * _f, _v.z * _f);
    }


    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;


        public Quaternion(float _x, float _y, float _z, float _w)
        {
            x = _x;
            y = _y;
            z = _z;
            w = _w;
        }


        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);


        /// <summary>
        /// A turn of the angle in degrees about a unit axis.
        /// </summary>
        public static Quaternion AngleAxis(float _angle, Vector3 _axis)
        {
            // The axis is used as given, without normalizing, so only a unit axis gives a unit
            // quaternion and a pure turn. Unity normalizes the axis first. The callers shown pass
            // Vector3.up and Vector3.right, which are unit length.
            float half = _angle * Mathf.Deg2Rad * 0.5f;
            float s = MathF.Sin(half);
            return new Quaternion(_axis.x * s, _axis.y * s, _axis.z * s, MathF.Cos(half));
        }


        public static Quaternion Inverse(Quaternion _q) => new Quaternion(-_q.x, -_q.y, -_q.z, _q.w);


        public static Quaternion operator *(Quaternion _a, Quaternion _b)
        {
            return new Quaternion(
                _a.w * _b.x + _a.x * _b.w + _a.y * _b.z - _a.z * _b.y,
                _a.w * _b.y - _a.x * _b.z + _a.y * _b.w + _a.z * _b.x,
                _a.w * _b.z + _a.x * _b.y - _a.y * _b.x + _a.z * _b.w,
                _a.w * _b.w - _a.x * _b.x - _a.y * _b.y - _a.z * _b.z);
        }


        /// <summary>
        /// Turns a vector: v + 2w(q × v) + 2q × (q × v).
        /// </summary>
        public static Vector3 operator *(Quaternion _q, Vector3 _v)
        {
            Vector3 q = new Vector3(_q.x, _q.y, _q.z);
            Vector3 t = Cross(q, _v) * 2f;
            return _v + t * _q.w + Cross(q, t);
        }


        private static Vector3 Cross(Vector3 _a, Vector3 _b)
        {
            return new Vector3(_a.y * _b.z - _a.z * _b.y, _a.z * _b.x - _a.x * _b.z, _a.x * _b.y - _a.y * _b.x);
        }
    }


    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;


        public Color(float _r, float _g, float _b, float _a)
        {
            r = _r;
            g = _g;
            b = _b;
            a = _a;
        }


        public static Color white => new Color(1f, 1f, 1f, 1f);
    }


    public static class Mathf
    {
        public const float Deg2Rad = MathF.PI / 180f;
        public const float Rad2Deg = 180f / MathF.PI;


        public static float Sin(float _f) => MathF.Sin(_f);

        public static float Cos(float _f) => MathF.Cos(_f);

        public static float Sqrt(float _f) => MathF.Sqrt(_f);

        public static float Atan2(float _y, float _x) => MathF.Atan2(_y, _x);


        public static float Clamp(float _value, float _min, float _max)
        {
            return _value < _min ? _min : _value > _max ? _max : _value;
        }
    }
}

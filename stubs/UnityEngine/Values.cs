//Stands in for the Unity engine's plain types: vectors, colours, maths, time, the application and the log
using System;
using System.Diagnostics;
using System.IO;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 operator *(Vector2 a, float d)
        {
            return new Vector2(a.x * d, a.y * d);
        }
    }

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

        public static Color red => new Color(1, 0, 0, 1);
        public static Color green => new Color(0, 1, 0, 1);
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max)
        {
            // Math.Clamp throws ArgumentException when min is greater than max, whereas Unity's
            // Mathf.Clamp returns a value without throwing.
            return Math.Clamp(value, min, max);
        }

        public static float Abs(float f)
        {
            return Math.Abs(f);
        }
    }

    public static class Time
    {
        static Stopwatch clock = Stopwatch.StartNew();

        public static float deltaTime { get; internal set; }
        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;
    }

    public class WaitForSecondsRealtime
    {
        float endTime;

        public WaitForSecondsRealtime(float time)
        {
            endTime = Time.realtimeSinceStartup + time;
        }

        public bool keepWaiting => Time.realtimeSinceStartup < endTime;
    }

    public static class Application
    {
        //The player's data folder, written with '/' as Unity does: Player_Data in the current directory
        public static string dataPath => Directory.GetCurrentDirectory().Replace('\\', '/') + "/Player_Data";

        public static void Quit()
        {
            Environment.Exit(0);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }
}

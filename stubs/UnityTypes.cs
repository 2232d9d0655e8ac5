// Stand-in for the Unity engine: its value types, static helpers, input, physics, rendering and
// sound, with only the members that the scripts in src/ call. Nothing is drawn and nothing is
// heard: a sound that plays is printed.
using System;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }

        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }

        private float length { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }

        // Equal when less than 1e-5 apart, as in Unity.
        public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).length < 1e-5f; }

        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

        public override bool Equals(object other) { return other is Vector3 v && this == v; }

        public override int GetHashCode() { return (x, y, z).GetHashCode(); }

        // Returns the target itself once it is within maxDistanceDelta.
        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 d = target - current;
            float distance = d.length;
            if (distance <= maxDistanceDelta || distance == 0)
            {
                return target;
            }
            float f = maxDistanceDelta / distance;
            return current + new Vector3(d.x * f, d.y * f, d.z * f);
        }
    }

    public struct Quaternion
    {
        public static Quaternion identity { get { return new Quaternion(); } }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color black { get { return new Color(0, 0, 0, 1); } }
        public static Color white { get { return new Color(1, 1, 1, 1); } }
        public static Color green { get { return new Color(0, 1, 0, 1); } }
        public static Color red { get { return new Color(1, 0, 0, 1); } }

        public static Color Lerp(Color a, Color b, float t)
        {
            return new Color(Mathf.Lerp(a.r, b.r, t), Mathf.Lerp(a.g, b.g, t), Mathf.Lerp(a.b, b.b, t), Mathf.Lerp(a.a, b.a, t));
        }
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : value > max ? max : value;
        }

        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * Clamp(t, 0, 1);
        }

        public static float SmoothStep(float from, float to, float t)
        {
            t = Clamp(t, 0, 1);
            t = -2f * t * t * t + 3f * t * t;
            return to * t + from * (1f - t);
        }
    }

    public static class Random
    {
        private static System.Random generator = new System.Random();

        public static void InitState(int seed)
        {
            generator = new System.Random(seed);
        }

        // The max is left out.
        public static int Range(int min, int max)
        {
            return max > min ? generator.Next(min, max) : min;
        }

        // The max is in.
        public static float Range(float min, float max)
        {
            return min + (max - min) * (generator.Next(16777217) / 16777216f);
        }
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }
    }

    public enum KeyCode { None, Return }

    // The host sets the mouse and keys for the frame it runs.
    public static class Input
    {
        public static Vector3 mousePosition;
        public static bool leftButtonPressed;
        public static KeyCode keyHeld;

        /// <summary>
        /// Only the left button, as the host sets it, is reported; unlike Unity, buttons 1 and 2
        /// are never down.
        /// </summary>
        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && leftButtonPressed;
        }

        public static bool GetKey(KeyCode key)
        {
            return key != KeyCode.None && key == keyHeld;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public struct Ray
    {
        public Vector3 origin;
    }

    public struct RaycastHit
    {
        public Transform transform;
    }

    /// <summary>
    /// A plain camera: screen point (x, y) is world point (x, y), and its ray runs from the
    /// camera along +z.
    /// </summary>
    public class Camera : Behaviour
    {
        public static Camera main { get { return FindObjectOfType<Camera>(); } }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray { origin = new Vector3(position.x, position.y, transform.position.z) };
        }
    }

    // A box of its size around its object's position.
    public class BoxCollider : Component
    {
        public Vector3 size = new Vector3(1, 1, 1);
    }

    public static class Physics
    {
        // Hits the nearest active box that the ray crosses.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            float nearest = float.MaxValue;
            foreach (GameObject obj in Engine.activeObjects())
            {
                BoxCollider box = obj.GetComponent<BoxCollider>();
                if (box == null)
                {
                    continue;
                }
                Vector3 centre = obj.transform.position;
                // The box is not scaled by the object's localScale, unlike a BoxCollider in Unity.
                float distance = centre.z - box.size.z / 2 - ray.origin.z;
                if (Math.Abs(ray.origin.x - centre.x) <= box.size.x / 2 && Math.Abs(ray.origin.y - centre.y) <= box.size.y / 2
                    && distance + box.size.z >= 0 && distance < nearest)
                {
                    nearest = distance;
                    hitInfo.transform = obj.transform;
                }
            }
            return hitInfo.transform != null;
        }
    }

    public class Sprite : Object { }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Canvas : Behaviour { }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1;

        /// <summary>
        /// Prints the clip's name instead of playing it, and pitch changes nothing.
        /// </summary>
        public void Play()
        {
            if (clip != null)
            {
                Console.WriteLine("[sound] " + clip.name);
            }
        }
    }
}

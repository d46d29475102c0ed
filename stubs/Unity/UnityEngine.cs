/*
 * Stand-in for the parts of Unity the plug-in uses: components with a pointer constructor, the
 * time and key state of the current frame, and plain vectors. FrameLoop is the stand-in's own
 * frame driver: it moves the clock on by one frame and calls each component's Update, as Unity
 * does.
 */
using System.Reflection;
using Il2CppInterop.Runtime;

namespace UnityEngine
{
    public class MonoBehaviour(IntPtr pointer) : Il2CppObjectBase(pointer);

    public enum KeyCode
    {
        None,
        Escape,
        Mouse0,
        I,
    }

    public static class Time
    {
        public static int frameCount { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
    }

    public static class Input
    {
        internal static KeyCode Pressed;

        public static bool GetKeyDown(KeyCode key) => key != KeyCode.None && key == Pressed;
    }

    public struct Vector3(float x, float y, float z)
    {
        public float x = x, y = y, z = z;

        public static Vector3 zero => new(0, 0, 0);

        public override string ToString() => $"({x:0.0}, {y:0.0}, {z:0.0})";
    }

    public struct Quaternion
    {
        public static Quaternion identity => new();
    }

    public sealed class Transform
    {
        public Vector3 position;
    }

    public sealed class GameObject
    {
        public Transform transform = new();
    }

    /// <summary>The frame loop: one frame is <see cref="FrameSeconds"/> real seconds.</summary>
    public static class FrameLoop
    {
        public const float FrameSeconds = 0.1f;

        private static readonly List<(object Component, MethodInfo Update)> Components = new();
        private static long _pointers = 0x1000;

        public static IntPtr NewPointer() => (IntPtr)(_pointers += 0x10);

        public static void Add(MonoBehaviour component) =>
            Components.Add((component, component.GetType().GetMethod("Update",
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)));

        /// <summary>Starts a frame with a key held down (None for none).</summary>
        public static void Begin(KeyCode key)
        {
            Time.frameCount++;
            Time.unscaledTime = Time.realtimeSinceStartup = Time.frameCount * FrameSeconds;
            Input.Pressed = key;
        }

        /// <summary>Every component's Update, in the order they were added.</summary>
        public static void UpdateComponents()
        {
            foreach (var (component, update) in Components)
                update?.Invoke(component, null);
        }
    }
}

namespace UnityEngine.UI
{
    public sealed class Text
    {
        public string text = "";
    }
}

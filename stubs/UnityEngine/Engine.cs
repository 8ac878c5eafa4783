// Stand-in for the Unity engine's services (not served by any registry): time, logging, saved
// preferences, screen, quality, device memory, resources, maths, meshes, animation, UI text, scenes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        // As Unity's on Linux: ~/.config/unity3d/<company>/<product>.
        public static string persistentDataPath => Path.Combine(Environment.GetFolderPath(
            Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify), "unity3d", "DefaultCompany", "Game");
    }

    // Kept in a file in persistentDataPath, written on every change.
    public static class PlayerPrefs
    {
        static Dictionary<string, int> prefs;
        static string FilePath => Path.Combine(Application.persistentDataPath, "prefs.json");
        static Dictionary<string, int> Prefs => prefs ??= File.Exists(FilePath)
            ? JsonSerializer.Deserialize<Dictionary<string, int>>(File.ReadAllText(FilePath)) : new Dictionary<string, int>();

        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Prefs.TryGetValue(key, out var value) ? value : defaultValue;

        public static void SetInt(string key, int value)
        {
            Prefs[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(prefs));
        }
    }

    public struct Resolution { public int width, height; }

    public static class Screen
    {
        // The device's native size; width and height are what SetResolution last asked for.
        public static Resolution currentResolution = new Resolution { width = 1920, height = 1080 };
        public static int width = 1920, height = 1080, sleepTimeout = SleepTimeout.SystemSetting;
        public static bool fullScreen = true;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class SleepTimeout { public const int NeverSleep = -1, SystemSetting = -2; }

    public enum CursorLockMode { None, Locked, Confined }

    // Levels 0 to 5; the chosen level is kept in PlayerPrefs, as the player does.
    public static class QualitySettings
    {
        public static int GetQualityLevel() => PlayerPrefs.GetInt("UnityGraphicsQuality", 2);
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) => PlayerPrefs.SetInt("UnityGraphicsQuality", Math.Clamp(index, 0, 5));
    }

    public static class SystemInfo
    {
        static int? memory;

        // In MB: the memory that the runtime may use, so DOTNET_GCHeapHardLimit acts as a smaller device.
        public static int systemMemorySize
        {
            get => memory ?? (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20);
            set => memory = value;
        }
    }

    public static class Resources
    {
        static Dictionary<string, Object> assets = new Dictionary<string, Object>();

        // What the host puts under a path in the Resources folders.
        public static void Add(string path, Object asset) => assets[path] = asset;
        public static T Load<T>(string path) where T : Object => assets.TryGetValue(path, out var asset) ? asset as T : null;
        public static void UnloadUnusedAssets() { }
    }

    public static class Random { }

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
        public static int RoundToInt(float f) => (int)Math.Round(f);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) =>
            new Vector3(Mathf.Lerp(a.x, b.x, t), Mathf.Lerp(a.y, b.y, t), Mathf.Lerp(a.z, b.z, t));

        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        // Rotates about z, then x, then y, in degrees.
        public static Quaternion Euler(float x, float y, float z) => Axis(0, 1, 0, y) * Axis(1, 0, 0, x) * Axis(0, 0, 1, z);

        static Quaternion Axis(float ax, float ay, float az, float degrees)
        {
            var half = degrees * Math.PI / 360;
            var sin = (float)Math.Sin(half);
            return new Quaternion(ax * sin, ay * sin, az * sin, (float)Math.Cos(half));
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public Vector3 eulerAngles => new Vector3(Degrees(Math.Asin(Math.Clamp(2 * (w * x - y * z), -1, 1))),
            Degrees(Math.Atan2(2 * (w * y + x * z), 1 - 2 * (x * x + y * y))), Degrees(Math.Atan2(2 * (w * z + x * y), 1 - 2 * (x * x + z * z))));

        static float Degrees(double radians) => (float)((radians * 180 / Math.PI + 360) % 360);
    }

    public class AudioSource : Behaviour { }

    public class Mesh : Object { }

    public class MeshFilter : Component { public Mesh sharedMesh; }

    public class SkinnedMeshRenderer : Component { public Mesh sharedMesh; }

    public class AnimationClip : Object { public float length; }

    // The states of the controller's machine, each playing the clip at the same index; the first
    // state is the one it rests in.
    public class RuntimeAnimatorController : Object
    {
        public string[] states;
        public AnimationClip[] animationClips;
    }

    // Wraps a controller, and plays nothing once that controller is destroyed.
    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        internal RuntimeAnimatorController runtimeAnimatorController;

        public AnimatorOverrideController(RuntimeAnimatorController controller)
        {
            runtimeAnimatorController = controller;
            states = controller.states;
            animationClips = (AnimationClip[])controller.animationClips.Clone();
        }

        public void ApplyOverrides(IList<KeyValuePair<AnimationClip, AnimationClip>> overrides)
        {
            foreach (var pair in overrides)
            {
                var index = Array.IndexOf(animationClips, pair.Key);
                if (index >= 0) animationClips[index] = pair.Value;
            }
        }
    }

    public class Animator : Behaviour
    {
        RuntimeAnimatorController controller;
        string state;
        float stateEnd;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => controller;
            set { controller = value; state = null; }
        }

        // Plays the state of that name for the length of its clip, then goes back to the first state.
        public void SetTrigger(string name)
        {
            var index = Array.IndexOf(controller.states, name);
            if (index < 0 || controller is AnimatorOverrideController { runtimeAnimatorController: var source } && !source) return;
            state = name;
            stateEnd = Time.time + controller.animationClips[index].length;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo(state != null && Time.time < stateEnd ? state : controller.states[0]);
    }

    public struct AnimatorStateInfo
    {
        string state;
        public AnimatorStateInfo(string state) { this.state = state; }
        public bool IsName(string name) => name == state;
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour { public string text; }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene { public string name; }

    // Only the menu scene is in this project: another scene asked for is recorded as the active one.
    public static class SceneManager
    {
        static Scene active;
        public static void LoadScene(string sceneName) => active.name = sceneName;
        public static Scene GetActiveScene() => active;
    }
}

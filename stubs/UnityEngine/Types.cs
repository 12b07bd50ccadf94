// Stand-in for Unity's value types and services (not the engine itself): only what the scripts and
// the host call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine {
  public struct Vector2 {
    public float x;
    public float y;

    public Vector2(float x, float y) {
      this.x = x;
      this.y = y;
    }
  }

  public struct Vector3 {
    public float x;
    public float y;
    public float z;

    public Vector3(float x, float y, float z) {
      this.x = x;
      this.y = y;
      this.z = z;
    }

    public static Vector3 back => new Vector3(0, 0, -1);
    public static Vector3 forward => new Vector3(0, 0, 1);
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator *(float d, Vector3 a) => a * d;
  }

  public static class Mathf {
    public static float Pow(float f, float p) => (float)Math.Pow(f, p);
    public static float Abs(float f) => Math.Abs(f);
    public static int Min(int a, int b) => Math.Min(a, b);
  }

  public static class Random {
    private static System.Random random = new System.Random();

    public static int Range(int min, int max) => random.Next(min, max);
    /// <summary>
    /// Here max itself never comes out, since NextDouble stays below 1, while Unity's float Range
    /// can also return max.
    /// </summary>
    public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
  }

  public static class Time {
    public static float time => Engine.Frames * Engine.FrameTime;
    public static float deltaTime => Engine.FrameTime;
  }

  public class WaitForSeconds {
    internal float seconds;

    public WaitForSeconds(float seconds) {
      this.seconds = seconds;
    }
  }

  /// <summary>
  /// Keeps every value in PlayerPrefs.txt in the working directory, written on each change, with its
  /// type letter first: a key read as another type gives the default.
  /// </summary>
  public static class PlayerPrefs {
    private const string FileName = "PlayerPrefs.txt";
    private static Dictionary<string, string> values = File.Exists(FileName)
        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FileName))
        : new Dictionary<string, string>();

    private static string Get(string key, char type) {
      return values.TryGetValue(key, out string value) && value[0] == type ? value.Substring(1) : null;
    }

    private static void Set(string key, char type, object value) {
      values[key] = type + Convert.ToString(value, CultureInfo.InvariantCulture);
      File.WriteAllText(FileName, JsonSerializer.Serialize(values));
    }

    public static int GetInt(string key, int defaultValue = 0) {
      return int.TryParse(Get(key, 'i'), out int value) ? value : defaultValue;
    }

    public static float GetFloat(string key, float defaultValue = 0) {
      return float.TryParse(Get(key, 'f'), NumberStyles.Float, CultureInfo.InvariantCulture, out float value) ? value : defaultValue;
    }

    public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;
    public static void SetInt(string key, int value) => Set(key, 'i', value);
    public static void SetFloat(string key, float value) => Set(key, 'f', value);
    public static void SetString(string key, string value) => Set(key, 's', value);

    public static void DeleteAll() {
      values.Clear();
      File.WriteAllText(FileName, "{}");
    }
  }

  public class TextAsset : Object {
    public string text;
  }

  public static class Resources {
    // Reads Resources/PATH.xml beside the assembly.
    public static Object Load(string path) {
      string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".xml");
      return File.Exists(file) ? new TextAsset { text = File.ReadAllText(file) } : null;
    }
  }

  public static class Application {
    public static void Quit() {
      Engine.Behaviours().ForEach(b => Engine.Call(b, "OnApplicationQuit"));
      Engine.Destroy(o => true);
      Engine.Running = false;
    }

    /// <summary>
    /// No browser here: the address is printed and the focus comes back on the next frame.
    /// </summary>
    public static void OpenURL(string url) {
      Console.WriteLine("Opened " + url);
      Engine.Focus = true;
    }
  }

  public static class SystemInfo {
    /// <summary>
    /// A fixed -1, the value Unity gives only where the battery level cannot be read.
    /// </summary>
    public static float batteryLevel => -1f;
  }

  public static class Input {
    public static HashSet<string> Pressed = new HashSet<string>();
    public static bool MouseHeld;
    public static Vector3 mousePosition;

    public static bool GetButtonDown(string buttonName) => Pressed.Contains(buttonName);
    /// <summary>
    /// The button number is ignored and every button reads the one MouseHeld flag, unlike Unity,
    /// which tells the left, right and middle buttons apart.
    /// </summary>
    public static bool GetMouseButton(int button) => MouseHeld;
  }

  public class Camera {
    public static Camera main = new Camera();

    // One world unit per pixel.
    public Vector3 ScreenToWorldPoint(Vector3 position) => position;
  }

  /// <summary>
  /// A device: Play prints that the signal sounded.
  /// </summary>
  public class AudioSource : Component {
    public void Play() => Console.WriteLine(gameObject.name + ": signal sounded");
  }

  public class Sprite : Object {
  }

  public class SpriteRenderer : Component {
    public Sprite sprite;
  }

  public class Collider2D : Component {
  }

  public class SerializeField : Attribute {
  }
}

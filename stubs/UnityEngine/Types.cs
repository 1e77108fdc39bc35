// Stand-in for the Unity engine (UnityEngine): values, time, input, settings, the application and its resources.
// A plain replacement with only the members that the game's scripts call; it is not Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y) { this.x = x; this.y = y; }

		public static Vector2 zero => new Vector2(0f, 0f);
		public static Vector2 up => new Vector2(0f, 1f);

		public float magnitude => (float)Math.Sqrt(x * x + y * y);

		public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
		public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
		public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 one => new Vector3(1f, 1f, 1f);

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }

		public static Color white => new Color(1f, 1f, 1f);
		public static Color black => new Color(0f, 0f, 0f);
		public static Color green => new Color(0f, 1f, 0f);

		public static Color Lerp(Color a, Color b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public static class Mathf
	{
		public static float Abs(float f) => Math.Abs(f);

		public static float Clamp01(float f) => Math.Max(0f, Math.Min(1f, f));

		// Unity's critically damped spring towards target, over Time.deltaTime.
		public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime)
		{
			float deltaTime = Time.deltaTime;
			if (deltaTime <= 0f) return current;
			smoothTime = Math.Max(0.0001f, smoothTime);
			float omega = 2f / smoothTime;
			float x = omega * deltaTime;
			float exp = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
			float change = current - target;
			float temp = (currentVelocity + omega * change) * deltaTime;
			currentVelocity = (currentVelocity - omega * temp) * exp;
			float output = target + (change + temp) * exp;
			if (target - current > 0f == output > target)
			{
				output = target;
				currentVelocity = 0f;
			}
			return output;
		}
	}

	public static class Random
	{
		static readonly System.Random random = new System.Random();

		public static int Range(int min, int max) => max <= min ? min : random.Next(min, max);

		/// <summary>
		/// NextDouble never returns 1, so max itself is never drawn, where Unity's float Range can
		/// return max.
		/// </summary>
		public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
	}

	public static class Time
	{
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 1f / 60f;
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);

		public static void LogError(object message) => Console.WriteLine("Error: " + message);

		public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
	}

	// In memory, for the life of the process; a reset of the engine may keep them. Where the host names a file, as a
	// device keeps them, they are read from it and written to it by Save(): a JSON object, key -> number or string.
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();
		static string file;

		public static void UseFile(string path)
		{
			file = path;
			if (!File.Exists(path)) return;
			foreach (KeyValuePair<string, JsonElement> p in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path)))
				prefs[p.Key] = p.Value.ValueKind == JsonValueKind.Number ? p.Value.GetInt32() : p.Value.GetString();
		}

		public static bool HasKey(string key) => prefs.ContainsKey(key);
		public static int GetInt(string key, int defaultValue = 0) => prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		public static void SetInt(string key, int value) => prefs[key] = value;
		public static string GetString(string key, string defaultValue = "") => prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
		public static void SetString(string key, string value) => prefs[key] = value;
		public static void DeleteAll() => prefs.Clear();
		public static void Save()
		{
			if (file != null) File.WriteAllText(file, JsonSerializer.Serialize(prefs, new JsonSerializerOptions { WriteIndented = true }));
		}
	}

	public enum KeyCode { Escape }

	public static class Input
	{
		internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();

		public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);

		// The host presses a key for the next frame.
		public static void Press(KeyCode key) => pressed.Add(key);
	}

	public enum RuntimePlatform { Android, IPhonePlayer, OSXPlayer }

	public static class Application
	{
		public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

		public static int targetFrameRate;

		/// <summary>
		/// Always Android here, on every host.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.Android;

		public static void OpenURL(string url) => Debug.Log("Application.OpenURL " + url);

		public static void Quit() => Engine.Quit();

		/// <summary>
		/// The ID is built from the machine and user names and always reports tracking as enabled,
		/// unlike a device's real advertising ID.
		/// </summary>
		public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback callback)
		{
			string id = Environment.MachineName + "-" + Environment.UserName;
			Engine.Later(() => callback(id, true, null));
			return true;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed values, not the display of the host.
		/// </summary>
		public static int height => 1280;
		public static float dpi => 320f;
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header) { }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public RequireComponent(Type type) { }
	}

	// There are no asset files: a prefab is made on the spot, art and sound are blank placeholders.
	public static class Resources
	{
		internal static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		static string Root => Path.Combine(AppContext.BaseDirectory, "Assets", "Resources");

		/// <summary>
		/// This never returns null, unlike Unity for a path with no asset: it makes a prefab from
		/// the script named like the path's last part, or a blank object of type T.
		/// </summary>
		public static T Load<T>(string path) where T : Object
		{
			string key = typeof(T).Name + ":" + path;
			if (!loaded.TryGetValue(key, out Object asset))
			{
				string name = path.Substring(path.LastIndexOf('/') + 1);
				if (typeof(T) == typeof(GameObject))
				{
					Type script = Engine.ScriptNamed(name);
					asset = Engine.Make(new[] { script }, true, name)[0];
				}
				else asset = (Object)Activator.CreateInstance(typeof(T));
				asset.name = name;
				loaded[key] = asset;
			}
			return (T)asset;
		}

		/// <summary>
		/// This returns one blank AudioClip for each file in the folder, whatever the file type,
		/// where Unity loads every asset that is there.
		/// </summary>
		public static Object[] LoadAll(string path)
		{
			string folder = Path.Combine(Root, path);
			if (!Directory.Exists(folder)) return new Object[0];
			return Directory.GetFiles(folder).OrderBy(f => f).Select(f => (Object)new AudioClip { name = Path.GetFileNameWithoutExtension(f) }).ToArray();
		}

		/// <summary>
		/// Frees nothing, where Unity unloads unreferenced assets and returns an AsyncOperation.
		/// </summary>
		public static void UnloadUnusedAssets() { }
	}
}

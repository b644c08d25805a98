// Stand-in for the Unity engine: Application, Debug, PlayerPrefs (kept in one file under
// persistentDataPath), Input, Camera, Canvas, the attributes, the plain asset types and the download
// types (WWW, AssetBundle, Android bridge) that this console host has no use for.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		LinuxPlayer = 13,
		Android = 11,
		tvOS = 31,
	}

	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4,
	}

	public enum KeyCode
	{
		Escape = 27,
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		internal static string s_dataPath = "Assets";
		internal static string s_persistentDataPath = "save";

		public static event LogCallback logMessageReceived;

		public static bool isPlaying { get { return true; } }

		public static int targetFrameRate { get; set; } = -1;

		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

		public static string dataPath { get { return s_dataPath; } }

		public static string persistentDataPath { get { return s_persistentDataPath; } }

		public static string temporaryCachePath { get { return Path.Combine(s_persistentDataPath, "cache"); } }

		internal static void log(string message, string stackTrace, LogType type)
		{
			if (type != LogType.Log || Debug.s_verbose) Console.Error.WriteLine(type + ": " + message);
			logMessageReceived?.Invoke(message, stackTrace, type);
		}
	}

	public static class Debug
	{
		internal static bool s_verbose;

		public static bool isDebugBuild { get { return false; } }

		public static void Log(object message) { Application.log(Convert.ToString(message), "", LogType.Log); }

		public static void Log(object message, Object context) { Log(message); }

		public static void LogWarning(object message) { Application.log(Convert.ToString(message), "", LogType.Warning); }

		public static void LogWarning(object message, Object context) { LogWarning(message); }

		public static void LogError(object message) { Application.log(Convert.ToString(message), Environment.StackTrace, LogType.Error); }

		public static void LogError(object message, Object context) { LogError(message); }

		public static void LogException(Exception exception) { Application.log(exception.ToString(), exception.StackTrace, LogType.Exception); }

		public static void Break() { }

		public static void ClearDeveloperConsole() { }

		public static void DrawRay(Vector3 start, Vector3 dir) { }
	}

	public static class PlayerPrefs
	{
		private static Dictionary<string, JsonElement> s_values;

		private static string file { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		private static Dictionary<string, JsonElement> values
		{
			get
			{
				if (s_values == null)
				{
					s_values = File.Exists(file)
						? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file))
						: new Dictionary<string, JsonElement>();
				}
				return s_values;
			}
		}

		internal static void forget() { s_values = null; }

		public static bool HasKey(string key) { return values.ContainsKey(key); }

		public static int GetInt(string key) { return GetInt(key, 0); }

		public static int GetInt(string key, int defaultValue)
		{
			JsonElement v;
			return values.TryGetValue(key, out v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : defaultValue;
		}

		public static void SetInt(string key, int value) { values[key] = JsonSerializer.SerializeToElement(value); }

		public static void SetString(string key, string value) { values[key] = JsonSerializer.SerializeToElement(value); }

		public static void DeleteKey(string key) { values.Remove(key); }

		public static void DeleteAll() { values.Clear(); }

		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(file, JsonSerializer.Serialize(values));
		}
	}

	public static class Input
	{
		/// <summary>
		/// Always false in this stub, so Escape is never seen, unlike Unity, which reports a key
		/// pressed during this frame.
		/// </summary>
		public static bool GetKeyDown(KeyCode key) { return false; }
	}

	public static class LayerMask
	{
		private static readonly List<string> s_layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

		public static int NameToLayer(string layerName)
		{
			// An unknown name is added and gets the next index here, e.g. the first one gets 6,
			// unlike Unity, which returns -1.
			if (!s_layers.Contains(layerName)) s_layers.Add(layerName);
			return s_layers.IndexOf(layerName);
		}
	}

	public static class SortingLayer
	{
		/// <summary>
		/// IDs come from string.GetHashCode with the sign bit cleared; on .NET Core that hash
		/// changes from one run to the next, so IDs are not stable across runs.
		/// </summary>
		public static int NameToID(string name) { return name.GetHashCode() & 0x7fffffff; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class TooltipAttribute : Attribute
	{
		public TooltipAttribute(string tooltip) { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}

	public class UnityException : Exception
	{
		public UnityException(string message) : base(message) { }

		public UnityException(string message, Exception innerException) : base(message, innerException) { }
	}

	public sealed class Camera : Behaviour
	{
		public float depth { get; set; }

		public static Camera[] allCameras
		{
			get
			{
				var list = new List<Camera>();
				foreach (var o in Engine.findAll(typeof(Camera))) if (((Camera)o).enabled) list.Add((Camera)o);
				return list.ToArray();
			}
		}
	}

	public sealed class Canvas : Behaviour
	{
		public Camera worldCamera { get; set; }

		public int sortingLayerID { get; set; }
	}

	public sealed class CanvasGroup : Behaviour
	{
		[SerializeField] private float m_Alpha = 1f;

		public float alpha { get { return m_Alpha; } set { m_Alpha = value; } }
	}

	public sealed class TextAsset : Object
	{
		internal byte[] m_bytes;

		public byte[] bytes { get { return m_bytes; } }

		public string text { get { return Encoding.UTF8.GetString(m_bytes); } }
	}

	// Art is not made: these are blank placeholders that carry their name.
	public sealed class Sprite : Object
	{
	}

	public sealed class Texture2D : Object
	{
	}

	public sealed class AnimationClip : Object
	{
	}

	public sealed class RuntimeAnimatorController : Object
	{
	}

	public sealed class ParticleSystem : Component
	{
	}

	public sealed class ParticleSystemRenderer : Component
	{
	}

	public static class Caching
	{
		public static bool ClearCache() { return true; }
	}

	// No downloads are made: the asset system runs in editor mode and loads through Resources.
	public sealed class WWW : IDisposable
	{
		/// <summary>
		/// Each request is done at once with this error and null data, unlike Unity, which fetches
		/// the URL.
		/// </summary>
		public WWW(string url) { error = "no network in the stand-in: " + url; }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url) { }

		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

		public bool isDone { get { return true; } }

		public float progress { get { return 1f; } }

		public float uploadProgress { get { return 1f; } }

		public string error { get; private set; }

		public byte[] bytes { get { return null; } }

		public string text { get { return null; } }

		public Texture2D texture { get { return null; } }

		public AssetBundle assetBundle { get { return null; } }

		public Dictionary<string, string> responseHeaders { get { return new Dictionary<string, string>(); } }

		public void Dispose() { }
	}

	public sealed class AssetBundle : Object
	{
		public static AssetBundle LoadFromMemory(byte[] binary) { return null; }

		public static AssetBundleCreateRequest LoadFromFileAsync(string path) { return new AssetBundleCreateRequest(); }

		public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) { return new AssetBundleCreateRequest(); }

		public AssetBundleRequest LoadAssetAsync(string name) { return new AssetBundleRequest(); }

		public string[] GetAllAssetNames() { return new string[0]; }

		public void Unload(bool unloadAllLoadedObjects) { }
	}

	public sealed class AssetBundleCreateRequest : AsyncOperation
	{
		public AssetBundle assetBundle { get { return null; } }
	}

	public sealed class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get { return null; } }
	}

	public sealed class AssetBundleManifest : Object
	{
		public string[] GetAllDependencies(string assetBundleName) { return new string[0]; }
	}

	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }

		public ReturnType Call<ReturnType>(string methodName, params object[] args) { return default(ReturnType); }

		public ReturnType GetStatic<ReturnType>(string fieldName) { return default(ReturnType); }

		public void Dispose() { }
	}

	public sealed class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}

namespace UnityEngine.Assertions
{
	public static class Assert
	{
	}
}

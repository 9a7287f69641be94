// Stand-in for the Unity engine: PlayerPrefs, kept in a file (playerprefs.json) under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static string File => Path.Combine(Application.persistentDataPath, "playerprefs.json");
		static Dictionary<string, string> Read() =>
			System.IO.File.Exists(File) ? JsonSerializer.Deserialize<Dictionary<string, string>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, string>();
		static void Write(string key, string value)
		{
			var prefs = Read();
			prefs[key] = value;
			System.IO.File.WriteAllText(File, JsonSerializer.Serialize(prefs));
		}

		public static void SetString(string key, string value) => Write(key, value);
		public static string GetString(string key) => Read().TryGetValue(key, out string v) ? v : "";
		public static void SetInt(string key, int value) => Write(key, value.ToString());
		/// <summary>
		/// A number saved by SetString is read back as an int here; Unity would give 0.
		/// </summary>
		public static int GetInt(string key) => Read().TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : 0;
	}
}

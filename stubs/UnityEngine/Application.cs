// Stand-in for the Unity engine: Application, Screen, Resolution, QualitySettings and Debug (logs go to standard output).
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Application
	{
		// GAME_DATA_PATH, else ~/meeple-station (no dot: the game splits mod file paths on it); created if missing.
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "meeple-station");
				Directory.CreateDirectory(path);
				return path;
			}
		}
		public static bool isEditor => false;
		public static int targetFrameRate = -1;
		public static void Quit() => Environment.Exit(0);
		// No browser here: the link is written out.
		public static void OpenURL(string url) => Console.Out.WriteLine("OpenURL: " + url);
	}

	public struct Resolution
	{
		public int width, height;
	}

	// A window of the common sizes; SetResolution changes it.
	public static class Screen
	{
		public static int width = 1920, height = 1080;
		public static bool fullScreen = true;
		public static Resolution currentResolution => new Resolution { width = width, height = height };
		public static Resolution[] resolutions => new[] {
			new Resolution { width = 1280, height = 720 }, new Resolution { width = 1600, height = 900 },
			new Resolution { width = 1920, height = 1080 }, new Resolution { width = 2560, height = 1440 } };
		public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; fullScreen = fullscreen; }
	}

	public static class QualitySettings
	{
		public static int vSyncCount = 1;
	}

	public static class Debug
	{
		public static void Log(object message) => Console.Out.WriteLine(Line(message));
		public static void LogError(object message) => Console.Out.WriteLine(Line(message));
		// The exception and the game's frames (those of the engine's reflective call are left out).
		internal static void LogException(Exception e) => Console.Out.WriteLine(Line(e.GetType().Name + ": " + e.Message + " " +
			string.Join(" ", (e.StackTrace ?? "").Split('\n').TakeWhile(l => !l.Contains("System.Reflection.") && !l.Contains("InvokeStub_")).Select(l => l.Trim()))));
		static string Line(object message) => (message?.ToString() ?? "Null").Replace("\r", "").Replace('\n', ' ');
	}
}

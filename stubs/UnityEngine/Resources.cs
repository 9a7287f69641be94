// Stand-in for the Unity engine: Resources and TextAsset. Text files come from src/Assets/Resources (EngineHost.resourcesPath);
// art, audio and materials come back as blank placeholders named after their path; prefabs as EngineHost registered them.
// A sprite sheet (LoadAll<Sprite>) is 16 blank slices (4 directions x 4 frames; scaffolding and furniture index up to 15),
// except the ship sheets of Sprites/ships/, which are 4 (shipHandler.loadShipSprites packs 4 per ship), and the
// tile sheets Sprites/originals/tile-N, which are 140 (playerBuilder.setTileSprite's neighbour cases go up to 139), and the moodlets, 26 (meeple.newMood shows 0-25).
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal string file;
		public string text => File.ReadAllText(file);
		public byte[] bytes => File.ReadAllBytes(file);
	}

	public static class Resources
	{
		public static Object Load(string path) => (Object)EngineHost.Prefab(path) ?? Text(path) ?? (path.StartsWith("Audio/") ? Blank(typeof(AudioClip), path.Substring(path.LastIndexOf('/') + 1)) : null);

		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (systemTypeInstance == typeof(GameObject)) return EngineHost.Prefab(path);
			if (systemTypeInstance == typeof(TextAsset)) return Text(path);
			return Blank(systemTypeInstance, path.Substring(path.LastIndexOf('/') + 1));
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			if (typeof(T) == typeof(TextAsset))
			{
				string dir = Path.Combine(EngineHost.resourcesPath, path);
				return !Directory.Exists(dir) ? new T[0] : Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta")).OrderBy(f => f, StringComparer.Ordinal)
					.Select(f => (T)(Object)new TextAsset { file = f, name = Path.GetFileNameWithoutExtension(f) }).ToArray();
			}
			string sheet = path.Substring(path.LastIndexOf('/') + 1);
			return Enumerable.Range(0, path.StartsWith("Sprites/ships/") ? 4 : path.StartsWith("Sprites/originals/tile-") ? 140 : path == "Sprites/moodlets" ? 26 : 16).Select(i => (T)Blank(typeof(T), sheet + "_" + i)).ToArray();
		}

		static Object Blank(Type type, string name)
		{
			var o = (Object)Activator.CreateInstance(type, true);
			o.name = name;
			return o;
		}

		// A text file looked up without its extension (.txt, .json, or none).
		static TextAsset Text(string path)
		{
			string dir = Path.GetDirectoryName(Path.Combine(EngineHost.resourcesPath, path)), name = Path.GetFileName(path);
			string file = !Directory.Exists(dir) ? null : Directory.GetFiles(dir)
				.Where(f => !f.EndsWith(".meta") && (Path.GetFileName(f) == name || Path.GetFileNameWithoutExtension(f) == name))
				.OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
			return file == null ? null : new TextAsset { file = file, name = name };
		}
	}
}

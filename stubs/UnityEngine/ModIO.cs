// Stand-in for the mod.io service plug-in (ModIO): mod.io is an online service; here the mods it
// installed are the folders of a local mod.io install folder, persistentDataPath/modio/mods.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace ModIO
{
	public static class ModManager
	{
		// Nothing marks an installed mod as disabled here, so every folder is listed.
		public static List<string> GetInstalledModDirectories(bool excludeDisabledMods)
		{
			string dir = Path.Combine(Application.persistentDataPath, "modio", "mods");
			return Directory.Exists(dir) ? new List<string>(Directory.GetDirectories(dir)) : new List<string>();
		}
	}
}

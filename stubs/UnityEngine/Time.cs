// Stand-in for the Unity engine: Time. EngineHost.Frame advances it by a fixed step per frame.
namespace UnityEngine
{
	public static class Time
	{
		public static float timeScale = 1f;
		public static float deltaTime, unscaledDeltaTime;
		public static float time { get; internal set; }
		internal static float unscaledNow;
	}
}

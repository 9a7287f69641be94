// Stand-in for the Unity engine: video (UnityEngine.Video). Only a field type is used; it plays nothing.
namespace UnityEngine.Video
{
	public class VideoPlayer : Behaviour { }
}

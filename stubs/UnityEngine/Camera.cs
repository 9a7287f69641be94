// Stand-in for the Unity engine: Camera, orthographic (the game's 2D view): ScreenToWorldPoint maps the screen onto the view.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;

		// Screen pixels (0,0 bottom-left) to the world plane; z is the distance in front of the camera.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float aspect = (float)Screen.width / Screen.height;
			Vector3 c = transform.position;
			// The camera's rotation is ignored here, unlike Unity, which applies the full camera
			// transform.
			return new Vector3(c.x + (position.x / Screen.width * 2f - 1f) * orthographicSize * aspect,
				c.y + (position.y / Screen.height * 2f - 1f) * orthographicSize, c.z + position.z);
		}
	}
}

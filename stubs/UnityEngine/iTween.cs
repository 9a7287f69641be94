// Stand-in for the iTween animation plug-in: nothing is drawn, so a camera fade only keeps the
// colour it fades to.
using UnityEngine;

public class iTween : MonoBehaviour
{
	public static Color cameraFade;

	/// <summary>
	/// time is ignored: the colour is set at once, not faded over time as iTween does.
	/// </summary>
	public static void CameraFadeTo(Color color, float time) { cameraFade = color; }
}

using UnityEngine;

// The bug report panel; while it is open (reporting) the camera and the game keys are left alone.
public class bugReporter : MonoBehaviour
{
    public static bool reporting;
}

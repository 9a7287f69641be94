/*
 * Moves the object along an ellipse around its parent, driven by planetHandler.timeCounter: x is
 * cos times width, z is minus sin times width, and y mixes minus sin times height with cos times
 * tilt. When rotate has any nonzero component, the object also spins by it per unscaled second.
 */
using UnityEngine;

public partial class oscillator : MonoBehaviour {
    public float tilt;
    public bool Oscillate = true;
    public float speed = 1;
    public float width = 6;
    public float height = 1;

    [Header("Between 0 and 6.4")]
    public float beginningOffset = 0.01f;

    private void Update() {
        if (Oscillate) {
            Vector3 center = transform.parent.transform.position;
            // Multiplying out gives timeCounter times speed plus beginningOffset, so the offset is
            // a phase in radians that does not scale with speed.
            float pusher = (planetHandler.timeCounter + (beginningOffset / speed)) * speed;
            float x = Mathf.Cos(pusher) * (width);
            float y = (Mathf.Sin(pusher) * (height * -1)) + (Mathf.Cos(pusher) * tilt);
            float z = Mathf.Sin(pusher) * (width * -1);
            transform.position = new Vector3(center.x + x, center.y + y, center.z + z);
        }
        if(rotate.x != 0.0f || rotate.y != 0.0f || rotate.z != 0.0f) {
            transform.Rotate(rotate * Time.unscaledDeltaTime);
        }
    }
}

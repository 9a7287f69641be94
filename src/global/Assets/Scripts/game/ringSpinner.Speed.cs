/*
 * Gives ringSpinner a public Vector3 field, speed, that other code can set.
 */
using UnityEngine;

public partial class ringSpinner {
    public Vector3 speed;
}

/*
 * Gives oscillator a public Vector3 field, rotate, that its other partial parts can use.
 */
using UnityEngine;

public partial class oscillator {
    public Vector3 rotate;
}

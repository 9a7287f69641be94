/*
 * Gives playerShip two public Color fields, primary and secondary, readable from outside.
 */
using UnityEngine;

public partial class playerShip {
	public Color primary;
	public Color secondary;
}

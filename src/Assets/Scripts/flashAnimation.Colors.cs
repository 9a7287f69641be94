/*
 * Two colours for the flash, both white until set in the Inspector.
 */
using UnityEngine;

public partial class flashAnimation {
    [SerializeField] Color firstColor = Color.white;
    [SerializeField] Color secondColor = Color.white;
}

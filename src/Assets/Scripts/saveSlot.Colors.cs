/*
 * Gives saveSlot three private Color fields that its other partial parts can use.
 */
using UnityEngine;

public partial class saveSlot {
    Color hover, select, normal;
}

/*
 * Two private line colours, lit and col, with no initial value.
 */
using UnityEngine;

public partial class loggedLine {
    Color lit;
    Color col;
}

/*
 * Three private slot colours, transparent black (default Color) until assigned.
 */
using UnityEngine;

public partial class loadSlot {
    Color hover, select, normal;
}

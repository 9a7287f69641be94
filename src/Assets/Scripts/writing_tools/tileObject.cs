/*
 * Holds sprite renderers for a tile and its left, right and centre walls.
 */
using UnityEngine;

public class tileObject : MonoBehaviour
{
    public SpriteRenderer Lwall, Rwall, Cwall, tile;
}

/*
 * Serializable container of Vector3Int position lists and int ID lists, plus a materials array.
 * The lists start empty so they can be appended to straight away, but materials stays null until
 * it is assigned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class blueprintData
{
    public int[] materials;
    public List<Vector3Int> items = new List<Vector3Int>();
    public List<int> itemRotation = new List<int>();
    public List<int> itemID = new List<int>();
    public List<Vector3Int> cells = new List<Vector3Int>();
    public List<int> cellID = new List<int>();
    public List<int> leftID = new List<int>();
    public List<int> rightID = new List<int>();
    public List<int> centerID = new List<int>();
    public List<Vector3Int> channel = new List<Vector3Int>();
    public List<int> channelID = new List<int>();
}

/*
 * Keeps totals as plain ints and fixed-size arrays: 256 slots for procured and consumed, 10 for
 * uniqueUses and unique, and 16 for each channel array.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using UncertIN;

public class statsData{

	public int collisions;
	public int meteors;
	public int shielded;
	public int extracted;
	public int[] procured = new int[256];
	public int[] consumed = new int[256];
	public int[] uniqueUses = new int[10];
	public bool[] unique = new bool[10];
	
	public int[] channelProcure = new int[16];
	public int[] channelConsume = new int[16];
}

/*
 * Holds generated skills, four attributes, two traits and a name for a new meeple.
 */
using UnityEngine;

public class generatedStats {
    public int[] skills;
    public int[] attributes = new int[4];
    public int[] traits = new int[2];
    public string meepName = string.Empty;
}

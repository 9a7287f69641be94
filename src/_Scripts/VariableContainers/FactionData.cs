/*
 * Serializable faction record holding alliance, renown, ID, personality, resources and name.
 */
using System;

[Serializable]
public class FactionData
{
    public int Alliance;

    public int Renown;

    public int UniqueID;

    public int Personality;

    public int[] Resources;

    public string FactionName = string.Empty;

}

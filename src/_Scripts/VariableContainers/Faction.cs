/*
 * Holds one faction's identity, standing, colours, resources and list of stations. getPop adds up
 * the names listed across all stations. getRandomMeeple draws one resident at random, copies its
 * data into a generatedStats, and removes it from its station. It tries stations in random order
 * and returns null when none has anyone left.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Faction
{
    public int UniqueID;

    public string FactionName = string.Empty;

    public int Renown;

    public int Credits;

    /// <summary>
    /// Alliance starts at 50 unless it is set elsewhere.
    /// </summary>
    public int Alliance = 50;

    public int Personality;

    public Color mainColor;

    public Color secondaryColor;

    public int[] Resources;

    public List<neighbourData> Stations = new List<neighbourData>();

    public bool[] requestTimer = new bool[3];

    public int getPop()
    {
        int output = 0;
        for (int x = 0; x < Stations.Count; x++)
        {
            output += Stations[x].meepName.Count;
        }
        return output;
    }

    public generatedStats getRandomMeeple()
    {
        generatedStats output = new generatedStats();

        List<int> stations = new List<int>();

        for (int x = 0; x < Stations.Count; x++)
        {
            stations.Add(x);
        }

        bool found = false;
        // The candidate list holds station indexes. A station that turns out empty is dropped and
        // another is drawn, so each station is tried at most once.
        while (stations.Count > 0)
        {
            int randStat = 0;
            if (stations.Count == 1)
            {
                randStat = stations[0];
            }
            else
            {
                randStat = stations[UnityEngine.Random.Range(0, stations.Count)];
            }

            if (Stations[randStat].meepName.Count > 0)
            {
                // Random.Range with ints excludes the upper bound, so randPos is always a valid
                // index into meepName.
                int randPos = Stations[randStat].meepName.Count == 1 ? 0 : UnityEngine.Random.Range(0, Stations[randStat].meepName.Count);
                output.meepName = Stations[randStat].meepName[randPos];
                output.attributes[0] = Stations[randStat].meepStrength[randPos];
                output.attributes[1] = Stations[randStat].meepConfidence[randPos];
                output.attributes[2] = Stations[randStat].meepWorkEthic[randPos];
                output.attributes[3] = Stations[randStat].meepSocial[randPos];
                output.traits[0] = Stations[randStat].meepTrait1[randPos];
                output.traits[1] = Stations[randStat].meepTrait2[randPos];
                // Job levels are stored as comma-separated text. int.TryParse leaves 0 in any slot
                // that fails to parse.
                string[] vals = Stations[randStat].meepJobLevels[randPos].Split(',');
                output.skills = new int[vals.Length];
                for(int x=0; x<output.skills.Length; x++)
                {
                    int.TryParse(vals[x], out output.skills[x]);
                }

                // The chosen resident is removed from its station, so repeated calls never return
                // the same entry twice.
                Stations[randStat].removeMeep(randPos);

                found = true;
                break;
            }
            else
            {
                // This removes the value randStat, not the item at that position. That is correct
                // because each index appears only once.
                stations.Remove(randStat);
            }
        }
        if (found)
        {
            return output;
        }
        else
        {
            // Null is returned when there are no stations or every station is empty.
            return null;
        }
    }
}

/*
 * Records placed item and tile IDs in static lists and mirrors a fixed set of build goals onto
 * tick objects. The static add, remove and clear methods change a list and then call checkList on
 * the instance that Awake stored in self, so a checklist must have awoken before any of them runs.
 * checkList recomputes every goal from builtItems alone. It switches each checks entry on or off
 * and writes the same state into the matching got entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class checklist : MonoBehaviour
{
    /// <summary>
    /// These lists are static, so their contents outlive any one checklist instance. Only
    /// clearBuilt empties them.
    /// </summary>
    public static List<int> builtTiles = new List<int>();
    public static List<int> builtItems = new List<int>();
    public GameObject[] checks;
    /// <summary>
    /// Awake sizes this array from checks.Length. checkList writes indexes 0 through 13, so both
    /// arrays need at least 14 entries.
    /// </summary>
    public static bool[] got;

    public static checklist self;

    private void Awake()
    {
        // If several checklists exist, the last one to awaken becomes the target of every static
        // call.
        self = this;

        got = new bool[checks.Length];
    }

    public void checkList()
    {
        // Goal 0 needs ID 76 to be present at least twice. A single copy leaves it unticked.
        int count = 0;
        for (int x = 0; x < builtItems.Count; x++)
        {
            if (builtItems[x] == 76)
            {
                count++;
            }
        }
        if (count > 1)
        {
            checks[0].SetActive(true);
            got[0] = true;
        }
        else
        {
            checks[0].SetActive(false);
            got[0] = false;
        }
        // Every other goal needs its ID to appear only once, and each ID is tied to a fixed index
        // in checks and got.
        if (builtItems.Contains(20))
        {
            checks[1].SetActive(true);
            got[1] = true;
        }
        else
        {
            checks[1].SetActive(false);
            got[1] = false;
        }
        if (builtItems.Contains(13))
        {
            checks[2].SetActive(true);
            got[2] = true;
        }
        else
        {
            checks[2].SetActive(false);
            got[2] = false;
        }
        if (builtItems.Contains(7))
        {
            checks[3].SetActive(true);
            got[3] = true;
        }
        else
        {
            checks[3].SetActive(false);
            got[3] = false;
        }
        if (builtItems.Contains(2))
        {
            checks[4].SetActive(true);
            got[4] = true;
        }
        else
        {
            checks[4].SetActive(false);
            got[4] = false;
        }
        if (builtItems.Contains(16))
        {
            checks[5].SetActive(true);
            got[5] = true;
        }
        else
        {
            checks[5].SetActive(false);
            got[5] = false;
        }
        if (builtItems.Contains(69))
        {
            checks[6].SetActive(true);
            got[6] = true;
        }
        else
        {
            checks[6].SetActive(false);
            got[6] = false;
        }
        if (builtItems.Contains(68))
        {
            checks[7].SetActive(true);
            got[7] = true;
        }
        else
        {
            checks[7].SetActive(false);
            got[7] = false;
        }
        if (builtItems.Contains(64))
        {
            checks[8].SetActive(true);
            got[8] = true;
        }
        else
        {
            checks[8].SetActive(false);
            got[8] = false;
        }
        if (builtItems.Contains(72))
        {
            checks[9].SetActive(true);
            got[9] = true;
        }
        else
        {
            checks[9].SetActive(false);
            got[9] = false;
        }
        if (builtItems.Contains(14))
        {
            checks[10].SetActive(true);
            got[10] = true;
        }
        else
        {
            checks[10].SetActive(false);
            got[10] = false;
        }
        if (builtItems.Contains(51))
        {
            checks[11].SetActive(true);
            got[11] = true;
        }
        else
        {
            checks[11].SetActive(false);
            got[11] = false;
        }
        if (builtItems.Contains(46))
        {
            checks[12].SetActive(true);
            got[12] = true;
        }
        else
        {
            checks[12].SetActive(false);
            got[12] = false;
        }
        if (builtItems.Contains(99))
        {
            checks[13].SetActive(true);
            got[13] = true;
        }
        else
        {
            checks[13].SetActive(false);
            got[13] = false;
        }
    }

    public static void addItem(int num)
    {
        builtItems.Add(num);
        self.checkList();
    }

    public static void addTile(int num)
    {
        // No goal reads builtTiles, but adding a tile still refreshes the checklist.
        builtTiles.Add(num);
        self.checkList();
    }

    public static void removeItem(int num)
    {
        // List.Remove drops only the first matching entry. With two copies of ID 76, removing one
        // brings the count to 1 and unticks goal 0.
        builtItems.Remove(num);
        self.checkList();
    }

    public static void removeTile(int num)
    {
        builtTiles.Remove(num);
        self.checkList();
    }

    public static void clearBuilt()
    {
        builtItems.Clear();
        builtTiles.Clear();
        self.checkList();
    }
}

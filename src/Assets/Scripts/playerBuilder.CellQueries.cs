/*
 * Answers grid questions for the builder over the static arrays cellID and itemID, indexed [layer,
 * x, y]. It reports which of a cell's ten neighbours exist or hold given tile IDs, what IDs they
 * hold, and whether a position is on the grid or in its central 16–47 square. It also switches the
 * placement number and type; some type changes stop the blueprint ghost, toggle the utilities
 * overlay and call setLayer again. It tints or resets the renderers of channel tiles and
 * furniture, and lists the diagonal cells on other layers that can hide a cell or be hidden by it.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class playerBuilder : MonoBehaviour
{

    /// <summary>
    /// Returns one flag per neighbour slot, true when that neighbour is on the grid and its cellID
    /// is in checkForTheseTiles. Slots: 0 (x+1,y-1), 1 (x+1,y), 2 (x+1,y+1), 3 (x,y-1), 4 (x,y+1),
    /// 5 (x-1,y-1), 6 (x-1,y), 7 (x-1,y+1), 8 the layer above, 9 the layer below. num1 is x, num2
    /// is y and num3 the layer. An off-grid centre gives all false.
    /// </summary>
    private bool[] GetAdjacentCells(int num1, int num2, int num3, List<int> checkForTheseTiles)
    {
        bool[] aC = new bool[10];
        if (num1 >= 0 && num1 < cellID.GetLength(1) && num2 >= 0 && num2 < cellID.GetLength(2) && num3 >= 0 && num3 < cellID.GetLength(0))
        {
            // Every slot starts true, and the edge tests clear slots before any lookup. The
            // lookups below run only for slots still true, which keeps each index in bounds.
            for (int i = 0; i < aC.Length; i++)
            {
                aC[i] = true;
            }
            // At x = 0 the three x-1 slots 5, 6 and 7 are cleared; at corner (0,0) the y = 0 test
            // also clears 0 and 3, leaving 1, 2, 4, 8 and 9.
            if (num1 <= 0)
            {
                aC[5] = false;
                aC[6] = false;
                aC[7] = false;
            }
            if (num2 <= 0)
            {
                aC[0] = false;
                aC[3] = false;
                aC[5] = false;
            }
            if (num1 + 1 >= cellID.GetLength(1))
            {
                aC[0] = false;
                aC[1] = false;
                aC[2] = false;
            }
            if (num2 + 1 >= cellID.GetLength(2))
            {
                aC[2] = false;
                aC[4] = false;
                aC[7] = false;
            }
            if (num3 + 1 >= cellID.GetLength(0))
            {
                aC[8] = false;
            }
            if (num3 <= 0)
            {
                aC[9] = false;
            }
            // Each && short-circuits, so cellID is read only where the edge tests left the slot
            // true.
            if (aC[0] && !checkForTheseTiles.Contains(cellID[num3, num1 + 1, num2 - 1]))
            {
                aC[0] = false;
            }
            if (aC[1] && !checkForTheseTiles.Contains(cellID[num3, num1 + 1, num2]))
            {
                aC[1] = false;
            }
            if (aC[2] && !checkForTheseTiles.Contains(cellID[num3, num1 + 1, num2 + 1]))
            {
                aC[2] = false;
            }
            if (aC[3] && !checkForTheseTiles.Contains(cellID[num3, num1, num2 - 1]))
            {
                aC[3] = false;
            }
            if (aC[4] && !checkForTheseTiles.Contains(cellID[num3, num1, num2 + 1]))
            {
                aC[4] = false;
            }
            if (aC[5] && !checkForTheseTiles.Contains(cellID[num3, num1 - 1, num2 - 1]))
            {
                aC[5] = false;
            }
            if (aC[6] && !checkForTheseTiles.Contains(cellID[num3, num1 - 1, num2]))
            {
                aC[6] = false;
            }
            if (aC[7] && !checkForTheseTiles.Contains(cellID[num3, num1 - 1, num2 + 1]))
            {
                aC[7] = false;
            }
            if (aC[8] && !checkForTheseTiles.Contains(cellID[num3 + 1, num1, num2]))
            {
                aC[8] = false;
            }
            if (aC[9] && !checkForTheseTiles.Contains(cellID[num3 - 1, num1, num2]))
            {
                aC[9] = false;
            }
        }
        return aC;
    }

    /// <summary>
    /// Uses the same slot order as GetAdjacentCells but returns the neighbours' cellID values.
    /// Slots that the bounds tests skip, and every slot when the centre is off the grid, stay 0.
    /// Callers therefore see 0 both for a missing neighbour and for a neighbour whose ID is 0.
    /// </summary>
    public static int[] GetAdjacentCellIDs(int num1, int num2, int num3)
    {
        int[] aC = new int[10];
        if (num1 >= 0 && num1 < cellID.GetLength(1) && num2 >= 0 && num2 < cellID.GetLength(2) && num3 >= 0 && num3 < cellID.GetLength(0))
        {
            // Each neighbour is read only inside the tests that keep its indices at or above 0 and
            // below the length they compare against.
            if (num1 > 0)
            {
                aC[6] = cellID[num3, num1 - 1, num2];
                if (num2 + 1 < cellID.GetLength(1))
                {
                    aC[7] = cellID[num3, num1 - 1, num2 + 1];
                }
            }
            if (num2 > 0)
            {
                aC[3] = cellID[num3, num1, num2 - 1];
                if (num1 + 1 < cellID.GetLength(1))
                {
                    aC[0] = cellID[num3, num1 + 1, num2 - 1];
                }
                if (num1 > 0)
                {
                    aC[5] = cellID[num3, num1 - 1, num2 - 1];
                }
            }
            if (num1 + 1 < cellID.GetLength(1))
            {
                aC[1] = cellID[num3, num1 + 1, num2];
                if (num2 + 1 < cellID.GetLength(1))
                {
                    aC[2] = cellID[num3, num1 + 1, num2 + 1];
                }
            }
            if (num2 + 1 < cellID.GetLength(1))
            {
                aC[4] = cellID[num3, num1, num2 + 1];
            }
            // Slots 8 and 9 hold the same x,y one layer up and one layer down.
            if (num3 + 1 < cellID.GetLength(0))
            {
                aC[8] = cellID[num3 + 1, num1, num2];
            }
            if (num3 > 0)
            {
                aC[9] = cellID[num3 - 1, num1, num2];
            }
        }
        return aC;
    }

    /// <summary>
    /// Does the same over itemID, with the same slot order and 0 in skipped slots.
    /// </summary>
    public static int[] GetAdjacentItemIDs(int num1, int num2, int num3)
    {
        int[] aI = new int[10];
        if (num1 >= 0 && num1 < itemID.GetLength(1) && num2 >= 0 && num2 < itemID.GetLength(2) && num3 >= 0 && num3 < itemID.GetLength(0))
        {
            if (num1 > 0)
            {
                aI[6] = itemID[num3, num1 - 1, num2];
                if (num2 + 1 < itemID.GetLength(1))
                {
                    aI[7] = itemID[num3, num1 - 1, num2 + 1];
                }
            }
            if (num2 > 0)
            {
                aI[3] = itemID[num3, num1, num2 - 1];
                if (num1 + 1 < itemID.GetLength(1))
                {
                    aI[0] = itemID[num3, num1 + 1, num2 - 1];
                }
                if (num1 > 0)
                {
                    aI[5] = itemID[num3, num1 - 1, num2 - 1];
                }
            }
            if (num1 + 1 < itemID.GetLength(1))
            {
                aI[1] = itemID[num3, num1 + 1, num2];
                if (num2 + 1 < itemID.GetLength(1))
                {
                    aI[2] = itemID[num3, num1 + 1, num2 + 1];
                }
            }
            if (num2 + 1 < itemID.GetLength(1))
            {
                aI[4] = itemID[num3, num1, num2 + 1];
            }
            if (num3 + 1 < itemID.GetLength(0))
            {
                aI[8] = itemID[num3 + 1, num1, num2];
            }
            if (num3 > 0)
            {
                aI[9] = itemID[num3 - 1, num1, num2];
            }
        }
        return aI;
    }

    /// <summary>
    /// True when pos can index cellID: z is tested against dimension 0, x against 1 and y against
    /// 2, each from 0 up to but not including the length.
    /// </summary>
    public static bool cellInRange(cord pos)
    {
        bool vIR = true;
        if (pos.z >= cellID.GetLength(0) || pos.z < 0 || pos.x >= cellID.GetLength(1) || pos.x < 0 || pos.y >= cellID.GetLength(2) || pos.y < 0)
        {
            vIR = false;
        }
        return vIR;
    }

    /// <summary>
    /// Tests the layer like cellInRange, but x and y must lie in 16..47 whatever the grid's width.
    /// For example, (16, 47) passes while (48, 20) and (15, 20) fail.
    /// </summary>
    public static bool cellInMainRange(cord pos)
    {
        bool vIR = true;
        if (pos.z >= cellID.GetLength(0) || pos.z < 0 || pos.x >= 48 || pos.x < 16 || pos.y >= 48 || pos.y < 16)
        {
            vIR = false;
        }
        return vIR;
    }

    public void changePlacingNumber(int num)
    {
        placingNumber = num;
    }

    /// <summary>
    /// Switches the placement type and updates the UI to match. Types 3, 6 and 7 show the utility
    /// header, labelled from placingNumber. Any other type closes the menu only if showingUtilities
    /// is set. Production info is hidden and refreshed on every call.
    /// </summary>
    public void changePlacingType(int num)
    {
        // Leaving type 8 stops the blueprint ghost's rendering; staying on 8 leaves it running.
        if (placingType == 8 && num != 8)
        {
            blueprintGhoster.self.stopRender();
        }

        // placingType is assigned before setLayer here, so the layer refresh runs with the new
        // type already in place. A switch from 2 to 6 therefore calls setLayer twice.
        if (placingType == 2 && num != 2)
        {
            placingType = num;
            setLayer(p.z);
        }

        placingType = num;
        if (num == 2)
        {
            setLayer(p.z);
        }
        if (num == 6 || num == 7 || num == 3)
        {
            // Tutorial nodes fire only for certain pairs of type 6 and placingNumber; for example,
            // number 1 triggers two node pairs.
            if(num == 6 && placingNumber == 1)
            {
                tutorial.triggerNode(12, 13);
                tutorial.triggerNode(24, 25);
            }
            if (num == 6 && placingNumber == 6)
                tutorial.triggerNode(306, 307);
            if (num == 6 && placingNumber == 5)
                tutorial.triggerNode(316, 317);
            // Only types 6 and 7 set showingUtilities; type 3 shows the header text without
            // setting it.
            if (num != 3)
                showingUtilities = true;
            // A number of 0 or less shows the generic title; otherwise channelName gives the
            // label, wrapped in brackets.
            if (placingNumber > 0)
            {
                builderUI.self.utilityHeader.text = "(" + channelName[placingNumber] + ")";
            }
            else
            {
                builderUI.self.utilityHeader.text = "UTILITIES OVERLAY";
            }
            hideProductionList();
            updateProductionInfo();
            setLayer(p.z);
        }
        else
        {
            // The menu is closed and the layer redrawn only when showingUtilities was set.
            if (showingUtilities)
            {
                builderUI.self.utilityMenu.SetActive(false);
                showingUtilities = false;
                setLayer(p.z);
            }
            hideProductionList();
            updateProductionInfo();
        }
    }

    /// <summary>
    /// Resets every channel tile and item to white while keeping each renderer's alpha. A cell is
    /// touched only if what sits there is in that channel's furniture or tile list, or in the
    /// shared utility lists.
    /// </summary>
    public void hideChannels()
    {
        for (int h = 0; h < channels.Length; h++)
        {
            for (int i = 0; i < channels[h].Count; i++)
            {
                for (int j = 0; j < channels[h][i].Count; j++)
                {
                    // Each stored entry becomes a cord whose z, x and y index itemID, cellID and
                    // the renderer arrays.
                    cord current = new cord(channels[h][i][j]);
                    Color c=Color.white;

                    if (builderUI.channelFurniture[h].Contains(itemID[current.z, current.x, current.y]) || builderUI.utilityItems.Contains(itemID[current.z, current.x, current.y]))
                    {
                        // Only RGB changes; alpha is copied from the renderer so fades applied
                        // elsewhere survive. The same c is reused for the tile after its alpha is
                        // overwritten.
                        c.a = itemRens[current.z, current.x, current.y].color.a;
                        itemRens[current.z, current.x, current.y].color = c;
                    }

                    if (builderUI.channelTile[h].Contains(cellID[current.z, current.x, current.y]) || builderUI.utilityTiles.Contains(cellID[current.z, current.x, current.y]))
                    {
                        c.a = tileRens[current.z, current.x, current.y].color.a;
                        tileRens[current.z, current.x, current.y].color = c;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clears every tint with hideChannels first, so a channel no longer selected loses its grey.
    /// It then greys to 0.6 the cells of the chosen channel, or of every channel when placingNumber
    /// is 0.
    /// </summary>
    public void showChannels()
    {
        hideChannels();
        for (int h = 0; h < channels.Length; h++)
        {
            // For example, placingNumber 3 tints only channels[3], while placingNumber 0 tints
            // every h.
            if (placingNumber != 0 && h != placingNumber)
                continue;
            for (int i = 0; i < channels[h].Count; i++)
            {
                for (int j = 0; j < channels[h][i].Count; j++)
                {
                    cord current = new cord(channels[h][i][j]);
                    Color c = new Color(0.6f, 0.6f, 0.6f, 1);

                    if (builderUI.channelFurniture[h].Contains(itemID[current.z, current.x, current.y]) || builderUI.utilityItems.Contains(itemID[current.z, current.x, current.y]))
                    {
                        c.a = itemRens[current.z, current.x, current.y].color.a;
                        itemRens[current.z, current.x, current.y].color = c;
                    }

                    if (builderUI.channelTile[h].Contains(cellID[current.z, current.x, current.y]) || builderUI.utilityTiles.Contains(cellID[current.z, current.x, current.y]))
                    {
                        c.a = tileRens[current.z, current.x, current.y].color.a;
                        tileRens[current.z, current.x, current.y].color = c;
                    }                    
                }
            }
        }
    }

    /// <summary>
    /// Lists cells on the layers above pos that can cover it on screen. Each higher layer shifts a
    /// fixed pattern further toward smaller x and y. The base pattern has 10 cells per layer and
    /// largeRadius adds 7 more. Coordinates are not clipped and can go below zero, so callers need
    /// a range check such as cellInRange before indexing.
    /// </summary>
    private List<cord> getViewBlockingCells(cord pos, bool largeRadius = false)
    {
        List<cord> cLs = new List<cord>();
        int oVB = 0;
        int mOff = 0;

        mOff = 0;
        oVB = 0;
        // mOff grows by one per layer and by one more after every third layer. From pos.z = 2,
        // layer 3 uses 0, layer 4 uses 1, layer 5 uses 2 and layer 6 uses 4.
        for (int i = pos.z + 1; i < cellID.GetLength(0); i++)
        {
            cLs.Add(new cord(pos.x - mOff, pos.y - mOff, i));
            cLs.Add(new cord(pos.x - (mOff + 1), pos.y - mOff, i));
            cLs.Add(new cord(pos.x - mOff, pos.y - (mOff + 1), i));
            cLs.Add(new cord(pos.x - (mOff + 1), pos.y - (mOff + 1), i));
            cLs.Add(new cord(pos.x - (mOff + 2), pos.y - (mOff + 1), i));
            cLs.Add(new cord(pos.x - (mOff + 1), pos.y - (mOff + 2), i));
            cLs.Add(new cord(pos.x - (mOff + 2), pos.y - (mOff + 2), i));
            cLs.Add(new cord(pos.x - (mOff + 3), pos.y - (mOff + 2), i));
            cLs.Add(new cord(pos.x - (mOff + 2), pos.y - (mOff + 3), i));
            cLs.Add(new cord(pos.x - (mOff + 3), pos.y - (mOff + 3), i));
            if (largeRadius)
            {
                cLs.Add(new cord(pos.x - (mOff + 4), pos.y - (mOff + 3), i));
                cLs.Add(new cord(pos.x - (mOff + 3), pos.y - (mOff + 4), i));
                cLs.Add(new cord(pos.x - (mOff + 4), pos.y - (mOff + 4), i));
                cLs.Add(new cord(pos.x - (mOff + 3), pos.y - (mOff + 1), i));
                cLs.Add(new cord(pos.x - (mOff + 1), pos.y - (mOff + 3), i));
                cLs.Add(new cord(pos.x - (mOff + 4), pos.y - (mOff + 2), i));
                cLs.Add(new cord(pos.x - (mOff + 2), pos.y - (mOff + 4), i));

            }
            oVB++;
            mOff++;
            if (oVB % 3 == 0)
            {
                mOff++;
            }
        }
        return cLs;
    }

    /// <summary>
    /// Walks layers from pos.z + 1 down to 1 but adds cells only on layer p.z. It uses the same
    /// 17-cell pattern as the large radius, with mOff falling instead of rising, so the cells lie
    /// toward larger x and y. If p.z is 0 or above pos.z + 1 the list stays empty.
    /// </summary>
    private List<cord> getViewBlockedCells(cord pos)
    {
        List<cord> cLS = new List<cord>();
        int oVR = 0;
        int mOff = 0;

        mOff = 0;
        oVR = 0;
        for (int i = pos.z + 1; i > 0; i--)
        {
            // With p.z = pos.z - 1 this is the third pass, mOff is -2, and the first cell added is
            // (pos.x + 2, pos.y + 2).
            if (i == p.z)
            {
                cLS.Add(new cord(pos.x - mOff, pos.y - mOff, i));
                cLS.Add(new cord(pos.x - (mOff + 1), pos.y - mOff, i));
                cLS.Add(new cord(pos.x - mOff, pos.y - (mOff + 1), i));
                cLS.Add(new cord(pos.x - (mOff + 1), pos.y - (mOff + 1), i));
                cLS.Add(new cord(pos.x - (mOff + 2), pos.y - (mOff + 1), i));
                cLS.Add(new cord(pos.x - (mOff + 1), pos.y - (mOff + 2), i));
                cLS.Add(new cord(pos.x - (mOff + 2), pos.y - (mOff + 2), i));
                cLS.Add(new cord(pos.x - (mOff + 3), pos.y - (mOff + 2), i));
                cLS.Add(new cord(pos.x - (mOff + 2), pos.y - (mOff + 3), i));
                cLS.Add(new cord(pos.x - (mOff + 3), pos.y - (mOff + 3), i));
                cLS.Add(new cord(pos.x - (mOff + 4), pos.y - (mOff + 3), i));
                cLS.Add(new cord(pos.x - (mOff + 3), pos.y - (mOff + 4), i));
                cLS.Add(new cord(pos.x - (mOff + 4), pos.y - (mOff + 4), i));
                cLS.Add(new cord(pos.x - (mOff + 3), pos.y - (mOff + 1), i));
                cLS.Add(new cord(pos.x - (mOff + 1), pos.y - (mOff + 3), i));
                cLS.Add(new cord(pos.x - (mOff + 4), pos.y - (mOff + 2), i));
                cLS.Add(new cord(pos.x - (mOff + 2), pos.y - (mOff + 4), i));
            }
            // The counters advance on layers that add nothing, so mOff follows 0, -1, -2, -4 and
            // is correct when i reaches p.z.
            oVR++;
            mOff--;
            if (oVR % 3 == 0)
            {
                mOff--;
            }
        }
        return cLS;
    }
}

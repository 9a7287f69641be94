/*
 * Manages what the builder shows around the cursor and during placement. It hides or half-fades
 * the cell, wall, scaffold, job and item sprites near the cursor, and hides ship sprites when
 * built cells stand in front of their docking point. It turns a drag between two cells into a list
 * of cells and shows ghost previews for them, tinted by placingType, from a pool of ghostCells
 * that hideGhostCells returns by deactivating them. getCellsBetweenPoints writes
 * wallDragDirection, which updateGhostCells later reads for wall types, so the drag must be
 * resolved before wall ghost sprites are refreshed. It also writes wall IDs with the matching room
 * and area split or merge, and keeps the airlock and blueprint lists.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public partial class playerBuilder : MonoBehaviour {

    // Cursor Omission of Cells

    public void cursorOmit(List<cord> omit) {
        // First pass: each in-range requested cell is cleared layer by layer. cursorOmitted and
        // cursorOmittedColors stay index-aligned, because exactly one colour is stored per
        // recorded cell: that of the first layer found, in the order tile, scaffold, job, item.
        // The `added` flag stops later layers from adding the same cell a second time. Both lists
        // are fields, so entries from earlier calls stay and are extended here.
        for (int i = 0; i < omit.Count; i++) {
            if (cellInRange(omit[i])) {
                bool added = false;
                // Walls are cleared only together with a non-exempt tile. A cell whose tile ID is
                // exempt keeps its tile and walls, but it can still be recorded through its other
                // layers.
                if (tileRens[omit[i].z, omit[i].x, omit[i].y] != null) {
                    if (!builderUI.OmissionExemptTiles.Contains(cellID[omit[i].z, omit[i].x, omit[i].y])) {
                        added = true;
                        cursorOmitted.Add(omit[i]);
                        cursorOmittedColors.Add(tileRens[omit[i].z, omit[i].x, omit[i].y].color);
                        tileRens[omit[i].z, omit[i].x, omit[i].y].color = Color.clear;
                        LwallRens[omit[i].z, omit[i].x, omit[i].y].color = Color.clear;
                        RwallRens[omit[i].z, omit[i].x, omit[i].y].color = Color.clear;
                        CwallRens[omit[i].z, omit[i].x, omit[i].y].color = Color.clear;
                    }
                }
                // Scaffold and job markers are hidden only while the blueprint object parent is
                // inactive. When it is active they stay visible under the cursor.
                if (!blueprintObjectParent.gameObject.activeSelf) {
                    if (scaffoldRens[omit[i].z, omit[i].x, omit[i].y] != null) {
                        if (!added) {
                            cursorOmitted.Add(omit[i]);
                            cursorOmittedColors.Add(scaffoldRens[omit[i].z, omit[i].x, omit[i].y].color);
                        }
                        added = true;
                        scaffoldRens[omit[i].z, omit[i].x, omit[i].y].color = Color.clear;
                    }
                    if (jobRens[omit[i].z, omit[i].x, omit[i].y] != null) {
                        if (!added) {
                            cursorOmitted.Add(omit[i]);
                            cursorOmittedColors.Add(jobRens[omit[i].z, omit[i].x, omit[i].y].color);
                        }
                        added = true;
                        jobRens[omit[i].z, omit[i].x, omit[i].y].color = Color.clear;
                    }
                }
                if (itemRens[omit[i].z, omit[i].x, omit[i].y] != null) {
                    if (!builderUI.OmissionExemptItems.Contains(itemID[omit[i].z, omit[i].x, omit[i].y])) {
                        if (!added) {
                            cursorOmitted.Add(omit[i]);
                            cursorOmittedColors.Add(itemRens[omit[i].z, omit[i].x, omit[i].y].color);
                        }
                        added = true;
                        itemRens[omit[i].z, omit[i].x, omit[i].y].color = Color.clear;
                    }
                }
            }
        }
        // Second pass: the cells next to every recorded cell, including those from earlier calls,
        // are faded rather than cleared. New neighbours are collected apart from cursorOmitted and
        // appended only after the loop, so the pass reaches exactly one ring and does not spread
        // onto the neighbours it has just found.
        List<cord> newlyOmitted = new List<cord>();
        List<Color> newlyOmittedColors = new List<Color>();
        for (int i = 0; i < cursorOmitted.Count; i++) {
            cord[] adjacents = GetAdjacentCords(cursorOmitted[i], false);
            for (int a = 0; a < adjacents.Length; a++) {
                // A neighbour that is already recorded or already collected is skipped. That keeps
                // one stored colour per cell and stops a cleared cell from being overwritten with
                // a half-faded colour.
                if (cellInRange(adjacents[a]) && !newlyOmitted.Contains(adjacents[a]) && !cursorOmitted.Contains(adjacents[a])) {
                    bool added = false;
                    if (tileRens[adjacents[a].z, adjacents[a].x, adjacents[a].y] != null) {
                        if (!builderUI.OmissionExemptTiles.Contains(cellID[adjacents[a].z, adjacents[a].x, adjacents[a].y])) {
                            newlyOmitted.Add(adjacents[a]);
                            newlyOmittedColors.Add(tileRens[adjacents[a].z, adjacents[a].x, adjacents[a].y].color);
                            added = true;
                            // The tile and its walls are faded only if the tile is still plain
                            // white, so a tile with a special tint keeps its tint. Its original
                            // colour has still been stored above.
                            if (tileRens[adjacents[a].z, adjacents[a].x, adjacents[a].y].color == Color.white) {
                                tileRens[adjacents[a].z, adjacents[a].x, adjacents[a].y].color = new Color(1, 1, 1, 0.5f);
                                LwallRens[adjacents[a].z, adjacents[a].x, adjacents[a].y].color = new Color(1, 1, 1, 0.5f);
                                RwallRens[adjacents[a].z, adjacents[a].x, adjacents[a].y].color = new Color(1, 1, 1, 0.5f);
                                CwallRens[adjacents[a].z, adjacents[a].x, adjacents[a].y].color = new Color(1, 1, 1, 0.5f);
                            }
                        }
                    }
                    if (scaffoldRens[adjacents[a].z, adjacents[a].x, adjacents[a].y] != null) {
                        if (!added) {
                            newlyOmitted.Add(adjacents[a]);
                            newlyOmittedColors.Add(scaffoldRens[adjacents[a].z, adjacents[a].x, adjacents[a].y].color);
                        }
                        added = true;
                        // Unlike the first pass, scaffold and job markers on neighbours are faded
                        // whatever the blueprint parent's state. Scaffolds go to alpha 0.5 and
                        // jobs to the lighter 0.3.
                        scaffoldRens[adjacents[a].z, adjacents[a].x, adjacents[a].y].color = new Color(1, 1, 1, 0.5f);
                    }
                    if (jobRens[adjacents[a].z, adjacents[a].x, adjacents[a].y] != null) {
                        if (!added) {
                            newlyOmitted.Add(adjacents[a]);
                            newlyOmittedColors.Add(jobRens[adjacents[a].z, adjacents[a].x, adjacents[a].y].color);
                        }
                        added = true;
                        jobRens[adjacents[a].z, adjacents[a].x, adjacents[a].y].color = new Color(1, 1, 1, 0.3f);
                    }
                    if (itemRens[adjacents[a].z, adjacents[a].x, adjacents[a].y] != null) {
                        if (!builderUI.OmissionExemptItems.Contains(itemID[adjacents[a].z, adjacents[a].x, adjacents[a].y])) {
                            if (!added) {
                                newlyOmitted.Add(adjacents[a]);
                                newlyOmittedColors.Add(itemRens[adjacents[a].z, adjacents[a].x, adjacents[a].y].color);
                            }
                            added = true;
                            if (itemRens[adjacents[a].z, adjacents[a].x, adjacents[a].y].color == Color.white) {
                                itemRens[adjacents[a].z, adjacents[a].x, adjacents[a].y].color = new Color(1, 1, 1, 0.5f);
                            }
                        }
                    }
                }
            }
        }
        // The parallel appends keep both lists index-aligned: for example, 2 cursor cells plus 5
        // new neighbours give 7 cells and 7 colours.
        cursorOmitted.AddRange(newlyOmitted);
        cursorOmittedColors.AddRange(newlyOmittedColors);
    }

    // Fading adjacent tiles

    public void fadeAdjacents(cord pos) {
        // Half-fades the cells around pos. The loop reads indices 0 to 5, so GetAllAdjacentCords
        // must return at least six entries. Tiles, their walls and items are faded only when they
        // are plain white, while scaffolds are always set to alpha 0.5.
        cord[] adjacents = GetAllAdjacentCords(pos);
        for (int i = 0; i < 6; i++) {
            if (!cellInRange(adjacents[i])) {
                continue;
            }
            if (tileRens[adjacents[i].z, adjacents[i].x, adjacents[i].y] != null && tileRens[adjacents[i].z, adjacents[i].x, adjacents[i].y].color == Color.white) {
                tileRens[adjacents[i].z, adjacents[i].x, adjacents[i].y].color = new Color(1, 1, 1, 0.5f);
                LwallRens[adjacents[i].z, adjacents[i].x, adjacents[i].y].color = new Color(1, 1, 1, 0.5f);
                RwallRens[adjacents[i].z, adjacents[i].x, adjacents[i].y].color = new Color(1, 1, 1, 0.5f);
                CwallRens[adjacents[i].z, adjacents[i].x, adjacents[i].y].color = new Color(1, 1, 1, 0.5f);
            }
            if (scaffoldRens[adjacents[i].z, adjacents[i].x, adjacents[i].y] != null) {
                scaffoldRens[adjacents[i].z, adjacents[i].x, adjacents[i].y].color = new Color(1, 1, 1, 0.5f);
            }
            if (jobRens[adjacents[i].z, adjacents[i].x, adjacents[i].y] != null) {
                // A job showing the salvage selector gets idleColor instead of a fade, so salvage
                // markers keep their own colour.
                if (jobRens[adjacents[i].z, adjacents[i].x, adjacents[i].y].sprite == salvageSelector) {
                    jobRens[adjacents[i].z, adjacents[i].x, adjacents[i].y].color = idleColor;
                } else {
                    jobRens[adjacents[i].z, adjacents[i].x, adjacents[i].y].color = new Color(1, 1, 1, 0.5f);
                }
            }
            if (itemRens[adjacents[i].z, adjacents[i].x, adjacents[i].y] != null && itemRens[adjacents[i].z, adjacents[i].x, adjacents[i].y].color == Color.white) {
                itemRens[adjacents[i].z, adjacents[i].x, adjacents[i].y].color = new Color(1, 1, 1, 0.5f);
            }
        }
    }

    // Unfading adjacent tiles

    public void unfadeAdjacents(cord pos) {
        // Undoes the fading around pos, but it sets fixed colours instead of restoring stored
        // ones: tiles, walls and items become white whatever colour they had before.
        cord[] adjacents = GetAllAdjacentCords(pos);
        for (int i = 0; i < 6; i++) {
            if (!cellInRange(adjacents[i])) {
                continue;
            }
            if (tileRens[adjacents[i].z, adjacents[i].x, adjacents[i].y] != null) {
                tileRens[adjacents[i].z, adjacents[i].x, adjacents[i].y].color = Color.white;
                LwallRens[adjacents[i].z, adjacents[i].x, adjacents[i].y].color = Color.white;
                RwallRens[adjacents[i].z, adjacents[i].x, adjacents[i].y].color = Color.white;
                CwallRens[adjacents[i].z, adjacents[i].x, adjacents[i].y].color = Color.white;
            }
            if (scaffoldRens[adjacents[i].z, adjacents[i].x, adjacents[i].y] != null) {
                // bypass is true only when the scaffold shows one of the sprites.scaffolding
                // sprites. Those return to full white, and any other sprite on that renderer gets
                // alpha 0.7.
                bool bypass = false;
                for (int c = 0; c < sprites.scaffolding.Length; c++) {
                    if (scaffoldRens[adjacents[i].z, adjacents[i].x, adjacents[i].y].sprite == sprites.scaffolding[c]) {
                        bypass = true;
                        break;
                    }
                }
                if (bypass) {
                    scaffoldRens[adjacents[i].z, adjacents[i].x, adjacents[i].y].color = Color.white;
                } else {
                    scaffoldRens[adjacents[i].z, adjacents[i].x, adjacents[i].y].color = new Color(1, 1, 1, 0.7f);
                }
            }
            if (jobRens[adjacents[i].z, adjacents[i].x, adjacents[i].y] != null) {
                if (jobRens[adjacents[i].z, adjacents[i].x, adjacents[i].y].sprite == salvageSelector) {
                    jobRens[adjacents[i].z, adjacents[i].x, adjacents[i].y].color = idleColor;
                } else {
                    jobRens[adjacents[i].z, adjacents[i].x, adjacents[i].y].color = Color.white;
                }
            }
            if (itemRens[adjacents[i].z, adjacents[i].x, adjacents[i].y] != null) {
                itemRens[adjacents[i].z, adjacents[i].x, adjacents[i].y].color = Color.white;
            }
        }
    }

    /// <summary>
    /// Hides a trader ship's sprite only while it is near its docking window. That means progress
    /// between 650 and 1050 inclusive, with its airlock level above p.z. For example, progress 700
    /// with the airlock one level above p.z goes on to the view test, while progress 1100 always
    /// un-hides.
    /// </summary>
    public void checkTraderOmitting(playerShipObject ship) {
        // shown?
        if (ship.progress > 1050 || ship.progress < 650 || ship.airlock.z <= p.z) {
            ship.Omit(false);
            return;
        }
        //check spots
        List<cord> omit = getViewBlockedCells(ship.airlock);
        // Any in-range cell on the line of sight with a cellID above zero is enough to hide the
        // ship. Out-of-range cells are ignored, so an empty or fully out-of-range list un-hides
        // it.
        for (int i = 0; i < omit.Count; i++) {
            if (cellInRange(omit[i])) {
                if (cellID[omit[i].z, omit[i].x, omit[i].y] > 0) {
                    ship.Omit(true);
                    return;
                }
            }
        }
        ship.Omit(false);
    }

    /// <summary>
    /// Same view test for the player's own ships, keyed by the dock stored in shipHandler for
    /// ship.id. Here only an exactly equal level skips the test, whereas the trader check also
    /// skips lower airlocks.
    /// </summary>
    public void checkPlayerShipOmitting(playerShipObject ship) {
        // in range?
        if (shipHandler.ships[ship.id].dock.z == p.z) {
            ship.Omit(false);
            return;
        }
        //check spots
        List<cord> omit = getViewBlockedCells(shipHandler.ships[ship.id].dock);
        for (int i = 0; i < omit.Count; i++) {
            if (cellInRange(omit[i])) {
                if (cellID[omit[i].z, omit[i].x, omit[i].y] > 0) {
                    ship.Omit(true);
                    return;
                }
            }
        }
        ship.Omit(false);
    }

    // Salvage Wall Ghost Line

    private void updateGhostLine(int d) {
        // Chooses the wall-ghost sprite from the drag direction. Directions 0 and 2 use the
        // right-facing variant (tilesheet column 2 when placingType is 4), and the other
        // directions use the left-facing one (column 1).
        Sprite wallSprite = null;
        if (d == 0 || d == 2) {
            if (placingType == 4) {
                wallSprite = sprites.tilesheet[placingNumber][2];
            } else {
                wallSprite = salvageWallSelectorRIGHT;
            }
        } else {
            if (placingType == 4) {
                wallSprite = sprites.tilesheet[placingNumber][1];
            } else {
                wallSprite = salvageWallSelectorLEFT;
            }
        }
        // count is taken before the loop, so ghost cells instantiated inside it are appended past
        // count and are not visited as wall ghosts in this pass.
        int count = ghostCells.Count;
        for (int i = 0; i < count; i++) {
            if (ghostCells[i].gameObject.activeSelf) {
                ghostCells[i].sprite = wallSprite;
                // Preview tile placement
                if (placingType == 4) {
                    int id = -1;
                    for (int index = 0; index < ghostCells.Count; index++) {
                        if (!ghostCells[index].gameObject.activeSelf) {
                            id = index;
                            break;
                        }
                    }
                    if (id == -1) {
                        GameObject newObj = Instantiate(ghostCell, transform);
                        ghostCells.Add(newObj.GetComponent<SpriteRenderer>());
                        id = ghostCells.Count - 1;
                    }

                    ghostCells[id].sprite = sprites.tilesheet[placingNumber][3];
                    ghostCells[id].color = Color.white;
                    ghostCells[id].transform.position = ghostCells[i].transform.position;
                    ghostCells[id].gameObject.SetActive(true);
                }
            }
        }
    }

    // Snapping cursor to wall direction

    private cord getClosestLineTo(cord pos1, cord pos2) {
        // Snaps pos2 onto the straight line through pos1 along the axis with the larger
        // difference, and puts it on pos1's level. A tie goes to the x axis. For example, pos1
        // (2,3) and pos2 (7,5) give xdif 5 and ydif 2, so the result is (7,3) at pos1.z.
        int xdif = Mathf.Abs(pos1.x - pos2.x);
        int ydif = Mathf.Abs(pos1.y - pos2.y);
        if (xdif < ydif) {
            pos2 = new cord(pos1.x, pos2.y, pos1.z);
        } else if (ydif <= xdif) {
            pos2 = new cord(pos2.x, pos1.y, pos1.z);
        }
        return pos2;
    }

    // Drag Selection

    private List<cord> getCellsBetweenPoints(cord pos1, cord pos2) {
        // check direction for walls
        if (placingType == 4 || placingType == 5 || placingType == 6 || placingType == 7) {
            // Wall and channel types (4 to 7) are restricted to one straight line. The direction
            // of that snapped line is kept in wallDragDirection for updateGhostLine.
            pos2 = getClosestLineTo(pos1, pos2);
            wallDragDirection = cord.direction(pos1, pos2);
        }

        // Returns every cell in the box spanned by pos1 and the clamped pos2, with pos1 as the
        // origin corner. For example, a drag of +2 in x, -1 in y and 0 in z yields 3 × 2 × 1 = 6
        // cells.
        List<cord> ghostCellPositions = new List<cord>();

        // The differences are taken before clamping, so the level rule further down sees the raw
        // drag distance.
        int xdif = pos2.x - pos1.x;
        int ydif = pos2.y - pos1.y;
        int zdif = pos2.z - pos1.z;

        if (xdif > 0) { // x increase
            // x and y are each limited to 10 cells from pos1: a drag of +14 in x becomes +10,
            // while +10 itself is left unchanged.
            if (xdif > 9) {
                pos2 = new cord(pos1.x + 10, pos2.y, pos2.z);
            }
        } else if (xdif < 0) { // x decrease
            if (xdif < -9) {
                pos2 = new cord(pos1.x + -10, pos2.y, pos2.z);
            }
        }
        if (ydif > 0) { // y increase
            if (ydif > 9) {
                pos2 = new cord(pos2.x, pos1.y + 10, pos2.z);
            }
        } else if (ydif < 0) { // y decrease
            if (ydif < -9) {
                pos2 = new cord(pos2.x, pos1.y + -10, pos2.z);
            }
        }

        // special interactions up/down stairs
        if ((Mathf.Abs(xdif) + Mathf.Abs(ydif)) > 10) {
            if (zdif < 0) {
                // z decrease
                if (zdif < -5) {
                    pos2 = new cord(pos2.x, pos2.y, pos1.z + -6);
                }
            } else if (zdif > 0) {
                // z increase
                if (zdif > 5) {
                    pos2 = new cord(pos2.x, pos2.y, pos1.z + 6);
                }
            }
        }

        // Each x step adds its row cell, then each y offset with all z offsets under it, then the
        // z offsets at y 0. In this way every cell of the box is added exactly once.
        if (pos2.x > pos1.x) {
            for (int x = 0; x < pos2.x - pos1.x + 1; x++) {
                cord pos = new cord(pos1, x, 0, 0);
                ghostCellPositions.Add(pos);
                if (pos2.y > pos1.y) {
                    for (int y = 1; y < pos2.y - pos1.y + 1; y++) {
                        ghostCellPositions.Add(new cord(pos, 0, y, 0));
                        if (pos2.z > pos1.z) {
                            for (int z = 1; z < pos2.z - pos1.z + 1; z++) {
                                ghostCellPositions.Add(new cord(pos, 0, y, z));
                            }
                        } else {
                            for (int z = -1; z > pos2.z - pos1.z - 1; z--) {
                                ghostCellPositions.Add(new cord(pos, 0, y, z));
                            }
                        }
                    }
                } else {
                    // When the y or z difference is zero these descending loops start at -1
                    // against a bound of -1 and run zero times, so no extra offsets appear.
                    for (int y = -1; y > pos2.y - pos1.y - 1; y--) {
                        ghostCellPositions.Add(new cord(pos, 0, y, 0));
                        if (pos2.z > pos1.z) {
                            for (int z = 1; z < pos2.z - pos1.z + 1; z++) {
                                ghostCellPositions.Add(new cord(pos, 0, y, z));
                            }
                        } else {
                            for (int z = -1; z > pos2.z - pos1.z - 1; z--) {
                                ghostCellPositions.Add(new cord(pos, 0, y, z));
                            }
                        }
                    }
                }
                if (pos2.z > pos1.z) {
                    for (int z = 1; z < pos2.z - pos1.z + 1; z++) {
                        ghostCellPositions.Add(new cord(pos, 0, 0, z));
                    }
                } else {
                    for (int z = -1; z > pos2.z - pos1.z - 1; z--) {
                        ghostCellPositions.Add(new cord(pos, 0, 0, z));
                    }
                }
            }
        } else {
            // This branch also covers pos2.x equal to pos1.x: the loop then runs once, with x 0,
            // so a one-cell drag returns just pos1.
            for (int x = 0; x > pos2.x - pos1.x - 1; x--) {
                cord pos = new cord(pos1, x, 0, 0);
                ghostCellPositions.Add(pos);
                if (pos2.y > pos1.y) {
                    for (int y = 1; y < pos2.y - pos1.y + 1; y++) {
                        ghostCellPositions.Add(new cord(pos, 0, y, 0));
                        if (pos2.z > pos1.z) {
                            for (int z = 1; z < pos2.z - pos1.z + 1; z++) {
                                ghostCellPositions.Add(new cord(pos, 0, y, z));
                            }
                        } else {
                            for (int z = -1; z > pos2.z - pos1.z - 1; z--) {
                                ghostCellPositions.Add(new cord(pos, 0, y, z));
                            }
                        }
                    }
                } else {
                    for (int y = -1; y > pos2.y - pos1.y - 1; y--) {
                        ghostCellPositions.Add(new cord(pos, 0, y, 0));
                        if (pos2.z > pos1.z) {
                            for (int z = 1; z < pos2.z - pos1.z + 1; z++) {
                                ghostCellPositions.Add(new cord(pos, 0, y, z));
                            }
                        } else {
                            for (int z = -1; z > pos2.z - pos1.z - 1; z--) {
                                ghostCellPositions.Add(new cord(pos, 0, y, z));
                            }
                        }
                    }
                }
                if (pos2.z > pos1.z) {
                    for (int z = 1; z < pos2.z - pos1.z + 1; z++) {
                        ghostCellPositions.Add(new cord(pos, 0, 0, z));
                    }
                } else {
                    for (int z = -1; z > pos2.z - pos1.z - 1; z--) {
                        ghostCellPositions.Add(new cord(pos, 0, 0, z));
                    }
                }
            }
        }
        // decide which end of wall to disclude from placement
        if (placingType == 4 || placingType == 5) {
            if (pos2.y > pos1.y || pos2.x > pos1.x) {
                ghostCellPositions.Remove(pos1);
            } else if (pos2.y < pos1.y || pos2.x < pos1.x) {
                ghostCellPositions.Remove(pos2);
            } else {
                ghostCellPositions.Remove(pos1);
            }
        }
        return ghostCellPositions;
    }

    // Ghost Placement

    private void placeGhostCells(List<cord> pos) {
        // Places one ghost per cell; placeGhostCell skips out-of-range cells. For type 6 the ghost
        // line then runs through the channel node positions in list order, and for any other type
        // it is hidden.
        for (int i = 0; i < pos.Count; i++) {
            placeGhostCell(pos[i]);
        }

        if (placingType == 6) {
            ghostLine.positionCount = pos.Count;
            for (int i = 0; i < pos.Count; i++) {
                ghostLine.SetPosition(i, getChannelNodePosition(pos[i], placingNumber));
            }
            ghostLine.startColor = Color.white;
            ghostLine.endColor = Color.white;
            ghostLine.gameObject.SetActive(true);
        } else {
            if (ghostLine.gameObject.activeSelf) {
                ghostLine.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// True if any group in builderUI.channelFurniture contains num. It is false when no group
    /// does, including when there are no groups.
    /// </summary>
    public static bool IsChannelFurniture(int num) {
        bool found = false;
        for (int i = 0; i < builderUI.channelFurniture.Count; i++) {
            if (builderUI.channelFurniture[i].Contains(num)) {
                return true;
            }
        }
        return found;
    }
    /// <summary>
    /// Same search over builderUI.channelTile groups.
    /// </summary>
    public static bool IsChannelTile(int num) {
        bool found = false;
        for (int i = 0; i < builderUI.channelTile.Count; i++) {
            if (builderUI.channelTile[i].Contains(num)) {
                return true;
            }
        }
        return found;
    }

    /// <summary>
    /// Shows one pooled ghost at pos. The search has no break, so it takes the last inactive
    /// renderer in the pool, and only when every renderer is active does it instantiate a new one.
    /// </summary>
    private void placeGhostCell(cord pos) {
        if (!cellInRange(pos)) {
            return;
        }
        int id = -1;
        for (int index = 0; index < ghostCells.Count; index++) {
            if (!ghostCells[index].gameObject.activeSelf) {
                id = index;
            }
        }
        if (id == -1) {
            GameObject newObj = Instantiate(ghostCell, transform);
            ghostCells.Add(newObj.GetComponent<SpriteRenderer>());
            id = ghostCells.Count - 1;
        }
        Vector3 cellPos = getCellPosition(pos);
        // Offsets the ghost's z slightly so that it does not share depth with the cell it marks.
        cellPos.z -= 0.01f;
        // task type
        if (placingType == 0) {
            ghostCells[id].color = new Color(1, 1, 1, 0.5f);
        } else if (placingType == 1) {
            ghostCells[id].color = new Color(1, 1, 1, 0.5f);
        } else if (placingType == 2) {
            ghostCells[id].color = Color.yellow;
        } else if (placingType == 3) {
            ghostCells[id].color = Color.red;
        } else if (placingType == 4) {
            ghostCells[id].color = new Color(1, 1, 1, 0.5f);
        } else if (placingType == 5) {
            ghostCells[id].color = Color.yellow;
        } else if (placingType == 6) {
            // Channel types 6 and 7 sit at the channel node position for placingNumber, moved by a
            // larger 0.1 in z. Type 6 shows the utility node sprite and type 7 shows the first
            // channel icon in red.
            ghostCells[id].color = Color.white;
            ghostCells[id].sprite = utilityNodeSprite;
            cellPos = getChannelNodePosition(pos, placingNumber);
            cellPos.z -= 0.1f;
        } else if (placingType == 7) {
            ghostCells[id].color = Color.red;
            ghostCells[id].sprite = sprites.channelIcons[0];
            cellPos = getChannelNodePosition(pos, placingNumber);
            cellPos.z -= 0.1f;
        } else if (placingType == 8) {
            ghostCells[id].color = Color.blue;
        }
        // Types 4 and 5 keep whatever sprite the pooled renderer had; updateGhostLine sets their
        // wall sprites afterwards. A placingType outside 0 to 8 also keeps the renderer's previous
        // colour.
        if (placingType != 4 && placingType != 5 && placingType != 6 && placingType != 7) {
            ghostCells[id].sprite = highlighterRen.sprite;
        }

        ghostCells[id].gameObject.transform.position = cellPos;
        ghostCells[id].gameObject.SetActive(true);
    }

    // Update Ghost Placements

    private void updateGhostCells() {
        // Re-skins the active ghosts for type 1 with the current highlighter sprite at half alpha,
        // and for wall types 4 and 5 redraws them by the stored drag direction. Other types are
        // left unchanged.
        if (placingType == 1) {
            for (int i = 0; i < ghostCells.Count; i++) {
                if (ghostCells[i].gameObject.activeSelf) {
                    ghostCells[i].sprite = highlighterRen.sprite;
                    ghostCells[i].color = new Color(1, 1, 1, 0.5f);
                }
            }
        } else if (placingType == 4 || placingType == 5) {
            updateGhostLine(wallDragDirection);
        }

    }

    /// <summary>
    /// Also clears allDraggedTiles. Ghost renderers are only deactivated, not destroyed, so later
    /// placements reuse them.
    /// </summary>
    private void hideGhostCells() {
        allDraggedTiles.Clear();
        for (int i = 0; i < ghostCells.Count; i++) {
            ghostCells[i].gameObject.SetActive(false);
        }
        ghostLine.gameObject.SetActive(false);
    }

    // Building construction commissions

    public void CommissionWallChange(int num1, int num2, int num3, int id, int rot) {
        // Writes wall ID id between cell (num1, num2, num3) and its neighbour in direction rot.
        // Arrays are indexed [z, x, y], and id 0 acts as removal.
        cord pos1 = new cord(num1, num2, num3);
        // A removal is abandoned if either cell's ID is 0, so nothing is written and no rooms are
        // merged.
        if (id == 0 && getCellID(pos1) == 0) {
            return;
        }
        cord[] pos2 = new cord[2] { pos1, default(cord) };
        // set wall ids
        if (rot == 0) {
            pos2[1] = new cord(num1 - 1, num2, num3);
            if (id == 0 && getCellID(pos2[1]) == 0) {
                return;
            }
            // The ID is written into the same index that the sprites are refreshed from, so the
            // change shows at once.
            LwallID[num3, num1 - 1, num2] = id;
            CwallID[num3, num1 - 1, num2] = id;
            CwallID[num3, num1 - 1, num2 - 1] = id;
            setDynamicTileSprite(num1 - 1, num2, num3, true);
            setDynamicTileSprite(num1 - 1, num2 - 1, num3, true);
        } else if (rot == 1) {
            pos2[1] = new cord(num1, num2 + 1, num3);
            if (id == 0 && getCellID(pos2[1]) == 0) {
                return;
            }
            RwallID[num3, num1, num2] = id;
            CwallID[num3, num1, num2] = id;
            CwallID[num3, num1 - 1, num2] = id;
            setDynamicTileSprite(num1, num2, num3, true);
            setDynamicTileSprite(num1 - 1, num2, num3, true);
        } else if (rot == 2) {
            pos2[1] = new cord(num1 + 1, num2, num3);
            if (id == 0 && getCellID(pos2[1]) == 0) {
                return;
            }
            LwallID[num3, num1, num2] = id;
            CwallID[num3, num1, num2] = id;
            CwallID[num3, num1, num2 - 1] = id;
            setDynamicTileSprite(num1, num2, num3, true);
            setDynamicTileSprite(num1, num2 - 1, num3, true);
        } else if (rot == 3) {
            pos2[1] = new cord(num1, num2 - 1, num3);
            if (id == 0 && getCellID(pos2[1]) == 0) {
                return;
            }
            RwallID[num3, num1, num2 - 1] = id;
            CwallID[num3, num1, num2 - 1] = id;
            CwallID[num3, num1 - 1, num2 - 1] = id;
            setDynamicTileSprite(num1, num2 - 1, num3, true);
            setDynamicTileSprite(num1 - 1, num2 - 1, num3, true);
        }
        // A non-zero wall splits the room and area along the pair of cells. Removal merges the
        // room IDs, and then the area IDs, of the two cells.
        if (id != 0) {
            splitRoom(pos2);
            splitArea(pos2);
        } else {
            mergeRooms(roomID[pos2[0].z, pos2[0].x, pos2[0].y], roomID[pos2[1].z, pos2[1].x, pos2[1].y]);
            mergeAreas(areaID[pos2[0].z, pos2[0].x, pos2[0].y], areaID[pos2[1].z, pos2[1].x, pos2[1].y]);
        }
    }

    /// <summary>
    /// Drops airlocks whose current item is no longer an airlock entrance, and does nothing while
    /// blueprinting.
    /// </summary>
    public static void checkAirlocks() {
        if (isBlueprinting()) {
            return;
        }
        for (int i = 0; i < airlocks.Count; i++) {
            if (!builderUI.airlockEntrancefurniture.Contains(getItemID(airlocks[i]))) {
                airlocks.Remove(airlocks[i]);
                // Stepping i back after a removal keeps the entry that shifted into slot i from
                // being skipped.
                i--;
            }
        }
    }

    /// <summary>
    /// Changes to the blueprint item and tile lists are ignored while jobTasking is set.
    /// </summary>
    public void addItemToBlueprints(int num) {
        if (jobTasking) { return; }
        blueprintItems.Add(num);
    }

    public void removeItemFromBlueprints(int num) {
        if (jobTasking) { return; }
        blueprintItems.Remove(num);
    }

    public void addTileToBlueprints(int num) {
        if (jobTasking) { return; }
        blueprintTiles.Add(num);
    }

    public void removeTileFromBlueprints(int num) {
        if (jobTasking) { return; }
        blueprintTiles.Remove(num);
    }
}

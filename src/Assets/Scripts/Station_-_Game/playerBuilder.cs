/*
 * Runs the station's per-item production and the utility overlay for a partial player-building
 * class. Productive items either tick on their own through the productiveItem coroutine or run on
 * demand via interactiveProduction. Both routes end in productionCycle, which runs all of its
 * checks first and only then moves channel amounts, credits, inventory, shield power and room
 * oxygen. Utility drawing is a rebuild-then-render pair: drawUtilityLine turns each channel
 * network into cord paths and node lists, and updateUtilityLine shows them with pooled
 * LineRenderers and SpriteRenderers. Coroutines that restart themselves drive turret cooldown,
 * hyperdrive charging, a one-second production readout and a simulated tick for previously built
 * stations.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;

public partial class playerBuilder : MonoBehaviour {
    /// <summary>
    /// Picks the first large turret that is ready and whose channel 2 network at its cell holds at
    /// least 10. It spends those 10 at once, starts the cooldown coroutine that fires the laser,
    /// and animates the turret. When no turret qualifies it returns false and changes nothing, so
    /// the caller can tell whether a shot went out.
    /// </summary>
    public bool fireTurret(Vector3 pos) {
        // -1 marks that no turret has been chosen yet.
        int turretID = -1;

        for(int i = 0; i < largeTurret.Count; i++)
        {
            if (largeTurretReady[i])
            {
                // The last index of channelID picks the channel, here 2, and gives the network
                // index at that cell; channelAmount[2] is indexed by that network.
                if (channelAmount[2][channelID[largeTurret[i].z, largeTurret[i].x, largeTurret[i].y, 2]] >= 10)
                {
                    turretID = i;
                    break;
                }
            }
        }
        if (turretID != -1) {
            // StartCoroutine runs the cooldown up to its first yield, so the ready flag is cleared
            // right away. A second call in the same frame skips this turret even though the laser
            // itself appears 0.2 seconds later.
            StartCoroutine(cooldownTurret(turretID, pos));
            channelAmount[2][channelID[largeTurret[turretID].z, largeTurret[turretID].x, largeTurret[turretID].y, 2]] -= 10;
            animateItem(largeTurret[turretID].x, largeTurret[turretID].y, largeTurret[turretID].z);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Runs one production step for the item at pos, using its position in productiveItem as the
    /// row into builderUI's parallel tables. The first half only decides willwork: a failed check
    /// clears the flag but the remaining checks still run, so their order does not change the
    /// outcome. Only when every check passes does the second half apply the row's channel, credit,
    /// resource, shield and oxygen outputs.
    /// </summary>
    void productionCycle(cord pos) {
        if (builderUI.productiveItem.Contains(itemID[pos.z, pos.x, pos.y]))
        {
            int ID = itemID[pos.z, pos.x, pos.y];
            int index = builderUI.productiveItem.IndexOf(ID);
            bool willwork = true;
            // Item 107 also needs free storage, since a successful cycle adds one unit of resource
            // 20 below.
            if(ID == 107)
            {
                if (inventory.maxStorage == inventory.storage)
                {
                    willwork = false;
                }
            }
            // Shield producers stall once the shield is full.
            if (builderUI.shieldpowerOutput[index] > 0)
            {
                if (shieldPower >= shieldPowerMax)
                {
                    willwork = false;
                }
            }
            // A negative oxygen output is a draw on the room's air. The item must stand in a room
            // (roomID above 0) holding at least that much oxygen; for example, an output of -5
            // needs 5 or more.
            if (builderUI.oxygenOutput[index] < 0)
            {
                if (roomID[pos.z, pos.x, pos.y] > 0)
                {
                    if (roomOxygen[roomID[pos.z, pos.x, pos.y]] < Mathf.Abs(builderUI.oxygenOutput[index]))
                    {
                        willwork = false;
                    }
                }
                else
                {
                    willwork = false;
                }
            }
            else if(builderUI.oxygenOutput[index] > 0)
            {
                // A positive output only works inside a room that is not breached and still below
                // its capacity of 100 per room cell; outside any room it stalls.
                bool isinairlock = false;
                int id = roomID[pos.z, pos.x, pos.y];
                // Checking rooms.Count > id comes before the rooms lookup that reads the capacity.
                if (id > 0 && rooms.Count > id && roomOxygen[id] < (rooms[id].Count * 100) && !roomIsBreached[id])
                {
                    isinairlock = true;
                }
                if (!isinairlock)
                {
                    willwork = false;
                }
            }
            // resourceConsumption holds the affected resource index, with -1 meaning none, and
            // resourceOutput is the signed change applied to it. For example, 3 in stock plus an
            // output of -4 would go below zero, so the cycle stalls.
            if(builderUI.resourceConsumption[index] != -1)
            {
                if (inventory.inv[builderUI.resourceConsumption[index]] + builderUI.resourceOutput[index] < 0)
                {
                    willwork = false;
                }
            }
            // Any row whose resourceOutput is not -1 stalls when storage is full or while
            // startingBlueprint is set.
            if(builderUI.resourceOutput[index] != -1)
            {
                if(inventory.storage >= inventory.maxStorage)
                {
                    willwork = false;
                }
                if (startingBlueprint)
                {
                    willwork = false;
                }
            }
            // A negative credit output is a cost that current credits must cover.
            if (builderUI.creditOutput[index] < 0) {
                if (builderUI.credits < Mathf.Abs(builderUI.creditOutput[index]))
                {
                    willwork = false;
                }
            }
            // Rock crushers need room for 9 more units of storage plus one crushable mineral in
            // stock. With maxStorage 500 they already stall at storage 491, since 491 + 9 >= 500.
            if (builderUI.rockCrusherFurniture.Contains(ID))
            {
                if (inventory.storage +9 >= inventory.maxStorage)
                {
                    willwork = false;
                }
                else
                {
                    bool hasMineral = false;
                    for (int i = 0; i < inventory.crushableMinerals.Count; i++)
                    {
                        // A mineral counts only when its resource group is 0 and at least one unit
                        // is held; the same test picks the mineral when the crush is applied
                        // below.
                        if (inventory.resGroups[inventory.crushableMinerals[i]] == 0 && inventory.inv[inventory.crushableMinerals[i]] > 0)
                        {
                            hasMineral = true;
                            break;
                        }
                    }
                    if (!hasMineral)
                    {
                        willwork = false;
                    }
                }
            }
            // Channel 0 is skipped here and in all channel loops below. A producer needs a
            // connected network (channelID not 0) with room for its whole output; for example,
            // amount 95, output 10 and max 100 stalls. A consumer needs a connected network
            // holding at least what it draws.
            for (int i = 1; i < channels.Length; i++)
            {
                if (builderUI.channelOutput[i][index] > 0)
                {
                    if (channelID[pos.z, pos.x, pos.y, i] == 0)
                    {
                        willwork = false;
                    }
                    else if ((channelAmount[i][channelID[pos.z, pos.x, pos.y, i]] + builderUI.channelOutput[i][index]) > channelMax[i][channelID[pos.z, pos.x, pos.y, i]])
                    {
                        willwork = false;
                    }
                }
                else if (builderUI.channelOutput[i][index] < 0)
                {
                    if (channelID[pos.z, pos.x, pos.y, i] > 0)
                    {
                        if ((channelAmount[i][channelID[pos.z, pos.x, pos.y, i]]) < Mathf.Abs(builderUI.channelOutput[i][index]))
                        {
                            willwork = false;
                        }
                    }
                    else
                    {
                        willwork = false;
                    }

                }
            }

            // Effects are applied only after every check has run, so a failed check never leaves a
            // half-applied cycle.
            if (willwork)
            {
                if (builderUI.rockCrusherFurniture.Contains(ID))
                {
                    // Only the first qualifying mineral is crushed: its recipe is added to the
                    // inventory and one unit of the mineral is removed.
                    for (int i = 0; i < inventory.crushableMinerals.Count; i++)
                    {
                        if (inventory.resGroups[inventory.crushableMinerals[i]] == 0 && inventory.inv[inventory.crushableMinerals[i]] > 0)
                        {
                            inventory.addResources(inventory.recipes[inventory.crushableMinerals[i]]);
                            inventory.editItem(inventory.crushableMinerals[i], -1, false);
                            break;
                        }
                    }
                }
                // Item 71 additionally calls spawnPoops with the item's rotation and 5.
                if (ID == 71)
                {
                    spawnPoops(pos, itemRotation[pos.z, pos.x, pos.y], 5);
                }
                if (ID == 107)
                {
                    inventory.editItem(20, 1, false);
                }
                

                // Each nonzero channel output is added to the cell's network and tallied as
                // production or consumption in the achievement stats. The network is then clamped
                // to its max.
                for (int i = 1; i < channels.Length; i++)
                {
                    if (builderUI.channelOutput[i][index] != 0)
                    {
                        channelAmount[i][channelID[pos.z, pos.x, pos.y, i]] += builderUI.channelOutput[i][index];
                        if(builderUI.channelOutput[i][index] > 0)
                        {
                            achievements.stats.channelProcure[i] += builderUI.channelOutput[i][index];
                        }
                        if (builderUI.channelOutput[i][index] < 0)
                        {
                            achievements.stats.channelConsume[i] += -1* builderUI.channelOutput[i][index];
                        }
                        if (channelAmount[i][channelID[pos.z, pos.x, pos.y, i]] > channelMax[i][channelID[pos.z, pos.x, pos.y, i]])
                        {
                            channelAmount[i][channelID[pos.z, pos.x, pos.y, i]] = channelMax[i][channelID[pos.z, pos.x, pos.y, i]];
                        }
                    }
                }
                // Credits change by the signed output, and the credit display is refreshed.
                if(builderUI.creditOutput[index] != 0)
                {
                    builderUI.credits += builderUI.creditOutput[index];
                    builderUI.self.updateCredits();
                }
                // The resource change uses the same signed resourceOutput that the check phase
                // tested against stock.
                if (builderUI.resourceConsumption[index] != -1)
                {
                    inventory.editItem(builderUI.resourceConsumption[index], builderUI.resourceOutput[index], false);
                }
                // Shield power moves by the signed output and is clamped to the range 0 to
                // shieldPowerMax. The first tutorial trigger fires only for a positive output, the
                // second for any change.
                if (builderUI.shieldpowerOutput[index] != 0)
                {
                    if (builderUI.shieldpowerOutput[index] > 0)
                    {
                        tutorial.triggerNode(104, 105);
                    }
                    shieldPower += builderUI.shieldpowerOutput[index];
                    tutorial.triggerNode(651, 652);
                    if (shieldPower >= shieldPowerMax)
                    {
                        shieldPower = shieldPowerMax;
                    }
                    if(shieldPower < 0)
                    {
                        shieldPower = 0;
                    }
                }
                if (builderUI.oxygenOutput[index] != 0)
                {
                    // Consumption lowers the room's oxygen, and the following clamp keeps it at or
                    // below 100 per room cell.
                    if (builderUI.oxygenOutput[index] < 0)
                    {
                        roomOxygen[roomID[pos.z, pos.x, pos.y]] += builderUI.oxygenOutput[index];
                        if (roomOxygen[roomID[pos.z, pos.x, pos.y]] > (rooms[roomID[pos.z, pos.x, pos.y]].Count * 100))
                        {
                            roomOxygen[roomID[pos.z, pos.x, pos.y]] = (rooms[roomID[pos.z, pos.x, pos.y]].Count * 100);
                        }
                    }
                    else if(builderUI.oxygenOutput[index] > 0)
                    {
                        // Production repeats the room test from the check phase. When it holds,
                        // the output is added both to the room and to the station-wide
                        // oxygenProduction tally.
                        bool isinairlock = false;
                        if (roomID[pos.z, pos.x, pos.y] > 0 && roomOxygen[roomID[pos.z, pos.x, pos.y]] < (rooms[roomID[pos.z, pos.x, pos.y]].Count * 100) && !roomIsBreached[roomID[pos.z, pos.x, pos.y]])
                        {
                            isinairlock = true;
                        }
                        if (isinairlock)
                        {
                            roomOxygen[roomID[pos.z, pos.x, pos.y]] += builderUI.oxygenOutput[index];
                            self.oxygenProduction += builderUI.oxygenOutput[index];
                        }
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Runs one production step on demand, and only for items whose output type is 1; continuous
    /// items of type 0 are ticked by the productiveItem coroutine instead.
    /// </summary>
    public void interactiveProduction(cord pos)
    {
        if (builderUI.productiveItem.Contains(itemID[pos.z, pos.x, pos.y]))
        {
            int itemID_ = itemID[pos.z, pos.x, pos.y];
            int itemIndex_ = builderUI.productiveItem.IndexOf(itemID_);

            if (builderUI.outputType[itemIndex_] == 1) // Interactive type
            {
                productionCycle(pos);
            }
         
        }
    }

    /// <summary>
    /// Continuous production loop for the cell at pos. It registers pos in producingItems, waits
    /// the item's outputRate, runs a cycle if the same item is still there, then starts a fresh
    /// copy of itself. The loop ends, and pos is deregistered, once the cell no longer holds a
    /// productive item or the item is not continuous.
    /// </summary>
    IEnumerator productiveItem(cord pos)
    {
        if (builderUI.productiveItem.Contains(itemID[pos.z, pos.x, pos.y]))
        {
            // The Contains check keeps pos from being listed twice across restarts.
            if (!producingItems.Contains(pos))
            {
                producingItems.Add(pos);
            }
            int ID = itemID[pos.z, pos.x, pos.y];
            float timeModifier = 1f;
            // For item 76 during a campaign at flag 300 or above, the wait is divided by 0.9; for
            // example, an outputRate of 9 becomes a 10 second wait.
            if (ID == 76 && Campaign.doingCampaign && Campaign.Flag >= 300)
            {
                timeModifier = 0.9f;
            }
            int index = builderUI.productiveItem.IndexOf(ID);
            if (builderUI.outputType[index] == 0) // Continuous type
            {
                yield return new WaitForSeconds(builderUI.outputRate[index] / timeModifier);
                // The item may have been replaced during the wait, so only the same ID gets its
                // cycle. The restart below re-evaluates whatever item is now in the cell.
                if (ID == itemID[pos.z, pos.x, pos.y])
                {
                    productionCycle(pos);
                }
                StartCoroutine(productiveItem(pos));
            }
            else
            {
                producingItems.Remove(pos);
            }
            
        }
        else
        {
            producingItems.Remove(pos);
        }
        
    }
    /// <summary>
    /// Holds a turret out of use for 0.6 seconds per shot. The laser from the turret's cell to pos
    /// appears after 0.2 seconds, and the turret is ready again 0.4 seconds after that.
    /// </summary>
    IEnumerator cooldownTurret(int id, Vector3 pos) {
        largeTurretReady[id] = false;
        yield return new WaitForSeconds(0.2f);
        builderUI.self.spawnLargeLaser(getCellPosition(largeTurret[id]), pos);
        yield return new WaitForSeconds(0.4f);
        largeTurretReady[id] = true;
    }

    /// <summary>
    /// Turns a cell into the world point where channel num's line runs, so several channels through
    /// one cell are drawn side by side. x shifts by 0.3 (1.5 / 5) per slot. The channel being
    /// placed gets num -1 and no shift; other channels are spread around the middle of channelID's
    /// channel dimension. For example, with that dimension 4 long, channel 3 gives -1 - 2 + 3 = 0
    /// and shifts x by 0.3.
    /// </summary>
    Vector3 getChannelNodePosition(cord pos, int num) {
        Vector3 newpos = getCellPosition(pos);
        if (placingNumber == num) {
            num = -1;
        } else {
            int newnum = -1 - (int)(channelID.GetLength(3) / 2) + num;
            num = newnum;
        }
        // Cells holding offset utility items or offset tiles raise the point by half a unit.
        if (builderUI.offsetUtilityItems.Contains(itemID[pos.z, pos.x, pos.y]) || builderUI.offsetUtilityTiles.Contains(cellID[pos.z, pos.x, pos.y])) {
            newpos.y += 0.5f;
        }
        float offSet = (float)1.5f / (float)5;
        newpos.x += offSet * (num + 1) ;
        // Every point shares the same -5 shift in z.
        newpos.z -= 5.0f;
        return newpos;
    }
    /// <summary>
    /// Clears the cached paths and nodes for every channel from 1 up; renderers keep their state
    /// until the next update.
    /// </summary>
    public void wipeUtilityLines() {
        for(int i = 1; i < channels.Length; i++)
        {
            channelUtilityPaths[i].Clear();
            channelUtilityNodes[i].Clear();
        }
    }
    /// <summary>
    /// Full refresh. While utilities are shown, it rebuilds the cached paths for the channels in
    /// view: all channels when placingNumber is 0, otherwise only that one. It then always redraws
    /// through updateUtilityLines, which hides everything first.
    /// </summary>
    public void drawUtilityLines() {
        hideChannels();
        if (showingUtilities) {
            for (int i = 1; i < channels.Length; i++)
            {
                if (placingNumber == 0 || placingNumber == i)
                {
                    drawUtilityLine(i);
                }
            }
            showChannels();
        }
        updateUtilityLines();
    }
    /// <summary>
    /// Deactivates every pooled line and node so they can be reused; nothing is destroyed.
    /// </summary>
    public void hideUtilityLines() {
        
        for (int i = 0; i < lineRens.Count; i++) {
            lineRens[i].gameObject.SetActive(false);
        }
        for(int i = 0; i < lineNodes.Count; i++)
        {
            lineNodes[i].gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Rebuilds the per-channel lists of pending channel build and removal jobs from meeple's job
    /// list, using each job's newCell as the channel index.
    /// </summary>
    void drawUtilityWorkNodes() {
        for(int i = 0; i < channelUtilityJobNodes.Length; i++)
        {
            channelUtilityJobNodes[i].Clear();
            channelUtilityRemoveNodes[i].Clear();
        }
        var jobs = meeple.getJobs(2);
        for (int i = 0; i < jobs.Count; i++) {
            if (jobs[i].newCellType == (int)jobTypes.CHANNEL) {
                channelUtilityJobNodes[jobs[i].newCell].Add(jobs[i].pos);

            }
            else if (jobs[i].newCellType == (int)jobTypes.CHANNELREMOVE) {
                channelUtilityRemoveNodes[jobs[i].newCell].Add(jobs[i].pos);
            }
        }
    }
    /// <summary>
    /// Converts each network of channel num into polylines, walking outward from the network's
    /// first cord. Each unvisited path end takes its first network neighbour outside adjacency
    /// indexes 4 and 5 as its next point. Every further neighbour, and any neighbour at index 4 or
    /// 5, starts a new two-point path. The walk stops after a pass in which no unvisited end has a
    /// neighbour in the network.
    /// </summary>
    void drawUtilityLine(int num) {
        List<List<cord>> pairings = new List<List<cord>>();
        List<cord> nodes = new List<cord>();
        for (int i = 1; i < channels[num].Count; i++) {
            // Empty networks are skipped, and network 0 is never drawn because the loop starts at
            // 1.
            if(channels[num][i].Count < 1)
            {
                continue;
            }
            List<cord> utilitiesDone = new List<cord>();
            List<List<cord>> paths = new List<List<cord>>();
            paths.Add(new List<cord>());
            paths[0].Add(channels[num][i][0]);
            bool workLeft = true;
            while (workLeft) {
                bool pathsdone = true;
                // paths grows inside this loop, so branches added during a pass are walked in the
                // same pass.
                for (int p = 0; p < paths.Count; p++) {
                    // A neighbour is appended even if already visited, so a path can end on a
                    // visited cord. Skipping such ends here is what lets the walk finish.
                    if (utilitiesDone.Contains(paths[p][paths[p].Count - 1])) {
                        continue;
                    }
                    cord utilityIndex = paths[p][paths[p].Count - 1];
                    utilitiesDone.Add(utilityIndex);
                    var adjacentTiles = GetAdjacentCords(utilityIndex, true);
                    bool hasPartners = false;
                    // An end on a different z from its path's start cannot extend that path, so
                    // all of its neighbours start new paths.
                    if(utilityIndex.z != paths[p][0].z)
                    {
                        hasPartners = true;
                    }
                    for (int s = 0; s < adjacentTiles.Length; s++) {
                        if (channels[num][i].Contains(adjacentTiles[s])) {
                            pathsdone = false;
                            if (!hasPartners && s != 4 && s != 5)
                            {
                                paths[p].Add((cord)adjacentTiles[s]);
                                hasPartners = true;
                            }
                            else {
                                paths.Add(new List<cord>());
                                paths[paths.Count - 1].Add(utilityIndex);
                                paths[paths.Count - 1].Add((cord)adjacentTiles[s]);
                            }
                        }
                    }
                    // Ends with no continuing neighbour become nodes, marking where lines stop.
                    if (!hasPartners) {
                        nodes.Add((cord)utilityIndex);
                    }
                }
                if (pathsdone) {
                    workLeft = false;
                    break;
                }
            }
            // Visited cords holding this channel's furniture or tile are also marked as nodes, so
            // a cord can appear in nodes twice.
            for (int j = 0; j < utilitiesDone.Count; j++) {
                if (!builderUI.channelFurniture[num].Contains(itemID[utilitiesDone[j].z, utilitiesDone[j].x, utilitiesDone[j].y]) 
                    && !builderUI.channelTile[num].Contains(cellID[utilitiesDone[j].z, utilitiesDone[j].x, utilitiesDone[j].y])) {
                    continue;
                }
                nodes.Add(utilitiesDone[j]);
            }
            pairings.AddRange(paths);
        }
        // Results replace the cache only after all networks have been walked.
        channelUtilityPaths[num].Clear();
        channelUtilityNodes[num].Clear();
        channelUtilityPaths[num].AddRange(pairings);
        channelUtilityNodes[num].AddRange(nodes);
    }
    /// <summary>
    /// Rendering pass: frees all pooled renderers, refreshes the job markers, then, while utilities
    /// are shown, draws the cached data for the channels in view.
    /// </summary>
    void updateUtilityLines() {
        hideUtilityLines();
        drawUtilityWorkNodes();
        if (showingUtilities)
        {
            for (int i = 1; i < channels.Length; i++)
            {
                if (placingNumber == 0 || placingNumber == i)
                {
                    updateUtilityLine(i);
                }
            }
        }
    }

    /// <summary>
    /// Draws channel num from the caches: small nodes in the channel colour, pending build jobs as
    /// white markers, removals as red markers, then one LineRenderer per path. Anything at a z
    /// other than p.z is darkened by 0.4 + 0.22 per level, capped at two levels. One level away
    /// therefore loses 0.62 from each of r, g and b, and two or more levels lose 0.84.
    /// </summary>
    void updateUtilityLine(int num) {
        for (int x = 0; x < channelUtilityNodes[num].Count; x++) {
            int id = getFreeNodeID();
            Color _nodeColor = channelColor[num];
            if (channelUtilityNodes[num][x].z != p.z)
            {
                float fadeOut = Mathf.Abs(p.z - channelUtilityNodes[num][x].z);
                if(fadeOut > 2)
                {
                    fadeOut = 2;
                }
                fadeOut = 0.4f + (fadeOut * 0.22f);
                _nodeColor.r -= fadeOut;
                _nodeColor.g -= fadeOut;
                _nodeColor.b -= fadeOut;
            }
            lineNodes[id].color = _nodeColor;
            lineNodes[id].transform.position = getChannelNodePosition(channelUtilityNodes[num][x], num);
            lineNodes[id].sprite = utilityNodeSpriteSmall;
            lineNodes[id].gameObject.SetActive(true);
        }
        for (int x = 0; x < channelUtilityJobNodes[num].Count; x++) {
            int nodeID = getFreeNodeID();
            lineNodes[nodeID].color = Color.white;
            lineNodes[nodeID].transform.position = getChannelNodePosition(channelUtilityJobNodes[num][x], num);

            lineNodes[nodeID].sprite = utilityNodeSprite;
            lineNodes[nodeID].gameObject.SetActive(true);
        }
        for (int x = 0; x < channelUtilityRemoveNodes[num].Count; x++) {
            int nodeID = getFreeNodeID();
            lineNodes[nodeID].color = Color.red;
            lineNodes[nodeID].transform.position = getChannelNodePosition(channelUtilityRemoveNodes[num][x], num);
            lineNodes[nodeID].sprite = sprites.channelIcons[0];
            lineNodes[nodeID].gameObject.SetActive(true);
        }
        for (int x = 0; x < channelUtilityPaths[num].Count; x++) {
            int id = -1;
            // Line renderers are pooled: the first inactive one is reused, otherwise a new one is
            // made from linePrefab.
            for (int i = 0; i < lineRens.Count; i++) {
                if (!lineRens[i].gameObject.activeSelf) {
                    id = i;
                    break;
                }
            }
            if (id == -1) {
                GameObject g = Instantiate(linePrefab, gameObject.transform.position, Quaternion.identity);
                lineRens.Add(g.GetComponent<LineRenderer>());
                id = lineRens.Count - 1;
            }
            Color startColor = channelColor[num];
            Color endColor = channelColor[num];
            // Two-point paths that change z get a gradient. Each end is darkened by its own
            // distance from p.z, or by 0.1 when it is at p.z, so the segment shades from one level
            // to the other.
            if (channelUtilityPaths[num][x].Count == 2)
            {
                if (channelUtilityPaths[num][x][0].z != channelUtilityPaths[num][x][1].z)
                {
                    
                    if (channelUtilityPaths[num][x][0].z != p.z)
                    {
                        
                        float fadeOut = Mathf.Abs(p.z - channelUtilityPaths[num][x][0].z);
                        if (fadeOut > 2)
                        {
                            fadeOut = 2;
                        }
                        fadeOut = 0.4f + (fadeOut * 0.22f);
                        startColor.r -= fadeOut;
                        startColor.g -= fadeOut;
                        startColor.b -= fadeOut;
                    }
                    else
                    {
                        startColor.r -= 0.1f;
                        startColor.g -= 0.1f;
                        startColor.b -= 0.1f;
                    }
                    if(channelUtilityPaths[num][x][1].z != p.z)
                    {
                        float fadeOut = Mathf.Abs(p.z - channelUtilityPaths[num][x][1].z);
                        if (fadeOut > 2)
                        {
                            fadeOut = 2;
                        }
                        fadeOut = 0.4f + (fadeOut * 0.22f);
                        endColor.r -= fadeOut;
                        endColor.g -= fadeOut;
                        endColor.b -= fadeOut;
                    }
                    else
                    {
                        endColor.r -= 0.1f;
                        endColor.g -= 0.1f;
                        endColor.b -= 0.1f;
                    }
                }
                else
                {
                    // A flat two-point path, like a longer path below, uses a single colour
                    // darkened by its first cord's distance from p.z.
                    if (channelUtilityPaths[num][x][0].z != p.z)
                    {
                        float fadeOut = Mathf.Abs(p.z - channelUtilityPaths[num][x][0].z);
                        if (fadeOut > 2)
                        {
                            fadeOut = 2;
                        }
                        fadeOut = 0.4f + (fadeOut * 0.22f);
                        startColor.r -= fadeOut;
                        startColor.g -= fadeOut;
                        startColor.b -= fadeOut;
                        endColor = startColor;
                    }
                }
            }
            else
            {
                if (channelUtilityPaths[num][x][0].z != p.z)
                {
                    float fadeOut = Mathf.Abs(p.z - channelUtilityPaths[num][x][0].z);
                    if (fadeOut > 2)
                    {
                        fadeOut = 2;
                    }
                    fadeOut = 0.4f + (fadeOut * 0.22f);
                    startColor.r -= fadeOut;
                    startColor.g -= fadeOut;
                    startColor.b -= fadeOut;
                    endColor = startColor;
                }
            }
            // Each cord becomes a vertex at its channel-offset position.
            lineRens[id].positionCount = channelUtilityPaths[num][x].Count;
            lineRens[id].startColor = startColor;
            lineRens[id].endColor = endColor;
            for (int y = 0; y < channelUtilityPaths[num][x].Count; y++) {
                lineRens[id].SetPosition(y, getChannelNodePosition(channelUtilityPaths[num][x][y], num));
            }



            lineRens[id].gameObject.SetActive(true);
        }
    }
    
    /// <summary>
    /// Returns the index of a free pooled node renderer, instantiating one from the utilityNode
    /// resource prefab when all are active. Callers activate it, which keeps the next call from
    /// handing it out again.
    /// </summary>
    int getFreeNodeID() {
        int id = -1;
        for (int i = 0; i < lineNodes.Count; i++) {
            if (!lineNodes[i].gameObject.activeSelf) {
                id = i;
                break;
            }
        }
        if (id == -1) {
            GameObject g = Instantiate((GameObject)Resources.Load("Prefabs/utilityNode"), gameObject.transform.position, Quaternion.identity);
            lineNodes.Add(g.GetComponent<SpriteRenderer>());
            id = lineNodes.Count - 1;
        }
        return id;
    }

    /*
    * Channel and production info stuff, essentially a hud element but in code
    */
    void hideProductionList() {
        // Hides every readout row; the rows stay pooled for getProductionListID.
        for (int i = 0; i < productionInfoListItems.Count; i++)
        {
            productionInfoListItems[i].gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Returns the row to use for readout id num: an active row already showing num, else the first
    /// inactive row, else a new row instantiated under proInfoContent. Reusing the active row keeps
    /// each readout on the same row across updates; the default of -1 skips that search.
    /// </summary>
    int getProductionListID(int num = -1)
    {
        if (num != -1)
        {
            for (int i = 0; i < productionInfoListItems.Count; i++)
            {
                if (productionInfoListItems[i].gameObject.activeSelf)
                {
                    if (productionInfoListItems[i].id == num)
                    {
                        return i;
                    }
                }
            }
        }
        for (int i = 0; i < productionInfoListItems.Count; i++)
        {
            if (!productionInfoListItems[i].gameObject.activeSelf)
            {
                return i;
            }
        }
        int id = -1;
        GameObject g = Instantiate(proInfoPrefab, proInfoContent);
        productionInfoListItems.Add(g.GetComponent<productionInfoListItem>());
        id = productionInfoListItems.Count - 1;
        return id;
    }
    /// <summary>
    /// Refreshes the readout once per second and skips the refresh while loading; deltas are
    /// measured between consecutive updateProductionInfo calls.
    /// </summary>
    IEnumerator productionClock()
    {
        yield return new WaitForSeconds(1f);
        if (!loading)
        {
            updateProductionInfo();
        }
        StartCoroutine(productionClock());
    }
    /// <summary>
    /// Builds the readout rows: oxygen as id 0 and each channel from 1 as its own id, each shown
    /// when toggled on or while utilities are shown. A row shows the change since the last call,
    /// stored in lastChannelProduction, then the total and the capacity. For example, oxygen going
    /// from 480 to 450 of 600 reads (-30) 450 / 600 Oxygen.
    /// </summary>
    public void updateProductionInfo() {
        // _proTick cycles from 0 to 4 and is not otherwise read here.
        _proTick++;
        if (_proTick > 4)
        {
            _proTick = 0;
        }
        // Alerts when inventory slot 0 is empty while jobTasking is set.
        if(inventory.inv[0] < 1 && jobTasking)
        {
            tipHandler.addAlert("No Ice!", "You've run out of Ice! This is an essential resource. Once your water is depleted your life support will cease to work.");
        }
        if (productionInfoToggle[0] || showingUtilities) {
            int totalSpace = 0;
            int totalOxygen = 0;
            // Oxygen capacity is 100 per cell of each non-empty room.
            for (int j = 0; j < rooms.Count; j++)
            {
                if (rooms[j].Count > 0)
                {
                    totalSpace += rooms[j].Count * 100;
                    totalOxygen += roomOxygen[j];
                }
            }
            int proListID = getProductionListID(0);
            productionInfoListItems[proListID].icon.sprite = sprites.unique[0];
            productionInfoListItems[proListID].id = 0;
            // The sign is written separately, so a negative delta appears as a red minus followed
            // by its absolute value.
            int deltaOxygen = totalOxygen - lastChannelProduction[0];
            if (deltaOxygen >= 0)
            {
                productionInfoListItems[proListID].txt.text = "(<color=lime>+</color>" + deltaOxygen.ToString() + ")   " + totalOxygen.ToString() + " / " + totalSpace.ToString() + " Oxygen";
            }
            if (deltaOxygen < 0)
            {
                productionInfoListItems[proListID].txt.text = "(<color=red>-</color>" + (-1 * deltaOxygen).ToString() + ")   " + totalOxygen.ToString() + " / " + totalSpace.ToString() + " Oxygen";
            }
            lastChannelProduction[0] = totalOxygen;
            // The checkbox appears only while utilities are shown, and its check mirrors
            // productionInfoToggle; SetActive is called only when the state changes.
            if (showingUtilities) {
                if (!productionInfoListItems[proListID].checkBox.activeSelf)
                {
                    productionInfoListItems[proListID].checkBox.SetActive(true);
                }
                if (productionInfoToggle[0])
                {
                    if (!productionInfoListItems[proListID].check.activeSelf) {
                        productionInfoListItems[proListID].check.SetActive(true);
                    }
                } else if (productionInfoListItems[proListID].check.activeSelf) {
                    productionInfoListItems[proListID].check.SetActive(false);
                }
            } else if (productionInfoListItems[proListID].checkBox.activeSelf) {
                productionInfoListItems[proListID].checkBox.SetActive(false);
            }
            if (!productionInfoListItems[proListID].gameObject.activeSelf)
            {
                productionInfoListItems[proListID].gameObject.SetActive(true);
            }
        }
        for (int i = 1; i < channels.Length; i++) {
            if (productionInfoToggle[i] || showingUtilities) {
                int amount = 0;
                int amax = 0;
                // Network 0 is left out of the totals, matching the rest of the channel code.
                for (int j = 1; j < channelAmount[i].Count; j++) {
                    amount += channelAmount[i][j];
                    amax += channelMax[i][j];
                }
                int proListID = getProductionListID(i);
                productionInfoListItems[proListID].icon.sprite = sprites.channelIcons[i];
                productionInfoListItems[proListID].id = i;
                int deltaProd = amount - lastChannelProduction[i];
                if (deltaProd >= 0)
                {
                    productionInfoListItems[proListID].txt.text = "(<color=lime>+</color>" + deltaProd.ToString() + ")   " + amount.ToString() + " / " + amax.ToString() + " " + channelUnitName[i];
                }
                if (deltaProd < 0)
                {
                    productionInfoListItems[proListID].txt.text = "(<color=red>-</color>" + (-1 * deltaProd).ToString() + ")   " + amount.ToString() + " / " + amax.ToString() + " " + channelUnitName[i];
                }
                lastChannelProduction[i] = amount;
                if (showingUtilities) {
                    if (!productionInfoListItems[proListID].checkBox.activeSelf)
                    {
                        productionInfoListItems[proListID].checkBox.SetActive(true);
                    }
                    if (productionInfoToggle[i]) {
                        if (!productionInfoListItems[proListID].check.activeSelf) {
                            productionInfoListItems[proListID].check.SetActive(true);
                        }
                    } else if (productionInfoListItems[proListID].check.activeSelf) {
                        productionInfoListItems[proListID].check.SetActive(false);
                    }
                } else if (productionInfoListItems[proListID].checkBox.activeSelf) {
                    productionInfoListItems[proListID].checkBox.SetActive(false);
                }
                if (!productionInfoListItems[proListID].gameObject.activeSelf)
                {
                    productionInfoListItems[proListID].gameObject.SetActive(true);
                }
            }
        }
      
    }

    /// <summary>
    /// Builds one idleLogic summary for each previous station other than the current one, which is
    /// matched by system body and location, then starts idleLogicClock. Each summary counts meeple
    /// per role, copies the inventory, keeps the richest entry per mineral and tallies selected
    /// item IDs.
    /// </summary>
    void startIdleLogicClock()
    {
        for(int i = 0; i < dataController.previousStations.Count; i++)
        {
            Debug.Log("setting up idle logic station");
            if (dataController.maindata.body == dataController.previousStations[i].systemBody && dataController.maindata.location == dataController.previousStations[i].systemLocation) {
                Debug.Log("idle logic set for current station, this shouldnt happen, skipping");
            }
            else {
                idleLogic l = new idleLogic();
                l.stationName = dataController.previousStations[i].stationName;
                l.filePath = dataController.previousStations[i].stationFileName;
                // roles is sized to the current role table, and each meeple's role index is
                // counted once.
                l.roles = new int[meeple.roles.Length];
                for (int j = 0; j < dataController.previousStations[i].meeprole.Count; j++)
                {
                    l.roles[dataController.previousStations[i].meeprole[j]]++;
                    l.totalMeeple++;
                }
                int sto = 0;
                l.resources = new int[inventory.inv.Length];
                // A stored inventory longer than the current one is cut off, and storage is summed
                // only over the copied part.
                for (int j = 0; j < dataController.previousStations[i].inventory.Length; j++)
                {
                    if (j >= l.resources.Length)
                    {
                        break;
                    }
                    l.resources[j] = dataController.previousStations[i].inventory[j];
                    sto += dataController.previousStations[i].inventory[j];
                }

                for (int j = 0; j < dataController.previousStations[i].areaMinerals.Count; j++)
                {
                    // x comes from areaMinerals and y from areaRichness at the same position; a
                    // mineral listed twice keeps the higher y.
                    Vector2Int v = new Vector2Int(dataController.previousStations[i].areaMinerals[j].x, dataController.previousStations[i].areaRichness[j].x);
                    bool isnew = true;
                    for (int k = 0; k < l.minerals.Count; k++)
                    {
                        if (l.minerals[k].x == v.x)
                        {
                            if (l.minerals[k].y < v.y)
                            {
                                l.minerals[k] = v;
                            }
                            isnew = false;
                            break;
                        }
                    }
                    if (isnew)
                    {
                        l.minerals.Add(v);
                    }
                }

                int maxstor = 0;
                for(int j = 0; j < dataController.previousStations[i].itemID.Count; j++)
                {
                    // Item IDs are tallied into the summary's counters; IDs 13 and 70 both add to
                    // lifeSupport, with 70 adding 2.
                    if(dataController.previousStations[i].itemID[j] == 13)
                    {
                        l.lifeSupport++;
                    }
                    else if(dataController.previousStations[i].itemID[j] == 70)
                    {
                        l.lifeSupport +=2;
                    }
                    else if(dataController.previousStations[i].itemID[j] == 49)
                    {
                        l.kitchen++;
                    }
                    else if(dataController.previousStations[i].itemID[j] == 64)
                    {
                        l.rockCrusher++;
                    }
                    else if(dataController.previousStations[i].itemID[j] == 72)
                    {
                        l.smelter++;
                    }
                    else if(dataController.previousStations[i].itemID[j] == 14)
                    {
                        l.refinery++;
                    }
                    else if (dataController.previousStations[i].itemID[j] == 16)
                    {
                        l.fishProduction++;
                    }
                    else if (dataController.previousStations[i].itemID[j] == 23)
                    {
                        l.vegProduction++;
                    }
                    // Capacity is 250 per small and 500 per large storage item; for example, two
                    // small items and one large give 1000.
                    if (builderUI.smallStorage.Contains(dataController.previousStations[i].itemID[j]))
                    {
                        maxstor += 250;
                    }
                    else if (builderUI.largeStorage.Contains(dataController.previousStations[i].itemID[j]))
                    {
                        maxstor += 500;
                    }
                }
                l.maxStorage = maxstor;
                l.storage = sto;
                otherstations.Add(l);
            }
        }
        StartCoroutine(idleLogicClock());
    }
    /// <summary>
    /// Every 0.1 seconds, while chargingHyperdrive is set and the charge is below max, it takes 3
    /// from the channel 1 network at the first hyperdrive and raises hyperCharge by 1. This happens
    /// only if that network holds more than 5, so a network at 6 pays 3, drops to 3, and then
    /// stalls until refilled.
    /// </summary>
    IEnumerator HyperdriveCharger()
    {
        yield return new WaitForSeconds(0.1f);
        if (chargingHyperdrive)
        {
            if (hyperCharge < hyperChargeMax)
            {
                if (hyperdrives.Count > 0)
                {
                    int chCap = channelID[hyperdrives[0].z, hyperdrives[0].x, hyperdrives[0].y, 1];
                    if (chCap >= 0)
                    {
                        if (channelAmount[1][chCap] > 5)
                        {
                            channelAmount[1][chCap] -= 3;
                            hyperCharge++;
                            if (hyperCharge > hyperChargeMax)
                            {
                                hyperCharge = (int)hyperChargeMax;
                            }
                        }
                    }
                }
            }
        }
        StartCoroutine(HyperdriveCharger());
    }
    /// <summary>
    /// Simulated tick for other stations, spread over about 10 seconds. It waits 10 divided by the
    /// station count after each station, so 4 stations wait 2.5 seconds each, then starts again
    /// while any stations exist.
    /// </summary>
    IEnumerator idleLogicClock()
    {
        for(int i = 0; i < otherstations.Count; i++)
        {
            //cut resources, harvesting
            if(otherstations[i].minerals.Count > 0) {
                if (otherstations[i].storage < otherstations[i].maxStorage)
                {
                    // Each meeple in role 1 adds the y of one random mineral entry to that
                    // resource and to storage; storage is compared with its maximum once, before
                    // this loop.
                    for (int j = 0; j < otherstations[i].roles[1]; j++)
                    {
                        //do resource tick
                        //choose random resource, get its value and update inventory
                        Vector2Int r = otherstations[i].minerals[UnityEngine.Random.Range(0, otherstations[i].minerals.Count)];
                        otherstations[i].resources[r.x] += r.y;
                        otherstations[i].storage += r.y;
                    }
                }
            }
            if (otherstations[i].storage < otherstations[i].maxStorage)
            {
                // Each rock crusher turns one unit of the first held group-0 crushable mineral
                // into its recipe outputs, using the live inventory's mineral and recipe tables.
                for (int j = 0; j < otherstations[i].rockCrusher; j++)
                {
                    //do raw rock crusher tick
                    for (int k = 0; k < inventory.crushableMinerals.Count; k++)
                    {
                        if (inventory.resGroups[inventory.crushableMinerals[k]] == 0 && otherstations[i].resources[inventory.crushableMinerals[k]] > 0)
                        {
                            for (int l = 0; l < inventory.recipes[inventory.crushableMinerals[k]].Count; l++)
                            {
                                //uncrush mineral
                                otherstations[i].resources[inventory.recipes[inventory.crushableMinerals[k]][l].x] += inventory.recipes[inventory.crushableMinerals[k]][l].y;
                            }
                            otherstations[i].resources[inventory.crushableMinerals[k]]--;
                            break;
                        }
                    }
                }
            }
            // With no stations the loop body never runs, so this division is never reached with a
            // zero count.
            yield return new WaitForSeconds(10f / otherstations.Count);
        }
        if (otherstations.Count > 0)
        {
            StartCoroutine(idleLogicClock());
        }
    }

    /// <summary>
    /// Reports blueprint mode from whether the shared instance's blueprintObjectParent is active,
    /// so self must be set before this is called.
    /// </summary>
    public static bool isBlueprinting() {
        return self.blueprintObjectParent.gameObject.activeSelf;
    }
}

/*
 * Coroutines of the player builder that run timed sequences: building a new game, sliding the
 * layer scroller, easing the camera, grid and layer colours to stored targets, flinging a
 * short-lived sprite, flagging unpowered consumers and cooling down a large turret.
 * generateNewGame wipes the terrain, picks a campaign or random system, and marks the first body
 * of system location 3 as occupied. It then saves, builds terrain data from that body's minerals,
 * and replays every saved cell and item through CommissionCellChange and CommissionItemChange. It
 * also shows act title cards behind a white screen that then fades out. circuitPowerCheck starts a
 * fresh copy of itself after each pass, so one call keeps it checking every two seconds, and
 * tweenCameraAndGrid clears tweenCoroutine when it ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;

public partial class playerBuilder : MonoBehaviour {

	IEnumerator generateNewGame () {

        // Defers the work by one frame before the terrain is wiped.
        yield return null;

        wipeTerrain();

        if (Campaign.doingCampaign)
        {

            builderUI.self.setSpeed(0);

			// Flags 13, 115 and 212 load the Rungora, Erimos and Synnefo systems; any other
			// campaign flag loads no system here.
			if (Campaign.Flag == 13) {
				planetHandler.loadCampaignSystem ("Rungora");
			} else if (Campaign.Flag == 115) {
				planetHandler.loadCampaignSystem ("Erimos");
                // Erimos gets stations for factions 0 to 2 with the last argument raised by
                // difficulty; the same calls run again after the fade with different offsets.
                FactionHandler.AddStationToBody(0, 5, 3, 10 + difficulty);
                FactionHandler.AddStationToBody(1, 5, 3, 20 + difficulty);
                FactionHandler.AddStationToBody(2, 5, 3, 20 + difficulty);
			}else if (Campaign.Flag == 212) {
                // Removing index 3 shifts every later faction down one place before Synnefo loads.
                FactionHandler.Factions.RemoveAt(3);
				planetHandler.loadCampaignSystem ("Synnefo");
			}
        }
        else
        {
            planetHandler.generateNewRandomSystem(-1, true);
        }

        // The terrain generation below reads minerals from this same body, so both refer to
        // location 3, body 0.
        planetHandler.systemLocations[3].bodies[0].occupant = 1;
        planetHandler.systemLocations[3].bodies[0].occupantName = "0";

        FactionHandler.RelocatesStations();

        planetHandler.self.generateSystemFromLocations();
        dataController.saveGameData(false);
        // Flag 212 builds terrain with generateLastAct instead of the usual resource dispersion;
        // both take the current data and the minerals and return the data that replaces it.
        if (Campaign.doingCampaign && Campaign.Flag == 212)
        {
            dataController.data = terrainGenerator.generateLastAct(dataController.data, planetHandler.systemLocations[3].bodies[0].minerals);
        }
        else
        {
            dataController.data = terrainGenerator.generateResourceDispersion(dataController.data, planetHandler.systemLocations[3].bodies[0].minerals);
        }

        builderUI.self.whiteScreen.gameObject.SetActive(true);

        CameraController.self.randomBackground();

        Color col = Color.white;
        builderUI.self.whiteScreen.color = col;

		// While loading is true, circuitPowerCheck skips its checks; it stays set through the
		// replay and the title cards.
		loading = true;

        //the kept station's items register again below: their lists start empty, as runningReset leaves them for a load
        airlocks.Clear(); seating.Clear(); pillboxes.Clear(); crates.Clear(); hyperdrives.Clear(); relays.Clear(); cutoffItems.Clear(); consumptives.Clear();
        foodSources.Clear(); bathrooms.Clear(); bins.Clear(); suits.Clear(); medicalSupplies.Clear(); medicalBeds.Clear(); oreDetectors.Clear(); desks.Clear();

		// The cell lists are read in parallel by index, so every coordinate list needs at least as
		// many entries as cellID; the item loop works the same way, adding rotation.
		for (int i = 0; i < dataController.data.cellID.Count; i++) {
			CommissionCellChange(dataController.data.cellxcord[i],dataController.data.cellycord[i],dataController.data.cellzcord[i],dataController.data.cellID[i]);
		}

		for (int i = 0; i < dataController.data.itemID.Count; i++) {

			CommissionItemChange(dataController.data.itemxcord[i],dataController.data.itemycord[i],dataController.data.itemzcord[i],dataController.data.itemID[i],dataController.data.itemRotation[i], null);

		}

        if (Campaign.doingCampaign)
        {

			// Flag 308 waits two real seconds and then loads the Outro scene.
			if (Campaign.Flag == 308) { //IF ENDING ACT IV
				yield return new WaitForSecondsRealtime(2);
            SceneManager.LoadScene("Outro");
			}

			if (Campaign.Flag == 13) {
				builderUI.self.whiteScreenText.text = "A C T   I I";
			}else if (Campaign.Flag == 115) {
				builderUI.self.whiteScreenText.text = "A C T   I I I";
			}else if (Campaign.Flag == 212) {
				builderUI.self.whiteScreenText.text = "A C T   I V";
			}

            // The cards run act name 4 s, blank 2 s, system name 4 s, then music and a blank 2 s,
            // 12 s in all; WaitForSecondsRealtime ignores Time.timeScale.
            yield return new WaitForSecondsRealtime(4);
            builderUI.self.whiteScreenText.text = string.Empty;
            yield return new WaitForSecondsRealtime(2);
            if (Campaign.Flag == 13)
            {
                builderUI.self.whiteScreenText.text = "R U N G O R A";
            }
            else
            if (Campaign.Flag == 115)
            {
                builderUI.self.whiteScreenText.text = "E R I M O S";
            }
            else
            if (Campaign.Flag == 212)
            {
                builderUI.self.whiteScreenText.text = "S Y N N E F O";
            }

            yield return new WaitForSecondsRealtime(4);
			// Erimos plays the METEORS track loaded from Resources; every other flag plays
			// loadedtracks[trackNum].
			if (Campaign.Flag != 115) {
				AudioHandler.self.newSoundtrack (loadedtracks [trackNum], true);
			} else {
				AudioHandler.self.newSoundtrack (Resources.Load ("Audio/tracks/METEORS") as AudioClip, true);
			}
            builderUI.self.whiteScreenText.text = string.Empty;
            yield return new WaitForSecondsRealtime(2);
        }
        // This check does not look at doingCampaign, so the shower starts whenever the flag is
        // 115.
        if (Campaign.Flag == 115)
        {
            startMeteorShower(20);
        }
        loading = false;

        // The colour is applied before alpha drops by 1/220, so over at least 2.2 s the last
        // applied alpha is 1/220 before the screen is hidden.
        int frames = 220;

        for (int i = 0; i < frames; i++)
        {
            builderUI.self.whiteScreen.color = col;
            col.a -= 1f / frames;
            yield return new WaitForSecondsRealtime(0.01f);
        }

        builderUI.self.whiteScreen.gameObject.SetActive(false);

        if (Campaign.Flag == 115)
        {
            FactionHandler.AddStationToBody(0, 5, 3, 10 + difficulty);
            FactionHandler.AddStationToBody(1, 5, 3, 25 + difficulty);
            FactionHandler.AddStationToBody(2, 5, 3, 18 + difficulty);
        }

		yield return new WaitForSecondsRealtime (2);

        // Each call pairs a current flag with a later one: 13 with 100, 115 with 200, 212 with
        // 300.
        Campaign.TriggerFlag(13, 100);
        Campaign.TriggerFlag(115, 200);
        Campaign.TriggerFlag(212, 300);
	}

	IEnumerator animateLayerScroller(int amount){
        // The target y is minus amount times the reference height, so amount 2 with a 40-unit rect
        // ends at y = -80, with x and z at zero.
        float height = layerScrollerReferenceRect.rect.height * amount;
        Vector3 endpos = Vector3.zero;
        endpos.y = height * -1;
        Vector3 startpos = layerScroller.transform.localPosition;
        int a = 0;
        // Steps use t = 0, 0.2, 0.4, 0.6 and 0.8, and the assignment after the loop snaps to the
        // end.
        while (a < 5)
        {
            layerScroller.transform.localPosition = Vector3.Lerp(startpos, endpos, (float)a / 5);
            a++;
            yield return new WaitForSecondsRealtime(0.015f);
        }
        layerScroller.transform.localPosition = endpos;
	}

	IEnumerator tweenCameraAndGrid(){
		Vector3 startpos = CameraController.self.mainCamera.transform.position;
		Vector3 gridstartpos = grid.transform.position;
		// The array is fixed at 32 and reads layerMaterials[0..31], while the loops below use
		// layerMaterials.Length, so depthDestination needs as many entries.
		Color[] startcols = new Color[32];
		for(int i = 0; i < startcols.Length; i++){
			startcols [i] = layerMaterials [i].color;
		}
		tweenStep = 0;
		while (tweenStep < tweenSpeed) {

			// Ease-out: t runs 0 to 1 across tweenSpeed steps and is passed through sin(t·π/2);
			// with tweenSpeed 5, step 2 gives t = 0.5 and value ≈ 0.71.
			float value = tweenStep / (tweenSpeed - 1f);
			value = Mathf.Sin (value * Mathf.PI * 0.5f);

			CameraController.self.mainCamera.transform.position = Vector3.Lerp (startpos, tweenDestination, value);
			grid.transform.position = Vector3.Lerp (gridstartpos, gridDestination, value);
			for (int i = 0; i < layerMaterials.Length; i++) {
				layerMaterials [i].color = Color.Lerp (startcols [i], depthDestination [i], value);
			}

			yield return new WaitForSecondsRealtime (0.01f);
            tweenStep++;
		}

		// The final assignments set the exact destinations after the last eased step.
		CameraController.self.mainCamera.transform.position = tweenDestination;
		grid.transform.position = gridDestination;
		for (int i = 0; i < layerMaterials.Length; i++) {
			layerMaterials [i].color = depthDestination [i];
		}
        tweenCoroutine = null;
    }

	IEnumerator animatePoop(cord pos,int id,int dir){
		Vector3 loc = getCellPosition (pos);
		loc.z -= 0.1f;

		spawnedPoops [id].gameObject.transform.position = loc;
		spawnedPoops [id].gameObject.SetActive (true);

        float xSpeed = 0;
        float ySpeed = 0;
        // dir 0 moves right-down, 1 right-up, 2 left-up and 3 left-down; any other value leaves
        // the sprite still while it fades.
        if (dir == 0)
        {
            xSpeed = Random.Range(0.051f, 0.151f);
            ySpeed = Random.Range(-0.051f, -0.151f);
        }
        if (dir == 1)
        {
            xSpeed = Random.Range(0.051f, 0.151f);
            ySpeed = Random.Range(0.051f, 0.151f);
        }
        if (dir == 2)
        {
            xSpeed = Random.Range(-0.051f, -0.151f);
            ySpeed = Random.Range(0.051f, 0.151f);
        }
        if (dir == 3)
        {
            xSpeed = Random.Range(-0.051f, -0.151f);
            ySpeed = Random.Range(-0.051f, -0.151f);
        }

        Color col = Color.white;
		spawnedPoops [id].color = col;
		// This gives 200 steps of 0.02 scaled seconds; from i = 80, alpha drops 0.05 per step and
		// reaches zero at i = 99, so the remaining steps move an invisible sprite.
		for (int i = 0; i < 200; i++) {
			loc.x += xSpeed;
			loc.y += ySpeed;
			spawnedPoops [id].gameObject.transform.position = loc;
			if (i > 79) {
				col.a -= 0.05f;
				spawnedPoops [id].color = col;
			}
			// Scaled WaitForSeconds stops while Time.timeScale is zero, unlike the realtime waits
			// elsewhere.
			yield return new WaitForSeconds (0.02f);
		}

		spawnedPoops [id].gameObject.SetActive (false);

	}

    public IEnumerator circuitPowerCheck()
    {
        yield return new WaitForSecondsRealtime(2);
        // All icons are hidden first, so each pass shows only consumers that still lack power.
        for (int i = 0; i < noPowerIcon.Count; i++) {
            noPowerIcon[i].transform.parent.gameObject.SetActive(false);
        }
        if (!blueprintObjectParent.gameObject.activeSelf && !loading)
        {
            for (int u = 0; u < consumptives.Count; u++) {

                int unfilledBank = -1;

                // Channels from 1 up that list the item's ID are checked in order; the first one
                // with no channel at the cell, an amount below 1 (skipped for channel 5) or a max
                // below 1 picks the icon.
                for (int i = 1; i < channels.Length; i++)
                {
                    if (builderUI.channelFurniture[i].Contains(getItemID(consumptives[u])))
                    {
                        if (channelID[consumptives[u].z, consumptives[u].x, consumptives[u].y, i] > 0)
                        {
                            if (channelAmount[i][channelID[consumptives[u].z, consumptives[u].x, consumptives[u].y, i]] < 1 && i != 5)
                            {
                                unfilledBank = i;
                                break;
                            }
                            if (channelMax[i][channelID[consumptives[u].z, consumptives[u].x, consumptives[u].y, i]] < 1)
                            {
                                unfilledBank = i;
                                break;
                            }
                        }
                        else
                        {
                            unfilledBank = i;
                            break;
                        }
                    }
                }

                if (unfilledBank != -1)
                {
                    int t = getFreePowerIcon();
                    noPowerIcon[t].sprite = sprites.channelIcons[unfilledBank];
                    Vector3 loc = getCellPosition(consumptives[u]);
                    loc.z -= 0.05f;
                    // The icon sits one unit above the cell and 0.05 lower in z.
                    loc.y += 1;
                    noPowerIcon[t].transform.parent.transform.position = loc;
                    noPowerIcon[t].transform.parent.gameObject.SetActive(true);
                }
            }
        }
        // Each pass starts a new coroutine instead of looping, so the two-second wait sets the
        // interval.
        StartCoroutine(circuitPowerCheck());
    }

	static IEnumerator turretTimeout(int id, Vector2 pos){
        // A turret is not ready for 0.6 scaled seconds per shot: the laser spawns after 0.2 s and
        // readiness returns 0.4 s later.
        largeTurretReady [id] = false;
        yield return new WaitForSeconds(0.2f);

        builderUI.self.spawnLargeLaser(getCellPosition(largeTurret[id]), pos);
        yield return new WaitForSeconds (0.4f);
		largeTurretReady [id] = true;
	}
}

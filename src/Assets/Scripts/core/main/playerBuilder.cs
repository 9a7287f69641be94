/*
 * Turns each frame of input into camera and building actions in the builder view. It handles
 * keyboard panning with acceleration and decay, right-drag panning, scroll zoom with
 * snap-to-preset autozoom, layer changes, mod-defined key jobs, hotkeys, and left-drag placement.
 * Most of Update only runs while no menu is open, nothing is loading, no bug report is active and
 * the map menu is closed. moveX and moveY hold velocity across frames: they are applied to the
 * camera first, then raised by held keys, then decayed at the end of the frame on any axis whose
 * key was not held. A drag begins on left press by storing dragStart, redraws ghost cells while
 * the button is held, and on release applies the action to every cell between dragStart and p,
 * then resets dragStart to (-1, -1, -1).
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Text;

public partial class playerBuilder : MonoBehaviour {
    /// <summary>
    /// frameCounter goes up once per call. canHorizontal and canVertical record whether a movement
    /// key drove that axis this frame, so the decay at the end of Update leaves that axis alone.
    /// </summary>
    void Update() {
        frameCounter++;
        bool canHorizontal = false;
        bool canVertical = false;
        // Right Shift plus Backslash sets every screenshotHideUI object to the opposite of the
        // first one's state, so a mixed set becomes uniform. The first element is read without a
        // length check, so an empty array would throw here.
        if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Backslash) && UnityEngine.Input.GetKey(UnityEngine.KeyCode.RightShift)) {
            bool newToggle = !screenshotHideUI[0].activeSelf;
            for (int i = 0; i<screenshotHideUI.Length; i++) {
                screenshotHideUI[i].SetActive(newToggle);
            }
        }
        // The log toggle and the velocity decay at the end of Update still run when this gate is
        // closed, so a moving camera coasts to a stop even while a menu is open.
        if (!gameUI.menuOpen && !loading && !bugReporter.reporting) {
            // The null check on planetHandler.self comes first, so mapMenu is read only when the
            // handler exists.
            if (planetHandler.self == null || !planetHandler.self.mapMenu.activeSelf) {
                if (Input.GetKey(KeyCode.LeftShift) || UnityEngine.Input.GetKey(KeyCode.RightShift)) {
                    showingArea = true;
                } else {
                    showingArea = false;
                }
                // While a follow target is set, the current layer is moved to the target's z
                // whenever the two differ.
                if (camFollowID != null && camFollowID.p.z != p.z) {
                    setLayer(camFollowID.p.z);
                }
                // While the right button is held, key velocity is not applied, so keyboard panning
                // does not add to the drag pan below. The moveX and moveY used here are the values
                // left after the previous frame's decay.
                if (!Input.GetKey(KeyCode.Mouse1)) {
                    if (this.moveY != 0 || this.moveX != 0) {
                        tutorial.editStuff(1, 202, 203, 120);
                        if (builderUI.self.dockingMenu != null && builderUI.self.dockingMenu.activeSelf) {
                            builderUI.self.toggleDockingMenu(false);
                        }
                        if (builderUI.self.dockingConstructionMenu != null && builderUI.self.dockingConstructionMenu.activeSelf) {
                            builderUI.self.dockingConstructionMenu.SetActive(false);
                        }
                        Vector3 tempCamPos = CameraController.self.mainCamera.transform.position;
                        Vector3 tempStarPos = CameraController.self.stars.position;
                        float starSpeed = 0.5f;
                        // The step is velocity times orthographicSize * 0.5 / 5, which is size /
                        // 10. For example, moveX 1 at size 10 moves the camera 1 unit, and at size
                        // 3 it moves 0.3. X is clamped to the range -65 to 65.
                        tempCamPos.x += this.moveX * (CameraController.self.mainCamera.orthographicSize * starSpeed / 5);
                        bool xFixed = false;
                        if (tempCamPos.x > 65f) {
                            tempCamPos.x = 65f;
                            xFixed = true;
                        } else if (tempCamPos.x < -65f) {
                            tempCamPos.x = -65f;
                            xFixed = true;
                        }
                        // Stars move at 90% of the camera step to give a parallax effect. They do
                        // not move at all on a frame where the camera hit a bound, so the
                        // background stops together with the camera.
                        if (!xFixed) {
                            tempStarPos.x += this.moveX * (CameraController.self.mainCamera.orthographicSize * starSpeed / 5) * 0.9f;
                        }
                        tempCamPos.y += this.moveY * (CameraController.self.mainCamera.orthographicSize * starSpeed / 5);
                        bool yFixed = false;
                        // The Y bounds are asymmetric: -5 to 95.
                        if (tempCamPos.y > 95f) {
                            tempCamPos.y = 95f;
                            yFixed = true;
                        } else if (tempCamPos.y < -5f) {
                            tempCamPos.y = -5f;
                            yFixed = true;
                        }
                        if (!yFixed) {
                            tempStarPos.y += this.moveY * (CameraController.self.mainCamera.orthographicSize * starSpeed / 5) * 0.9f;
                        }
                        CameraController.self.mainCamera.transform.position = tempCamPos;
                        CameraController.self.stars.position = tempStarPos;
                    }
                }
                // The raw "Scroll" axis is multiplied by zoomSensitivity + 1, so a sensitivity of
                // 0 leaves it unchanged and a sensitivity of 1 doubles it.
                this.scrollAxis = UnityEngine.Input.GetAxis("Scroll") * (options.zoomSensitivity + 1);
                // Scrolling counts when the pointer is off the UI, or over the depth meter even if
                // that is UI.
                if (!builderUI.onUI || hoveringOnDepthMeter) {
                    if (scrollAxis != 0) {
                        // Shift-scroll or scrolling over the depth meter changes layers instead of
                        // zooming: a positive value calls changeLayer(1) and a negative one calls
                        // changeLayer(-1). Either direction drops the camera follow target.
                        if (UnityEngine.Input.GetKey(KeyCode.LeftShift) || UnityEngine.Input.GetKey(KeyCode.RightShift) || hoveringOnDepthMeter) {
                            float temp = scrollAxis;
                            if (temp > 0) {
                                if (p.z >= 0) {
                                    changeLayer(1);
                                }
                                camFollowID = null;
                            } else if (temp < 0) {
                                if (p.z <= 31) {
                                    changeLayer(-1);
                                }
                                camFollowID = null;
                            }
                        } else if (!builderUI.onUI) {
                            camTick = 0;
                            camBlendInc = 0;
                            float temp = scrollAxis * -1;
                            // The zoom is kept within 3 to 24. At or past a bound, the size is
                            // pinned and any delta that pushes further out is dropped. Between the
                            // bounds, the delta is cut so it lands exactly on the bound. For
                            // example, size 23 with temp 2 gives temp 1 and a result of 24. Size 4
                            // with temp -2 gives temp -1 and a result of 3.
                            if (CameraController.self.mainCamera.orthographicSize <= 3) {
                                if (temp < 0)
                                    temp = 0;
                                CameraController.self.mainCamera.orthographicSize = 3;
                            } else if (CameraController.self.mainCamera.orthographicSize >= 24f) {
                                if (temp > 0)
                                    temp = 0;
                                CameraController.self.mainCamera.orthographicSize = 24f;
                            } else {
                                if (temp > 0) {
                                    if (24f - CameraController.self.mainCamera.orthographicSize < temp) {
                                        temp = 24f - CameraController.self.mainCamera.orthographicSize;
                                    }
                                } else if (temp < 0) {
                                    if (3 - CameraController.self.mainCamera.orthographicSize > temp) {
                                        temp = 3 - CameraController.self.mainCamera.orthographicSize;
                                    }
                                }
                            }
                            CameraController.self.mainCamera.orthographicSize += temp;
                        }
                    } else if (options.autozoom) {
                        if (!builderUI.onUI && scrollAxis == 0 && camBlend == null && !CameraController.self.transitioningCamera && camTick >= 40) {
                            camTick = 0;
                            if (CameraController.self.mainCamera.orthographicSize > 3f && CameraController.self.mainCamera.orthographicSize < 4.2f) {
                                camBlend = cameraBlend(3);
                            } else if (CameraController.self.mainCamera.orthographicSize > 4.8f && CameraController.self.mainCamera.orthographicSize < 7.2f) {
                                camBlend = cameraBlend(6);
                            } else if (CameraController.self.mainCamera.orthographicSize > 7.5f && CameraController.self.mainCamera.orthographicSize < 9.5f) {
                                camBlend = cameraBlend(9);
                            } else if (CameraController.self.mainCamera.orthographicSize > 10.5f && CameraController.self.mainCamera.orthographicSize < 13.5f) {
                                camBlend = cameraBlend(12);
                            } else if (CameraController.self.mainCamera.orthographicSize > 14.5f && CameraController.self.mainCamera.orthographicSize < 17.5f) {
                                camBlend = cameraBlend(16);
                            } else if (CameraController.self.mainCamera.orthographicSize > 20f && CameraController.self.mainCamera.orthographicSize < 24f) {
                                camBlend = cameraBlend(24);
                            }
                            if (camBlend != null) StartCoroutine(camBlend);
                        }
                    }
                }
                // None of the key handling below runs while a text input is selected.
                if (!inputDetector.isInputSelected()) {
                    // The key code is the first KeyCode in enumeration order that is held, found
                    // with GetKey. If several keys are down, it may not be the key that was just
                    // pressed. If none matches, temp stays 0.
                    if (Input.anyKeyDown) {
                        int temp = 0;
                        foreach (KeyCode kcode in System.Enum.GetValues(typeof(KeyCode))) {
                            if (Input.GetKey(kcode)) {
                                temp = (int)kcode;
                                break;
                            }
                        }
                        // Every modJobInput entry equal to that code is tried. Its condition
                        // string is split on ';' into TILETAG:, TILEID:, ITEMTAG: and ITEMID:
                        // tokens. For example, "TILEID:5;ITEMTAG:ANYTHING" gives tileID 5 and
                        // itemTag ANYTHING. If an ID token fails to parse, int.TryParse sets the
                        // value to 0, not -1, so that condition then requires a value of 0.
                        for (int i = 0; i<modJobInput.Count; i++) {
                            if (modJobInput[i] == temp) {
                                string[] tOptions = modJobConditions[i].Split(';');
                                int tileID = -1;
                                string tileTag = string.Empty;
                                int itemID = -1;
                                string itemTag = string.Empty;
                                for (int j = 0; j<tOptions.Length; j++) {
                                    if (tOptions[j].Contains("TILETAG:")) {
                                        tOptions[j] = tOptions[j].Replace("TILETAG:", string.Empty);
                                        tileTag = tOptions[j];
                                    } else if (tOptions[j].Contains("TILEID:")) {
                                        tOptions[j] = tOptions[j].Replace("TILEID:", string.Empty);
                                        int.TryParse(tOptions[j], out tileID);
                                    } else if (tOptions[j].Contains("ITEMTAG:")) {
                                        tOptions[j] = tOptions[j].Replace("ITEMTAG:", string.Empty);
                                        itemTag = tOptions[j];
                                    } else if (tOptions[j].Contains("ITEMID:")) {
                                        tOptions[j] = tOptions[j].Replace("ITEMID:", string.Empty);
                                        int.TryParse(tOptions[j], out itemID);
                                    }
                                }
                                // Each failed condition skips this mod job with continue. The
                                // values -1 and empty mean no constraint. The local itemID hides
                                // the static grid, which is why the grid is written as
                                // playerBuilder.itemID. An ITEMTAG of ANYTHING tests cellID, not
                                // itemID, for a non-zero value at p.
                                if (tileID != -1) {
                                    if (tileID != cellID[p.z, p.x, p.y]) continue;
                                }
                                if (itemID != -1) {
                                    if (itemID != playerBuilder.itemID[p.z, p.x, p.y]) continue;
                                }
                                if (itemTag != string.Empty) {
                                    if (itemTag == "ANYTHING") {
                                        if (cellID[p.z, p.x, p.y] == 0) continue;
                                    }
                                }
                                // A TILETAG requires the itemID at p to be in the matching
                                // builderUI list. ANYTHING needs only a non-zero itemID, and an
                                // unknown tag imposes no check.
                                if (tileTag != string.Empty) {
                                    if (tileTag == "FOOD") {
                                        if (!builderUI.foodHoldingUnit.Contains(playerBuilder.itemID[p.z,p.x,p.y])) continue;
                                    } else if (tileTag == "TABLE") {
                                        if (!builderUI.tableFurniture.Contains(playerBuilder.itemID[p.z,p.x,p.y])) continue;
                                    } else if (tileTag == "CHAIR") {
                                        if (!builderUI.seatFurniture.Contains(playerBuilder.itemID[p.z,p.x,p.y])) continue;
                                    } else if (tileTag == "OXYGEN") {
                                        if (!builderUI.oxygenUnits.Contains(playerBuilder.itemID[p.z,p.x,p.y])) continue;
                                    } else if (tileTag == "REFINERY") {
                                        if (!builderUI.refineryFurniture.Contains(playerBuilder.itemID[p.z,p.x,p.y])) continue;
                                    } else if (tileTag == "RESEARCH") {
                                        if (!builderUI.researchFurniture.Contains(playerBuilder.itemID[p.z,p.x,p.y])) continue;
                                    } else if (tileTag == "DESK") {
                                        if (!builderUI.deskFurniture.Contains(playerBuilder.itemID[p.z,p.x,p.y])) continue;
                                    } else if (tileTag == "ANYTHING") {
                                        if (playerBuilder.itemID[p.z, p.x, p.y] == 0) continue;
                                    }
                                }
                                // A new job is built from modJob[i]. Only when modJobStats[i]
                                // contains "CORD:ON;" is its pos set to p; otherwise it keeps
                                // whatever pos the job constructor gave it. updateJobCell is then
                                // called with the job's pos, whichever it ended up being.
                                job temp2 = new job(modJob[i]);
                                if (modJobStats[i].Contains("CORD:ON;")) {
                                    temp2.pos = p;
                                }
                                meeple.addJob(temp2);
                                updateJobCell(temp2.pos.x, temp2.pos.y, temp2.pos.z, false);
                            }
                        }
                    }
                    // Down is checked before up, and the else-if means pressing both moves down
                    // only. These keys keep z between 0 and 31 by testing p.z > 0 and p.z < 31.
                    // Both directions clear the follow target, notify the tutorial and close the
                    // docking menus.
                    if (UnityEngine.Input.GetKeyDown(options.downLayer) || UnityEngine.Input.GetKeyDown(options.secondarydownLayer)) {
                        if (p.z > 0) {
                            changeLayer(-1);
                        }
                        camFollowID = null;
                        tutorial.editStuff(1, 205, 206, 6);
                        if (builderUI.self.dockingMenu != null && builderUI.self.dockingMenu.activeSelf) {
                            builderUI.self.toggleDockingMenu(false);
                        }
                        if (builderUI.self.dockingConstructionMenu != null && builderUI.self.dockingConstructionMenu.activeSelf) {
                            builderUI.self.dockingConstructionMenu.SetActive(false);
                        }
                    } else if (UnityEngine.Input.GetKeyDown(options.upLayer) || UnityEngine.Input.GetKeyDown(options.secondaryupLayer)) {
                        if (p.z < 31) {
                            changeLayer(1);
                        }
                        camFollowID = null;
                        tutorial.editStuff(1, 205, 206, 6);
                        if (builderUI.self.dockingMenu != null && builderUI.self.dockingMenu.activeSelf) {
                            builderUI.self.toggleDockingMenu(false);
                        }
                        if (builderUI.self.dockingConstructionMenu != null && builderUI.self.dockingConstructionMenu.activeSelf) {
                            builderUI.self.dockingConstructionMenu.SetActive(false);
                        }
                    }
                    // On right press, the world point under the cursor is stored. While the button
                    // is held, the camera shifts by the opposite of the cursor's world-space
                    // change. The point is then sampled again after the move, so the next frame
                    // measures against the moved camera and the grabbed spot stays under the
                    // cursor.
                    if (Input.GetKeyDown(KeyCode.Mouse1)) {
                        lastMousePos = CameraController.self.mainCamera.ScreenToWorldPoint(Input.mousePosition);
                    }
                    if (Input.GetKey(KeyCode.Mouse1)) {
                        float posX = CameraController.self.mainCamera.ScreenToWorldPoint(Input.mousePosition).x - lastMousePos.x;
                        float posY = CameraController.self.mainCamera.ScreenToWorldPoint(Input.mousePosition).y - lastMousePos.y;
                        Vector3 tempCamPos = CameraController.self.mainCamera.transform.position;
                        tempCamPos.x -= posX;
                        tempCamPos.y -= posY;
                        CameraController.self.mainCamera.transform.position = tempCamPos;
                        lastMousePos = CameraController.self.mainCamera.ScreenToWorldPoint(Input.mousePosition);
                    }
                    // Each held direction adds cameraSensitivity * camAcceleration to its
                    // velocity, up to cameraSensitivity * maxCamVelocity. For example, with
                    // sensitivity 1, acceleration 0.1 and a maximum of 1, full speed is reached
                    // after 10 frames. Holding opposite keys adds and subtracts the same amount,
                    // so they cancel out. The moveCamera flags act like held keys.
                    if (moveCameraUp || Input.GetKey(options.moveUp) || Input.GetKey(options.secondarymoveUp)) {
                        moveY += options.cameraSensitivity * camAcceleration;
                        if (moveY > options.cameraSensitivity * maxCamVelocity) {
                            moveY = options.cameraSensitivity * maxCamVelocity;
                        }
                        camFollowID = null;
                        canVertical = true;
                    }
                    if (moveCameraDown || Input.GetKey(options.moveDown) || Input.GetKey(options.secondarymoveDown)) {
                        moveY += -1 * options.cameraSensitivity * camAcceleration;
                        if (moveY < -1 * options.cameraSensitivity * maxCamVelocity) {
                            moveY = -1 * options.cameraSensitivity * maxCamVelocity;
                        }
                        camFollowID = null;
                        canVertical = true;
                    }
                    if (moveCameraLeft || Input.GetKey(options.moveLeft) || Input.GetKey(options.secondarymoveLeft)) {
                        moveX += -1 * options.cameraSensitivity * camAcceleration;
                        if (moveX < -1 * options.cameraSensitivity * maxCamVelocity) {
                            moveX = -1 * options.cameraSensitivity * maxCamVelocity;
                        }
                        camFollowID = null;
                        canHorizontal = true;
                    }
                    if (moveCameraRight || Input.GetKey(options.moveRight) || Input.GetKey(options.secondarymoveRight)) {
                        moveX += options.cameraSensitivity * camAcceleration;
                        if (moveX > options.cameraSensitivity * maxCamVelocity) {
                            moveX = options.cameraSensitivity * maxCamVelocity;
                        }
                        camFollowID = null;
                        canHorizontal = true;
                    }
                    // Edge scrolling needs fullscreen, the mousescroll option, the research and
                    // inventory menus present and closed, and the map menu closed or no planet
                    // handler. A cursor in the outer 1% of the screen sets velocity directly to
                    // the sensitivity, but only on an axis that is still at zero, so it never
                    // overrides key movement. On a screen 1920 wide, the right edge zone starts
                    // past x = 1900.8.
                    if (options.fullscreen && options.mousescroll && builderUI.self.researchMenu != null && !builderUI.self.researchMenu.activeSelf && inventory.self.inventoryMenu != null && !inventory.self.inventoryMenu.activeSelf && (planetHandler.self == null || (planetHandler.self.mapMenu != null && !planetHandler.self.mapMenu.activeSelf))) {
                        Vector2 mousePosition = Input.mousePosition;
                        if (moveX == 0) {
                            if (mousePosition.x > Screen.width * 0.99f) {
                                moveX = options.cameraSensitivity;
                            } else if (mousePosition.x < Screen.width * 0.01f) {
                                moveX = -1 * options.cameraSensitivity;
                            }
                        }
                        if (moveY == 0) {
                            if (mousePosition.y > Screen.height * 0.99f) {
                                moveY = options.cameraSensitivity;
                            } else if (mousePosition.y < Screen.height * 0.01f) {
                                moveY = -1 * options.cameraSensitivity;
                            }
                        }
                    }
                }
                if (!loading) {
                    // getClosestCellToMouse runs every frame, before the hover, click and drag
                    // code below reads p.
                    getClosestCellToMouse();
                }
                // The trade toggle key does something only while the docking menu is open.
                if (UnityEngine.Input.GetKeyDown(options.toggleTradeAirlock) && !inputDetector.isInputSelected()) {
                    if (builderUI.self.dockingMenu.activeSelf) {
                        builderUI.self.toggleTrade();
                    }
                }
                if (Input.GetKeyDown(options.homeKey) && !inputDetector.isInputSelected()) {
                    // The home key jumps to the fixed cord (31, 31, 15) and drops the follow
                    // target.
                    goToCord(new cord(31, 31, 15), false);
                    camFollowID = null;
                }
                // cellInMainRange is checked first, so itemID is indexed at p only when it returns
                // true. The shield tooltip, such as "40 / 100 c/f", appears only when no placement
                // is active, the pointer is off the UI and no trade is open.
                if (cellInMainRange(p) && builderUI.shieldGeneratorPart.Contains(itemID[p.z,p.x,p.y]) && placingNumber == 0 && placingType == 0 && !builderUI.onUI && !trader.trading) {
                    if (planetHandler.self == null || !planetHandler.self.mapMenu.activeSelf) {
                        if (!gameUI.menuOpen) {
                            StringBuilder stringbuilder = new StringBuilder();
                            stringbuilder.Append(shieldPower).Append(" / ").Append(shieldPowerMax).Append(" c/f");
                            builderUI.self.showTooltip(sprites.unique[1], stringbuilder.ToString());
                        }
                    }
                }
                if (UnityEngine.Input.GetKeyDown(options.toggleExterior) && !inputDetector.isInputSelected()) {
                    toggleCutoffVisibility();
                }
                if (UnityEngine.Input.GetKeyDown(options.utilityKey) && !inputDetector.isInputSelected()) {
                    builderUI.self.toggleUtilities();
                }
                // The cancel, salvage and wall-salvage keys each set placingNumber to 1 first,
                // then placingType to 3, 2 or 5 respectively.
                if (UnityEngine.Input.GetKeyDown(options.cancelkey) && !inputDetector.isInputSelected()) {
                    changePlacingNumber(1);
                    changePlacingType(3);
                }
                if (UnityEngine.Input.GetKeyDown(options.salvagekey) && !inputDetector.isInputSelected()) {
                    changePlacingNumber(1);
                    changePlacingType(2);
                }
                if (UnityEngine.Input.GetKeyDown(options.salvageWallkey) && !inputDetector.isInputSelected()) {
                    changePlacingNumber(1);
                    changePlacingType(5);
                }
                // Pause stores the current timeScale and sets the speed to 0. Unpausing restores
                // the stored speed, falling back to 1 if the stored value is 0.
                if (UnityEngine.Input.GetKeyDown(options.pause) && !inputDetector.isInputSelected()) {
                    if (Time.timeScale > 0) {
                        lastSpeed = Time.timeScale;
                        builderUI.self.setSpeed(0);
                    } else {
                        if (lastSpeed == 0) {
                            lastSpeed = 1;
                        }
                        builderUI.self.setSpeed(lastSpeed);
                    }
                }
                // Both Shift keys plus Slash call toggleJobTasking. The log message is chosen from
                // devTools as it reads after that call.
                if (UnityEngine.Input.GetKey(KeyCode.RightShift) && UnityEngine.Input.GetKey(KeyCode.LeftShift) && UnityEngine.Input.GetKeyDown(KeyCode.Slash)) {
                    toggleJobTasking();
                    if (!devTools)
                        runTimeLog.self.log("DEVTOOLS DEACTIVATED");
                    else
                        runTimeLog.self.log("DEVTOOLS ACTIVATED (experimental)");
                }
                // Once the follow target is cleared, by any of the paths above, the follow marker
                // is hidden.
                if (camFollowBehaviour.gameObject.activeSelf && camFollowID == null) {
                    camFollowBehaviour.gameObject.SetActive(false);
                }
                // Mouse building is disabled over the UI, while the map is open and in
                // multiplayer.
                if (!builderUI.onUI) {
                    if (planetHandler.self == null || !planetHandler.self.mapMenu.activeSelf) {
                        if (!multiplayer) {
                            // A left press with a blueprint ghost showing submits the blueprint at
                            // p instead of starting a drag. Otherwise the drag start is recorded
                            // and the asteroid and hyperdrive hover actions are handled. Each
                            // press flips chargingHyperdrive and shows its new state.
                            if (UnityEngine.Input.GetKeyDown(KeyCode.Mouse0)) {
                                if (blueprintGhoster.rendering) {
                                    blueprintGhoster.self.submitBlueprint(p);
                                } else {
                                    dragStart = new cord(p, 0, 0, 0);
                                    updateGhostCells();
                                    if (showingAsteroid) {
                                        mineAsteroid();
                                    }
                                    if (showingHyperdrive) {
                                        chargingHyperdrive = !chargingHyperdrive;
                                        string temp = chargingHyperdrive ? "<color=lime>CHARGING</color>" : "<color=red>NOT CHARGING</color>";
                                        builderUI.self.showTooltipTitle(temp+System.Environment.NewLine+"<color=grey>(Left click to toggle)</color>");
                                    }
                                }
                            }
                            else if (Input.GetKey(KeyCode.Mouse0)) {
                                // Ghost cells are rebuilt only when p differs from lastx, lasty
                                // and lastz, not on every held frame. This applies while a
                                // placement is active or during the type 8 selection that is
                                // copied on release. Types 4 and 5 also refresh their ghosts once
                                // a drag has begun.
                                if (placingNumber > 0 || placingType == 8) {
                                    if (lastx != p.x || lasty != p.y || lastz != p.z) {
                                        hideGhostCells();
                                        allDraggedTiles = getCellsBetweenPoints(dragStart, p);
                                        placeGhostCells(allDraggedTiles);
                                        if (dragStart.x != -1 && dragStart.y != -1) {
                                            if (placingType == 4 || placingType == 5) {
                                                updateGhostCells();
                                            }
                                        }
                                        lastx = p.x;
                                        lasty = p.y;
                                        lastz = p.z;
                                    }
                                }
                            }
                            // Rotation cycles through 0, 1, 2, 3 and back to 0. Ghosts are
                            // refreshed only for types 1, 4 and 5 while a drag is in progress.
                            if (UnityEngine.Input.GetKeyDown(options.rotateKey) && !inputDetector.isInputSelected()) {
                                rotation++;
                                if (rotation > 3) {
                                    rotation = 0;
                                }
                                if (dragStart.x != -1 && dragStart.y != -1) {
                                    if (placingType == 1 || placingType == 4 || placingType == 5) {
                                        updateGhostCells();
                                    }
                                }
                            }
                            // A right press stops placing and closes the clearance, quarter and
                            // docking menus. The same press also starts the drag-pan above.
                            if (UnityEngine.Input.GetKeyDown(KeyCode.Mouse1)) {
                                stopPlacing();
                                if (builderUI.self.clearanceMenu != null && builderUI.self.clearanceMenu.activeSelf) {
                                    builderUI.self.toggleClearanceMenu();
                                }
                                if (builderUI.self.quarterMenu != null && builderUI.self.quarterMenu.activeSelf) {
                                    builderUI.self.hideQuarterMenu();
                                }
                                if (builderUI.self.dockingMenu != null && builderUI.self.dockingMenu.activeSelf) {
                                    builderUI.self.toggleDockingMenu(false);
                                }
                            }
                            // In devTools mode, 1 flips every hideUIgroup object, 9 calls
                            // saveDebris at p, and 8 calls spawnRuins at p.
                            if (devTools) {
                                if (UnityEngine.Input.GetKeyDown(KeyCode.Alpha1)) {
                                    hideUI();
                                }
                                if (UnityEngine.Input.GetKeyDown(KeyCode.Alpha9)) {
                                    saveDebris(p);
                                }
                                if (UnityEngine.Input.GetKeyDown(KeyCode.Alpha8)) {
                                    spawnRuins(p);
                                }
                            }
                        }
                    }
                }
                // The release check sits outside the UI and multiplayer gate, so letting go over
                // UI still finishes a drag. A dragStart x or y of -1 means no drag is active. Type
                // 8 copies the cells to blueprints, and type 10 calls alertAtCell at p with 25.
                // Any other type calls tryMouseDown on each cell with placing set.
                if (UnityEngine.Input.GetKeyUp(KeyCode.Mouse0)) {
                    if (dragStart.x != -1 && dragStart.y != -1) {
                        List<cord> cellGroup = new List<cord>();
                        cellGroup = getCellsBetweenPoints(dragStart, p);
                        // allDraggedTiles holds the final group while the per-cell calls run and
                        // is emptied afterward. dragStart then goes back to the -1 state and the
                        // ghosts are hidden.
                        allDraggedTiles.Clear();
                        allDraggedTiles.AddRange(cellGroup);
                        if (placingType == 8) {
                            blueprints.self.copySelection(cellGroup);
                        } else if (placingType == 10) {
                            builderUI.self.alertAtCell(p, 25);
                        } else {
                            for (int i = 0; i < cellGroup.Count; i++) {
                                placing = true;
                                tryMouseDown(cellGroup[i], placingType, placingNumber, rotation, true);
                            }
                        }
                        allDraggedTiles.Clear();
                        dragStart = new cord(-1, -1, -1);
                        hideGhostCells();
                    }
                }
            }
        }
        // The log toggle is outside every gate, so it works even with menus open or while loading.
        if (UnityEngine.Input.GetKeyDown(KeyCode.BackQuote)) {
            runTimeLog.self.toggleLog();
        }
        // An axis not driven by a key this frame moves toward zero by cameraSensitivity *
        // camAcceleration and stops at zero rather than crossing it. Edge scrolling does not set
        // these flags, so its velocity also decays here and is set again only once it reaches
        // zero.
        if (!canHorizontal) {
            if (moveX > 0) {
                moveX -= options.cameraSensitivity * camAcceleration;
                if (moveX < 0) {
                    moveX = 0;
                }
            } else if (moveX < 0) {
                moveX += options.cameraSensitivity * camAcceleration;
                if (moveX > 0) {
                    moveX = 0;
                }
            }
        }
        if (!canVertical) {
            if (moveY > 0) {
                moveY -= options.cameraSensitivity * camAcceleration;
                if (moveY < 0) {
                    moveY = 0;
                }
            } else if (moveY < 0) {
                moveY += options.cameraSensitivity * camAcceleration;
                if (moveY > 0) {
                    moveY = 0;
                }
            }
        }
    }


    /// <summary>
    /// Each object's active state is flipped on its own, so objects that start in mixed states stay
    /// mixed after the toggle.
    /// </summary>
    public void hideUI() {
        for (int i = 0; i<hideUIgroup.Length; i++) {
            hideUIgroup[i].SetActive(!hideUIgroup[i].activeSelf);
        }
    }

    /// <summary>
    /// The body is empty, so calling it does nothing. The drag release in Update calls tryMouseDown
    /// for each cell instead.
    /// </summary>
    public void tryMouseUp(cord pos, int type, int num, List<cord> cellGroup) {
    }
}

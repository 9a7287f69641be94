/*
 * Runs the in-game Escape menu and decides what the Escape key does. Each press handles only the
 * first matching case in a fixed priority order, and the pause menu is opened or closed only when
 * nothing else is open. Opening the menu stores Time.timeScale in lastSpeed and sets speed 0
 * through builderUI, and resume or closing restores that speed. The exit buttons only reveal
 * confirmation objects, and the confirm methods do the scene load or quit. Start publishes the
 * instance as self and creates the AudioSource that playSound uses.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

public class gameUI : MonoBehaviour
{
	public GameObject escMenu;

    /// <summary>
    /// The Escape handler turns this panel back on when it closes the load, save, options or
    /// achievements menu, so that the pause menu is left open underneath.
    /// </summary>
    public GameObject escMenuPanel;

    /// <summary>
    /// Confirmation objects shown by the exit buttons; they are hidden again whenever the menu
    /// closes.
    /// </summary>
    public GameObject exitToMainMenu;

    public GameObject exitGame;

    public static gameUI self;

    /// <summary>
    /// Time.timeScale captured when the pause menu opens, and restored by resume or by closing
    /// through toggleMenu.
    /// </summary>
    float lastSpeed;
   
    public static bool menuOpen = false;
    AudioSource aud;
    void Start()
    {
        self = this;
        // Reset here because static fields keep their value across scene loads.
        menuOpen = false;
        aud = gameObject.AddComponent<AudioSource>();
        // Volume is the product of the two settings: a sound volume of 0.5 with a master volume of
        // 0.8 gives 0.4.
        aud.volume = options.soundVolume * options.masterVolume;
        AudioHandler.SoundSources.Add(aud);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // If both the menu and its main panel are visible, the pause menu is on top and Escape
            // resumes. If the panel is hidden, a sub-menu is over it and the press falls through
            // to the chain below.
            if (escMenu.activeSelf && escMenuPanel.activeSelf)
            {
                resume();
            } else
            {
                // The selection is cleared on every other Escape press, before one case is chosen.
                inputDetector.deselect();
                // A nonzero placing number or type means a placement is in progress. Cancelling it
                // takes priority over closing any menu, and the build menu is closed along with
                // it.
                if(playerBuilder.self.placingNumber != 0 || playerBuilder.self.placingType != 0)
                {
                    playerBuilder.self.stopPlacing();
                    if (builderUI.self.buildMenu.activeSelf)
                    {
                        builderUI.self.toggleBuildMenu();
                    }
                }
                else if (EventSystemHandler.self.eventPanel.activeSelf)
                {
                    builderUI.self.closeComms();
                } else if (builderUI.self.commsPanel.activeSelf)
                {
                    builderUI.self.toggleComms();
                } else if (builderUI.self.buildMenu.activeSelf)
                {
                    builderUI.self.toggleBuildMenu();
                } else if (builderUI.self.hierarchyMenu.activeSelf)
                {
                    builderUI.self.toggleHierarchyMenu();
                } else if (builderUI.self.researchMenu.activeSelf)
                {
                    builderUI.self.toggleResearchMenu();
                }else if(inventory.self.inventoryMenu.activeSelf)
                {
                    inventory.self.toggleInventoryMenu();
                } else if(saveAndLoad.self.loadMenu.activeSelf)
                {
                    saveAndLoad.self.toggleLoadMenuInGame();
                    escMenuPanel.SetActive(true);
                } else if(saveAndLoad.self.saveMenu.activeSelf)
                {
                    saveAndLoad.self.toggleSaveMenu(escMenu);
                    escMenuPanel.SetActive(true);
                } else if(options.self.menu.activeSelf)
                {
                    options.self.menu.SetActive(false);
                    escMenuPanel.SetActive(true);
                } else if (achievements.self.menu.activeSelf)
                {
                    achievements.self.toggleMenuInGame();
                    escMenuPanel.SetActive(true);
                } else if (trader.trading)
                {
                    // Trading and the meep list are closed through closeAllMenus rather than
                    // through a single toggle.
                    builderUI.self.closeAllMenus(null);
                } else if (builderUI.self.meepMenuList.activeSelf)
                {
                    builderUI.self.closeAllMenus(null);
                } else if (builderUI.self.dockingMenu.activeSelf)
                {
                    builderUI.self.dockingMenu.SetActive(false);
                } else if (builderUI.self.dockingMainMenu.activeSelf)
                {
                    builderUI.self.dockingMainMenu.SetActive(false);
                } else if (builderUI.self.meepMenuSetup.activeSelf)
                {
                    builderUI.self.meepMenuSetup.SetActive(false);
                }
                else if (builderUI.self.dockingConstructionMenu.activeSelf)
                {
                    builderUI.self.dockingConstructionMenu.SetActive(false);
                } else if (shipHandler.self.listMenu.activeSelf)
                {
                    shipHandler.self.toggleMenu();
                } else if (planetHandler.self.mapMenu.activeSelf)
                {
                    planetHandler.self.toggleMapMenu();
                } else if (builderUI.self.blueprintMenu != null && builderUI.self.blueprintMenu.activeSelf)
                {
                    builderUI.self.blueprintMenu.SetActive(false);
                } else if(shipHandler.self.menu != null && shipHandler.self.menu.activeSelf)
                {
                    shipHandler.self.toggleMenu();
                } else if(runTimeLog.self.logMenu.activeSelf)
                {
                    runTimeLog.self.toggleLog();
                }
                else
                {
                    // Nothing else was open, so Escape opens or closes the pause menu itself.
                    toggleMenu();
                }
            }            
        }       
    }

    public void playSound(AudioClip sf)
    {
        aud.PlayOneShot(sf);
    }

    public void toggleOptions()
    {
        options.self.toggleMenuFromGame();
    }

    public void toggleMainPanel()
    {
        escMenuPanel.SetActive(!escMenuPanel.activeSelf);
    }
     
    /// <summary>
    /// Flips the pause menu and its panel together. Opening saves the current time scale and pauses
    /// through setSpeed(0). Closing restores the saved speed and hides both exit confirmations, so
    /// they are not showing the next time the menu opens.
    /// </summary>
    public void toggleMenu()
    {
        escMenu.SetActive(!escMenu.activeSelf);
        escMenuPanel.SetActive(escMenu.activeSelf);
        menuOpen = escMenu.activeSelf;
        if (escMenu.activeSelf)
        {
            lastSpeed = Time.timeScale;
            builderUI.self.setSpeed(0);
        }
        else
        {
            builderUI.self.setSpeed(lastSpeed);
        }
        menuOpen = true;
        if (!escMenu.activeSelf)
        {
            exitToMainMenu.SetActive(false);
            exitGame.SetActive(false);
        }
    }

    /// <summary>
    /// Closes the menu whatever state it is in and restores lastSpeed, so it relies on toggleMenu
    /// having stored that speed when the menu opened.
    /// </summary>
    public void resume()
    {
        escMenu.SetActive(false);
        exitToMainMenu.SetActive(false);
        exitGame.SetActive(false);
        menuOpen = false;
        builderUI.self.setSpeed(lastSpeed);
    }

    /// <summary>
    /// Only reveals the confirmation; confirmExitMainMenu does the actual scene load.
    /// </summary>
    public void exitToMainMenuButton()
    {
        exitToMainMenu.SetActive(true);
    }

    public void exitGameButton()
    {
        exitGame.SetActive(true);
    }

    public void confirmExitMainMenu()
    {
        // The scene is loaded by name, so a scene called title must be in the build settings.
        SceneManager.LoadScene("title");
    }

    public void confirmExitGame()
    {
        // Application.Quit has no effect when running in the Unity editor.
        Application.Quit();
    }

    public void hideExitDialog()
    {
        exitToMainMenu.SetActive(false);
        exitGame.SetActive(false);
    }

   

   
}

/*
 * Drives the title screen's panels by setting the "isOpen" bool on each panel's Animator, and
 * keeps the last awakened instance in the static self. Start takes each panel's GameObject from
 * its Animator, lays out the changelog text once, and closes or shows the starting set of panels.
 * It then runs OpenTitle, which waits for the screen fader to finish before raising the main and
 * misc panels. Most Open/Close pairs swap isOpen between two Animators, so one panel slides out as
 * another slides in; the load and options panels also raise a click blocker. The changelog and
 * language panels are toggled by coroutines that share changeLogOpen and langsOpen, so only one of
 * the two is shown at a time.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class TitleMenuController : MonoBehaviour
{


    // Mechanics
    private GameObject screenFader;
    /// <summary>
    /// The private panel objects stay null until Start fills them from their Animators, so the
    /// editor keys in Update and any button handler depend on Start having run.
    /// </summary>
    private GameObject clickBlock;
    private GameObject mainBtns;
    private GameObject sandboxBtns;
    private GameObject changeLog;
    public Text changeLogBtnText;
    private GameObject languages;
    public Text langsBtnText;
    private GameObject miscPanel;
    private GameObject diffPanel;
    private GameObject loadPanel;
    private GameObject achievePanel;
    private GameObject optionsPanel;
    private GameObject resolutionConfirm;
    private GameObject keybindConfirm;
    private GameObject loadDeleteConfirm;
    private GameObject loadConfirm;
    private GameObject modsPanel;
    private GameObject missLangPanel;
    /// <summary>
    /// Though public, this is overwritten in Start with tutorialAnim's GameObject, so any object
    /// assigned in the Inspector is replaced.
    /// </summary>
    public GameObject tutorialPanel;
    /// <summary>
    /// Unlike the other panels this has no Animator; Start hides it and OpenLoadingScreen only
    /// activates it.
    /// </summary>
    public GameObject loadingScreen;

    [SerializeField] private Animator faderAnim;
    [SerializeField] private Animator cbAnim;
    [SerializeField] private Animator mainAnim;
    [SerializeField] private Animator sandboxAnim;
    [SerializeField] private Animator changeAnim;
    [SerializeField] private Animator langsAnim;
    [SerializeField] private Animator miscAnim;
    [SerializeField] private Animator diffAnim;
    [SerializeField] private Animator loadAnim;
    [SerializeField] private Animator achieveAnim;
    [SerializeField] private Animator optionsAnim;
    [SerializeField] private Animator resoAnim;
    [SerializeField] private Animator keybindAnim;
    [SerializeField] private Animator loadDeleteConfirmAnim;
    [SerializeField] private Animator loadConfirmAnim;
    [SerializeField] private Animator modsAnim;
    [SerializeField] private Animator missLangAnim;
    [SerializeField] private Animator tutorialAnim;

    /// <summary>
    /// Becomes true as soon as the changelog opens and stays true until CloseChangeLog finishes its
    /// closing animation; OpenLanguageCoroutine polls it to wait for that.
    /// </summary>
    private bool changeLogOpen;
    /// <summary>
    /// The language counterpart of changeLogOpen; it is cleared only at the end of CloseLangs, and
    /// OpenChangeLogCoroutine waits on it.
    /// </summary>
    private bool langsOpen;

    [SerializeField] private changeLogLoader changeLogLoaderScript;
    [SerializeField] private RectTransform changeLogRect;

    /// <summary>
    /// Assigned in Awake, so with more than one instance the last one to wake is the one that
    /// others reach.
    /// </summary>
    public static TitleMenuController self;

    void Awake()
    {
        self = this;
    }

    void Update()
    {
        // These debug keys work only in the editor: O hides the main, sandbox and misc panels, P
        // asks planetHandler for a new title-screen body, and B asks CameraController for a random
        // background.
        if (Application.isEditor)
        {
            if (Input.GetKeyDown(KeyCode.O))
            {
                mainBtns.SetActive(false);
                sandboxBtns.SetActive(false);
                miscPanel.SetActive(false);
            }

            if (Input.GetKeyDown(KeyCode.P))
            {
                planetHandler.self.generateTitleScreenBody();
            }

            if(Input.GetKeyDown(KeyCode.B))
            {
                CameraController.self.randomBackground();
            }
        }
    }

    // Use this for initialization
    void Start()
    {

        // Every Animator field must be assigned in the Inspector, because each panel object is
        // read from its Animator's GameObject.
        screenFader = faderAnim.gameObject;
        clickBlock = cbAnim.gameObject;
        mainBtns = mainAnim.gameObject;
        sandboxBtns = sandboxAnim.gameObject;
        changeLog = changeAnim.gameObject;
        languages = langsAnim.gameObject;
        miscPanel = miscAnim.gameObject;
        diffPanel = diffAnim.gameObject;
        loadPanel = loadAnim.gameObject;
        achievePanel = achieveAnim.gameObject;
        optionsPanel = optionsAnim.gameObject;
        resolutionConfirm = resoAnim.gameObject;
        keybindConfirm = keybindAnim.gameObject;
        loadDeleteConfirm = loadDeleteConfirmAnim.gameObject;
        loadConfirm = loadConfirmAnim.gameObject;
        modsPanel = modsAnim.gameObject;
        missLangPanel = missLangAnim.gameObject;
        tutorialPanel = tutorialAnim.gameObject;

        // The changelog is switched on only long enough to write its text and force an immediate
        // layout rebuild, so its RectTransform already has its final size the first time it opens.
        changeLog.SetActive(true);
        changeLogLoaderScript.writeChangeLog();
        LayoutRebuilder.ForceRebuildLayoutImmediate(changeLogRect);
        changeLog.SetActive(false);

        // isOpen is cleared on these Animators before their objects are activated below, so each
        // panel starts in its closed state; OpenTitle raises the main and misc panels later.
        mainAnim.SetBool("isOpen", false);
        sandboxAnim.SetBool("isOpen", false);
        diffAnim.SetBool("isOpen", false);
        loadAnim.SetBool("isOpen", false);
        achieveAnim.SetBool("isOpen", false);
        modsAnim.SetBool("isOpen", false);
        keybindAnim.SetBool("isOpen", false);
        missLangAnim.SetBool("isOpen", false);

        mainBtns.SetActive(true);
        clickBlock.SetActive(false);
        sandboxBtns.SetActive(true);
        diffPanel.SetActive(false);
        miscPanel.SetActive(true);
        changeLog.SetActive(false);
        languages.SetActive(false);
        achievePanel.SetActive(false);
        loadPanel.SetActive(false);
        optionsPanel.SetActive(false);
        resolutionConfirm.SetActive(false);
        keybindConfirm.SetActive(false);
        loadDeleteConfirm.SetActive(false);
        loadConfirm.SetActive(false);
        modsPanel.SetActive(false);
        loadingScreen.SetActive(false);
        missLangPanel.SetActive(false);

        // The fader stays active so its animation plays, and OpenTitle times the panel entrance
        // against it.
        screenFader.SetActive(true);

        // Stopping by name first keeps a repeated Start from running two copies; a coroutine
        // started by string can only be stopped by that same string.
        StopCoroutine("OpenTitle");
        StartCoroutine("OpenTitle");
    }

    IEnumerator OpenTitle()
    {
        mainAnim.SetBool("isOpen", false);
        miscAnim.SetBool("isOpen", false);
        sandboxAnim.SetBool("isOpen", false);

        // This waits until the fader's base-layer state has played through once (normalizedTime
        // reaches 1) and no transition is pending. For example, a one-second fade keeps the panels
        // closed for about a second.
        while (faderAnim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1 || faderAnim.IsInTransition(0))
        {
            yield return null;
        }
        // The sandbox panel stays closed here; it opens only through OpenSandbox.
        mainAnim.SetBool("isOpen", true);
        miscAnim.SetBool("isOpen", true);
    }

    // Sandbox
    public void OpenSandbox()
    {
        mainAnim.SetBool("isOpen", false);
        sandboxAnim.SetBool("isOpen", true);
    }

    public void CloseSandbox()
    {
        sandboxAnim.SetBool("isOpen", false);
        mainAnim.SetBool("isOpen", true);
    }

    // Difficulty Panel
    public void OpenDiffPanel()
    {
        diffPanel.SetActive(true);
        sandboxAnim.SetBool("isOpen", false);
        diffAnim.SetBool("isOpen", true);
    }

    public void OpenDiffPanelCampaign()
    {
        // This marks the next game as a campaign; titleUI.startGame reads the flag to choose the
        // campaign system and scene. CloseDiffPanel clears it again, so backing out returns to
        // sandbox mode.
        Campaign.doingCampaign = true;
        diffPanel.SetActive(true);
        sandboxAnim.SetBool("isOpen", false);
        diffAnim.SetBool("isOpen", true);
    }

    public void CloseDiffPanel()
    {
        diffAnim.SetBool("isOpen", false);
        sandboxAnim.SetBool("isOpen", true);
        Campaign.doingCampaign = false;
    }

    // Load Panel
    public void OpenLoadPanel()
    {
        // The click blocker is activated and animated open behind the load panel; CloseLoadPanel
        // clears its isOpen and deactivates it in the same call.
        clickBlock.SetActive(true);
        loadPanel.SetActive(true);
        cbAnim.SetBool("isOpen", true);
        mainAnim.SetBool("isOpen", false);
        loadAnim.SetBool("isOpen", true);
    }

    public void CloseLoadPanel()
    {
        loadAnim.SetBool("isOpen", false);
        cbAnim.SetBool("isOpen", false);
        mainAnim.SetBool("isOpen", true);
        clickBlock.SetActive(false);
    }
    
    // Load Delete Confirmation
    public void OpenLoadDeleteConfirm()
    {
        // The confirmation replaces the load panel instead of stacking on it: load slides out
        // while the confirm slides in, and the Close method reverses the swap.
        loadDeleteConfirm.SetActive(true);
        loadAnim.SetBool("isOpen", false);
        loadDeleteConfirmAnim.SetBool("isOpen", true);
    }

    public void CloseLoadDeleteConfirm()
    {
        loadDeleteConfirmAnim.SetBool("isOpen", false);
        loadAnim.SetBool("isOpen", true);
    }

    // Load Confirm
    public void OpenLoadConfirm()
    {
        loadConfirm.SetActive(true);
        loadAnim.SetBool("isOpen", false);
        loadConfirmAnim.SetBool("isOpen", true);
    }

    public void CloseLoadConfirm()
    {
        loadConfirmAnim.SetBool("isOpen", false);
        loadAnim.SetBool("isOpen", true);
    }

    public void OpenLoadingScreen()
    {
        loadingScreen.SetActive(true);
    }

    // Achievements
    public void OpenAchievePanel()
    {
        achievePanel.SetActive(true);
        sandboxAnim.SetBool("isOpen", false);
        achieveAnim.SetBool("isOpen", true);
        // The slots are refreshed on every opening, after the panel is activated, so the panel
        // reflects the current state of achievements.
        achievements.self.updateSlots();
    }

    public void CloseAchievePanel()
    {
        achieveAnim.SetBool("isOpen", false);
        sandboxAnim.SetBool("isOpen", true);
    }

    // Options
    public void OpenOptionsPanel()
    {
        optionsPanel.SetActive(true);
        clickBlock.SetActive(true);
        cbAnim.SetBool("isOpen", true);
        mainAnim.SetBool("isOpen", false);
        optionsAnim.SetBool("isOpen", true);
    }

    public void CloseOptionsPanel()
    {
        // The options are saved before the panel animates closed; the resolution and keybind
        // confirms return to options without passing through here.
        dataController.saveOptionsData();
        cbAnim.SetBool("isOpen", false);
        optionsAnim.SetBool("isOpen", false);
        mainAnim.SetBool("isOpen", true);
        clickBlock.SetActive(false);
    }

    // Resolution Confirm Panel
    public void OpenResolutionConfirm()
    {
        resolutionConfirm.SetActive(true);
        optionsAnim.SetBool("isOpen", false);
        resoAnim.SetBool("isOpen", true);
    }

    public void CloseResolutionConfirm()
    {
        resoAnim.SetBool("isOpen", false);
        optionsAnim.SetBool("isOpen", true);
    }

    // Tutorial Panel
    public void OpenTutorials()
    {
        tutorialPanel.SetActive(true);
        sandboxAnim.SetBool("isOpen", false);
        tutorialAnim.SetBool("isOpen", true);
    }

    public void CloseTutorials()
    {
        sandboxAnim.SetBool("isOpen", true);
        tutorialAnim.SetBool("isOpen", false);
    }

    // Keybind Confirm Panel
    public void OpenKeybindConfirm()
    {
        keybindConfirm.SetActive(true);
        optionsAnim.SetBool("isOpen", false);
        keybindAnim.SetBool("isOpen", true);
    }

    public void CloseKeybindConfirm()
    {
        keybindAnim.SetBool("isOpen", false);
        optionsAnim.SetBool("isOpen", true);
    }

    // Missing Language Panel
    public void OpenMissingLangPanel()
    {
        missLangPanel.SetActive(true);
        // This acts as a toggle: when isOpen is already set, a second call closes the panel. The
        // GameObject stays active either way.
        if (missLangAnim.GetBool("isOpen"))
            CloseMissingLangPanel();
        else
            missLangAnim.SetBool("isOpen", true);
    }

    public void CloseMissingLangPanel()
    {
        missLangAnim.SetBool("isOpen", false);
    }

    // Mods Panel
    public void OpenModsPanel()
    {
        modsPanel.SetActive(true);
        mainAnim.SetBool("isOpen", false);
        modsAnim.SetBool("isOpen", true);
    }

    public void CloseModsPanel()
    {
        modsAnim.SetBool("isOpen", false);
        mainAnim.SetBool("isOpen", true);
        // The mods panel is deactivated in the same call that clears its isOpen.
        modsPanel.SetActive(false);
    }

    // ChangeLog
    public void OpenChangeLog()
    {
        // The coroutine is started by reference rather than by name, so a StopCoroutine call with
        // its name would not stop it.
        StartCoroutine(OpenChangeLogCoroutine());
    }

    IEnumerator OpenChangeLogCoroutine()
    {
        // A press while the changelog is open closes it instead.
        if(changeLogOpen)
        {
            StopCoroutine("CloseChangeLog");
            StartCoroutine("CloseChangeLog");
        }
        else
        {
            // An open language panel is closed first, and this coroutine yields each frame until
            // CloseLangs clears langsOpen, so the two panels never animate over each other.
            if (langsOpen)
            {
                StopCoroutine("CloseLangs");
                StartCoroutine("CloseLangs");
                while (langsOpen)
                {
                    yield return null;
                }
            }
            changeLog.SetActive(true);
            changeAnim.SetBool("isOpen", true);
            changeLogBtnText.text = "CLOSE";
            changeLogOpen = true;
        }
    }

    IEnumerator CloseChangeLog()
    {
        changeAnim.SetBool("isOpen", false);
        // The short realtime wait gives the Animator time to leave the open state. Checked at
        // once, the open state's normalizedTime could already be past 1, and the loop would end
        // before the closing animation plays.
        yield return new WaitForSecondsRealtime(.05f);
        while (changeAnim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1 || changeAnim.IsInTransition(0))
        {
            yield return null;
        }
        // The button text, the flag and the panel are reset only after the animation ends, which
        // is the moment OpenLanguageCoroutine waits for.
        changeLogBtnText.text = "CHANGELOG";
        changeLogOpen = false;
        changeLog.SetActive(false);
    }

    // Languages
    public void OpenLanguage()
    {
        StartCoroutine(OpenLanguageCoroutine());
    }

    IEnumerator OpenLanguageCoroutine()
    {
        // This mirrors OpenChangeLogCoroutine with the roles swapped: a press while open closes
        // the panel, and an open changelog is closed and waited out first.
        if (langsOpen)
        {
            StopCoroutine("CloseLangs");
            StartCoroutine("CloseLangs");
        }
        else
        {
            if (changeLogOpen)
            {
                StopCoroutine("CloseChangeLog");
                StartCoroutine("CloseChangeLog");
                while(changeLogOpen)
                {
                    yield return null;
                }
            }
            languages.SetActive(true);
            langsAnim.SetBool("isOpen", true);
            langsBtnText.text = "CLOSE";
            langsOpen = true;
        }
    }

    IEnumerator CloseLangs()
    {
        langsAnim.SetBool("isOpen", false);
        // This realtime wait serves the same purpose as the one in CloseChangeLog: it lets the
        // Animator leave the open state before the loop checks normalizedTime.
        yield return new WaitForSecondsRealtime(.05f);
        while (langsAnim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1 || langsAnim.IsInTransition(0))
        {
            yield return null;
        }
        langsBtnText.text = "LANGUAGE";
        langsOpen = false;
        languages.SetActive(false);
    }

}

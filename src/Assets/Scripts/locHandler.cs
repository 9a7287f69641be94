/*
 * Loads translated message tables and rewrites on-screen UI text with them. There are four
 * categories (UI, tips, Meep and input), and each keeps two parallel arrays. The refs array is
 * split on '@' from a built-in *_refs resource, and the messages array is split on '@' from the
 * language's file. A lookup turns English text into a key with msgToRef, finds that key's index in
 * refs, and returns the message at the same index. Awake reads the saved language, then initialise
 * fills all four pairs and calls translateUI, which translates and rescales every Text in the
 * active scene. In the editor, lookups pass text through unchanged, and the add/make helpers write
 * English lines and ref files under persistentDataPath instead.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class locHandler : MonoBehaviour
{
    /// <summary>
    /// UIrefs[i] is the key whose translation is UImsgs[i]. Both come from splitting on '@', so
    /// entries in the refs file and the language file must appear in the same order.
    /// </summary>
    static string[] UIrefs;
    static string[] UImsgs;

    /// <summary>
    /// Same parallel layout as the UI pair, for tips; filled by initialise and read by
    /// getTIPtranslation.
    /// </summary>
    static string[] tiprefs;
    static string[] tipmsgs;

    /// <summary>
    /// Same parallel layout, for Meep text; read by getMeeptranslation.
    /// </summary>
    static string[] meeprefs;
    static string[] meepmsgs;

    /// <summary>
    /// Same parallel layout, for input text; read by getInputTranslation.
    /// </summary>
    static string[] inputrefs;
    static string[] inputmsgs;

    /// <summary>
    /// Indexed by position in langs, so the inspector order of flags must follow langs, with one
    /// sprite per entry.
    /// </summary>
    public Sprite[] flags;
    public Image currentflag;

    /// <summary>
    /// Awake only adopts a saved language found in this list. The name also builds the resource
    /// paths, for example "French" loads Langs/French/French_UI.
    /// </summary>
    List<string> langs = new List<string> { "English",
                                            "French",
                                            "German",
                                            "Spanish",
                                            "Polish",
                                            "Italian",
                                            "Chinese",
                                            "Japanese",
                                            "Korean",
                                            "Test",
                                            "Russian",
                                            "Portuguese",
                                            "Hungarian" };

    public void toggleMenu(GameObject menu)
    {
        menu.SetActive(!menu.activeSelf);
    }
    /// <summary>
    /// Does nothing if the language is unchanged. Otherwise it stores the name under the "language"
    /// key that Awake reads and reloads "title". No tables are loaded here, so the switch only
    /// takes effect when initialise runs again.
    /// </summary>
    public void changeLanguage(string newLanguage)
    {
        if (currentLanguage == newLanguage) return;
        currentLanguage = newLanguage;
        PlayerPrefs.SetString("language", currentLanguage);
        SceneManager.LoadScene("title");
    }

    static bool shownWarning = false;
    /// <summary>
    /// Fills all four ref/message pairs for currentLanguage, then translates the scene. Because
    /// every table is static, the last call decides which language all later lookups use.
    /// </summary>
    public static void initialise()
    {
        if 
        (
            currentLanguage == "Test"   //if it's the test language, load from Application data folder instead of built in resources
        )
        {
            // The same folder the editor helpers write into.
            string langPath = System.IO.Path.Combine(Application.persistentDataPath, "langs");

            //load english first, so a message file the test language lacks stays in english
            currentLanguage = "English";
            // With currentLanguage set to "English", the nested call takes the normal branch and
            // finishes with its own translateUI call before any Test values are applied.
            initialise();
            // Restored so the font configuration and later calls take the Test paths.
            currentLanguage = "Test";

            //revert back to english if the folder doesn't exist
            if (!Directory.Exists(langPath))
            {
                // With the folder absent, none of the File.Exists checks below succeed, so the
                // English pairs from the nested call stay in place.
                currentLanguage = "English";
            }

            /*UI MESSAGES */
            {
                //get UI messages file
                string msgpath = System.IO.Path.Combine(langPath, "Test_UI.txt");
                // Refs and messages are replaced together only when the file exists; otherwise the
                // English pair stays, keeping both arrays from the same load.
                if (File.Exists(msgpath))
                {
                    string filestr = File.ReadAllText(msgpath);

                    //load refs file
                    string refs = Resources.Load<TextAsset>("Langs/UI_refs").text;
                    // Line breaks are stripped from keys only. Message entries keep theirs until
                    // lookup trims the leading ones.
                    refs = removeLines(refs);
                    // Example: refs text "\nPlay@\nQuit" becomes "Play@Quit", which splits to
                    // ["Play","Quit"].
                    UIrefs = refs.Split('@');
                    //load messages, split into array
                    UImsgs = filestr.Split('@');
                    //make sure length of msgs matches that of refs
                    if (UImsgs.Length != UIrefs.Length) {
                    }
                }
                else
                {
                }
            }

            /*TIP MESSAGES */
            {
                //get TIP messages file
                string msgpath = System.IO.Path.Combine(langPath, "Test_TIPS.txt");
                // Same pattern as the UI block, for the tip pair.
                if (File.Exists(msgpath))
                {
                    string filestr = File.ReadAllText(msgpath);

                    //load refs file
                    string refs = Resources.Load<TextAsset>("Langs/TIPS_refs").text;
                    refs = removeLines(refs);
                    tiprefs = refs.Split('@');
                    //load messages, split into array
                    tipmsgs = filestr.Split('@');
                    //make sure length of msgs matches that of refs
                    if (tipmsgs.Length != tiprefs.Length)
                    {
                    }
                }
                else
                {
                }
            }

            /*MEEP MESSAGES */

            {

                //get Meep messages file

                string msgpath = System.IO.Path.Combine(langPath, "Test_Meeps.txt");

                // Same pattern, for the Meep pair.
                if (File.Exists(msgpath))
                {

                    string filestr = File.ReadAllText(msgpath);


                    //load refs file

                    string refs = Resources.Load<TextAsset>("Langs/Meeps_refs").text;

                    refs = removeLines(refs);

                    meeprefs = refs.Split('@');

                    //load messages, split into array

                    meepmsgs = filestr.Split('@');

                    //make sure length of msgs matches that of refs

                    if (meepmsgs.Length != meeprefs.Length)

                    {

                    }

                }

            }

            /*INPUT MESSAGES */
            {
                //get INPUT messages file
                string msgpath = System.IO.Path.Combine(langPath, "Test_input.txt");
                // Same pattern, for the input pair.
                if (File.Exists(msgpath))
                {
                    string filestr = File.ReadAllText(msgpath);
                    //load refs file
                    string refs = Resources.Load<TextAsset>("Langs/input_refs").text;
                    refs = removeLines(refs);
                    inputrefs = refs.Split('@');
                    //load messages, split into array
                    inputmsgs = filestr.Split('@');
                    //make sure length of msgs matches that of refs
                    if (inputmsgs.Length != inputrefs.Length)
                    {
                    }
                }
                else
                {
                }
            }
        }
        else
        {
            //     NORMAL      //
            /*UI MESSAGES */
            {
                //get UI messages file
                string filestr = Resources.Load<TextAsset>("Langs/" + currentLanguage + "/" + currentLanguage + "_UI").text;
                //load refs file
                string refs = Resources.Load<TextAsset>("Langs/UI_refs").text;
                // Resources.Load returns null for a missing asset, so each language needs all four
                // message files under Langs/<name>/.
                refs = removeLines(refs);
                UIrefs = refs.Split('@');
                //load messages, split into array
                UImsgs = filestr.Split('@');
                //make sure length of msgs matches that of refs
                if (UImsgs.Length != UIrefs.Length)
                {
                    // Loading continues after a mismatch. Lookups check the message array length
                    // before indexing, so with 120 refs and 119 messages, a hit on the last key
                    // logs an error and falls back to the English text.
                    Debug.LogError("!!! WARNING !!! _UI.txt has an incorrect number of '@' incomplete or mistakenly formatted (should have " + UIrefs.Length + " but has " + UImsgs.Length + ")" + System.Environment.NewLine);
                }
            }


            /*TIP MESSAGES */
            {
                //get TIP messages file
                string filestr = Resources.Load<TextAsset>("Langs/" + currentLanguage + "/" + currentLanguage + "_TIPS").text;
                //load refs file
                string refs = Resources.Load<TextAsset>("Langs/TIPS_refs").text;
                refs = removeLines(refs);
                // Keys for tips, one per '@'-separated entry.
                tiprefs = refs.Split('@');
                //load messages, split into array
                tipmsgs = filestr.Split('@');
                //make sure length of msgs matches that of refs
                if (tipmsgs.Length != tiprefs.Length)
                {
                    Debug.LogError("!!! WARNING !!! _TIPS.txt has an incorrect number of '@' incomplete or mistakenly formatted (should have " + tiprefs.Length + " but has " + tipmsgs.Length + ")" + System.Environment.NewLine);
                }
            }

            /*MEEP MESSAGES */
            {
                //get Meep messages file
                string filestr = Resources.Load<TextAsset>("Langs/" + currentLanguage + "/" + currentLanguage + "_Meeps").text;
                //load refs file
                string refs = Resources.Load<TextAsset>("Langs/Meeps_refs").text;
                refs = removeLines(refs);
                // Keys for Meep text, one per '@'-separated entry.
                meeprefs = refs.Split('@');
                //load messages, split into array
                meepmsgs = filestr.Split('@');
                //make sure length of msgs matches that of refs
                if (meepmsgs.Length != meeprefs.Length)
                {
                    Debug.LogError("!!! WARNING !!! _Meeps.txt has an incorrect number of '@' incomplete or mistakenly formatted (should have " + meeprefs.Length + " but has " + meepmsgs.Length + ")" + System.Environment.NewLine);
                }
            }

            /*INPUT MESSAGES */
            {
                //get INPUT messages file
                string filestr = Resources.Load<TextAsset>("Langs/" + currentLanguage + "/" + currentLanguage + "_input").text;
                //load refs file
                string refs = Resources.Load<TextAsset>("Langs/input_refs").text;
                refs = removeLines(refs);
                // Keys for input text, one per '@'-separated entry.
                inputrefs = refs.Split('@');
                //load messages, split into array
                inputmsgs = filestr.Split('@');
                //make sure length of msgs matches that of refs
                if (inputmsgs.Length != inputrefs.Length)
                {
                    Debug.LogError("!!! WARNING !!! _input.txt has an incorrect number of '@' incomplete or mistakenly formatted (should have " + inputrefs.Length + " but has " + inputmsgs.Length + ")" + System.Environment.NewLine);
                    // Logs the whole raw input file after the count error, so the '@' positions
                    // can be inspected.
                    Debug.Log(filestr);
                }
            }

        }
        // Runs after every initialise, including the nested English load in Test mode.
        translateUI();
    }

    static string removeLines(string msg)
    {
        // Deletes line breaks rather than turning them into spaces, so "Start\r\nGame" becomes
        // "StartGame".
        return msg = msg.Replace("\r\n", string.Empty).Replace("\n", string.Empty).Replace("\r", string.Empty).Replace(System.Environment.NewLine, string.Empty);
    }

    /// <summary>
    /// Percentages added to 100%, set by getFontConfiguration. They keep their last values whenever
    /// that method returns early or finds too few parts.
    /// </summary>
    static int fontsize = 0;
    static int linespace = 0;
    static bool bolding = true;

    /// <summary>
    /// Reads the per-language font file. English returns at once, so it never changes the current
    /// settings.
    /// </summary>
    static void getFontConfiguration()
    {
        if (currentLanguage == "English") return;

        string fail = string.Empty;
        if (currentLanguage != "Test")
        {
            fail = Resources.Load<TextAsset>("Langs/" + currentLanguage + "/" + currentLanguage + "_font").text;
        }
        else
        {
            //load test font file in Application.persistentDataPath
            string langPath = Path.Combine(Application.persistentDataPath, "langs");
            fail = Path.Combine(langPath, "Test_font.txt");
            // The file text is read only when the file exists.
            if (File.Exists(fail))
            {
                fail = File.ReadAllText(fail);
            }
        }

        fail = removeLines(fail);

        // Example: "[FONT-SIZE:10%][LINE-SPACING:-5%][BOLD:false]" becomes "10]-5]false]", which
        // splits to ["10","-5","false",""].
        fail = fail.Replace("[FONT-SIZE:", string.Empty).Replace("[LINE-SPACING:", string.Empty).Replace("[BOLD:", string.Empty).Replace("%", string.Empty);
        string[] split = fail.Split(']');
        // Fewer than three parts leaves fontsize, linespace and bolding as they were.
        if (split.Length > 2)
        {
            // A part that does not parse as an integer sets the value to 0 rather than keeping the
            // old one.
            Int32.TryParse(split[0], out fontsize);
            Int32.TryParse(split[1], out linespace);
            // Any text containing "false" turns bold off; anything else turns it back on.
            if (split[2].Contains("false")) { bolding = false; } else { bolding = true; }
        }
    }

    /// <summary>
    /// Rebuilt from the active scene by getAllTextInScene before each use.
    /// </summary>
    static List<Text> allText = new List<Text>();


    public static void getAllTextInScene()
    {
        // A fresh list on each call, so Text components from earlier scenes are dropped.
        allText = new List<Text>();

        Scene currentScene = SceneManager.GetActiveScene();
        GameObject[] root = currentScene.GetRootGameObjects();


        for (int i = 0; i < root.Length; i++)
        {
            // includeInactive is true, so hidden menus and panels are collected and translated
            // too.
            allText.AddRange(root[i].GetComponentsInChildren<Text>(true));
        }
    }

    /// <summary>
    /// In a build with English it returns at once. In the editor it always runs, and since editor
    /// lookups return text unchanged, only the font and spacing changes apply there.
    /// </summary>
    public static void translateUI()
    {
        if (currentLanguage == "English" && !Application.isEditor) { return; }
        getFontConfiguration();
        getAllTextInScene();
        // Example: fontsize 10 gives 1.1, so a size-30 font becomes (int)33.0 = 33. Results are
        // truncated toward zero.
        float percentBiggerFont = 1 + (fontsize * 0.01f);
        float percentOtherSpacing = 1 + (linespace * 0.01f);
        for (int i = 0; i < allText.Count; i++) {
            // Each call scales the current values again, so running translateUI twice on the same
            // Text applies the percentages twice. A second lookup receives already translated
            // text.
            allText[i].text = getUItranslation(allText[i].text);
            allText[i].lineSpacing = allText[i].lineSpacing * percentOtherSpacing;
            allText[i].fontSize = (int)(allText[i].fontSize * percentBiggerFont);
            // Bold is only ever removed here, never added.
            if (!bolding) { allText[i].fontStyle = FontStyle.Normal; }
        }
    }

    /*NORMAL TEXT */

    static string currentLanguage = "English";
    /*Singleton*/

    static locHandler self;
    /// <summary>
    /// Acts as a singleton: a newer instance destroys the earlier one's GameObject and takes over
    /// the static reference, and DontDestroyOnLoad keeps it across scene loads.
    /// </summary>
    void Awake()
    {
        if (self != null)
        {
            Destroy(self.gameObject);
        }

        self = this;
        string langTest = PlayerPrefs.GetString("language");
        // On first launch "English" is stored. currentLanguage keeps whatever static value it
        // already holds.
        if (langTest == string.Empty)
        {
            langTest = "English";
            PlayerPrefs.SetString("language", langTest);
        }
        else if (langs.Contains(langTest))
        {
            currentLanguage = langTest;
        }
        else
        {
            // An unknown saved name falls back to English for this run, but the stored preference
            // is left unchanged.
            currentLanguage = "English";
        }

        initialise();
        if (currentflag != null)
        {
            // The sprite index is the language's position in langs.
            currentflag.sprite = flags[(langs.IndexOf(currentLanguage))];
        }

        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
    }

    /// <summary>
    /// Has an effect only in the editor, where addLineToUI appends each scene string to
    /// English_UI.txt and UI_refs.txt.
    /// </summary>
    public static void addAllUItext()
    {
        getAllTextInScene();
        for (int i = 0; i < allText.Count; i++){
            addLineToUI(allText[i].text);
        }
    }


    /// <summary>
    /// The editor returns msg untouched. In a build, it does a linear search for the key, the first
    /// matching key wins, and a miss returns msg unchanged.
    /// </summary>
    public static string getUItranslation(string msg)
    {
        if (!Application.isEditor)
        {
            // Example: "Start Game\n" becomes the key "Start_Game".
            string temp = msgToRef(msg);
            for (int i = 0; i < UIrefs.Length; i++)
            {
                if (UIrefs[i] == temp)
                {

                    if (UImsgs.Length > i)
                    {
                        // Removes the line break that follows each '@' in the file layout. For
                        // example, "@\r\nJouer" splits to "\r\nJouer", which returns "Jouer".
                        // Trailing breaks and spaces are kept.
                        return UImsgs[i].TrimStart(new char[] { '\r', '\n' });
                    }
                    else
                    {
                        Debug.Log("!!! ERROR UI MESSAGES DOESNT HAVE THIS MANY LINES !!!");
                    }
                }
            }
            addToUntranslatedFile(msg);
        }
        return msg;
    }

    /// <summary>
    /// Same lookup as getUItranslation, against the tip pair.
    /// </summary>
    public static string getTIPtranslation(string msg)
    {
        if (!Application.isEditor)
        {
            string temp = msgToRef(msg);
            for (int i = 0; i < tiprefs.Length; i++)
            {
                if (tiprefs[i] == temp)
                {

                    if (tipmsgs.Length > i)
                    {
                        return tipmsgs[i].TrimStart(new char[] { '\r', '\n' });
                    }
                    else
                    {
                        Debug.Log("!!! ERROR TIP MESSAGES DOESNT HAVE THIS MANY LINES !!!");
                    }
                }
            }
            addToUntranslatedFile(msg);
        }
        return msg;
    }

    /// <summary>
    /// Same lookup as getUItranslation, against the Meep pair.
    /// </summary>
    public static string getMeeptranslation(string msg)
    {
        if (!Application.isEditor)
        {
            string temp = msgToRef(msg);
            for (int i = 0; i < meeprefs.Length; i++)
            {
                if (meeprefs[i] == temp)
                {

                    if (meepmsgs.Length > i)
                    {
                        return meepmsgs[i].TrimStart(new char[] { '\r', '\n' });
                    }
                    else
                    {
                        Debug.Log("!!! ERROR MEEP MESSAGES DOESNT HAVE THIS MANY LINES !!!");
                    }
                }
            }
            addToUntranslatedFile(msg);
        }
        return msg;
    }

    /// <summary>
    /// Same lookup as getUItranslation, against the input pair.
    /// </summary>
    public static string getInputTranslation(string msg)
    {
        if (!Application.isEditor)
        {
            string temp = msgToRef(msg);
            for (int i = 0; i < inputrefs.Length; i++)
            {
                if (inputrefs[i] == temp)
                {

                    if (inputmsgs.Length > i)
                    {
                        return inputmsgs[i].TrimStart(new char[] { '\r', '\n' });
                    }
                    else
                    {
                        Debug.Log("!!! ERROR INPUT MESSAGES DOESNT HAVE THIS MANY LINES !!!");
                    }
                }
            }
            addToUntranslatedFile(msg);
        }
        return msg;
    }
    /// <summary>
    /// Editor only. Rebuilds UI_refs.txt from Test_UI.txt by turning each message into its key in
    /// the same order, so indexes line up. The result goes under persistentDataPath, while
    /// initialise reads refs from Resources.
    /// </summary>
    public static void makeUIRefsFileFromMessageFile()
    {
        if (!Application.isEditor) { return; }

        string langPath = Path.Combine(Application.persistentDataPath, "langs");

            //get UI messages file
            string msgpath = Path.Combine(langPath, "Test_UI.txt");
            string filestr = string.Empty;
        if (File.Exists(msgpath))
        {
            filestr = File.ReadAllText(msgpath);
            string[] msgs = filestr.Split('@');
            string refs = string.Empty;
            for (int i = 0; i < msgs.Length; i++)
            {
                msgs[i] = msgToRef(msgs[i]);
                // The first entry gets no '@'. Messages "Play" and "Quit" give
                // NewLine+"Play@"+NewLine+"Quit", which removeLines later reduces to "Play@Quit".
                refs = refs + (i > 0 ? "@" : string.Empty) + System.Environment.NewLine + msgs[i];
            }
            string refpath = Path.Combine(langPath, "UI_refs.txt");
            File.WriteAllText(refpath, refs);
        }
 
    }

    /// <summary>
    /// Same rebuild as the UI version, for Test_Meeps.txt into Meeps_refs.txt.
    /// </summary>
    public static void makeMeepRefsFileFromMessageFile()
    {
        if (!Application.isEditor) { return; }

        string langPath = Path.Combine(Application.persistentDataPath, "langs");

        //get Meep messages file
        string msgpath = Path.Combine(langPath, "Test_Meeps.txt");
        string filestr = string.Empty;
        if (File.Exists(msgpath))
        {
            filestr = File.ReadAllText(msgpath);
            string[] msgs = filestr.Split('@');
            string refs = string.Empty;
            for (int i = 0; i < msgs.Length; i++)
            {
                msgs[i] = msgToRef(msgs[i]);
                refs = refs + (i > 0 ? "@" : string.Empty) + System.Environment.NewLine + msgs[i];
            }
            string refpath = Path.Combine(langPath, "Meeps_refs.txt");
            File.WriteAllText(refpath, refs);
        }

    }

    /// <summary>
    /// Same rebuild, for Test_TIPS.txt into TIPS_refs.txt.
    /// </summary>
    public static void makeTIPSRefsFileFromMessageFile()
    {
        if (!Application.isEditor) { return; }

        string langPath = Path.Combine(Application.persistentDataPath, "langs");

        //get TIP messages file
        string msgpath = Path.Combine(langPath, "Test_TIPS.txt");
        string filestr = string.Empty;
        if (File.Exists(msgpath))
        {
            filestr = File.ReadAllText(msgpath);
            string[] msgs = filestr.Split('@');
            string refs = string.Empty;
            for (int i = 0; i < msgs.Length; i++)
            {
                msgs[i] = msgToRef(msgs[i]);
                refs = refs + (i > 0 ? "@" : string.Empty) + System.Environment.NewLine + msgs[i];
            }
            string refpath = Path.Combine(langPath, "TIPS_refs.txt");
            File.WriteAllText(refpath, refs);
        }

    }

    /// <summary>
    /// Same rebuild, for Test_input.txt into input_refs.txt.
    /// </summary>
    public static void makeInputRefsFileFromMessageFile()
    {
        if (!Application.isEditor) { return; }

        string langPath = Path.Combine(Application.persistentDataPath, "langs");

        //get INPUT messages file
        string msgpath = Path.Combine(langPath, "Test_input.txt");
        string filestr = string.Empty;
        if (File.Exists(msgpath))
        {
            filestr = File.ReadAllText(msgpath);
            string[] msgs = filestr.Split('@');
            string refs = string.Empty;
            for (int i = 0; i < msgs.Length; i++)
            {
                msgs[i] = msgToRef(msgs[i]);
                refs = refs + (i > 0 ? "@" : string.Empty) + System.Environment.NewLine + msgs[i];
            }
            string refpath = Path.Combine(langPath, "input_refs.txt");
            File.WriteAllText(refpath, refs);
        }
    }

    /// <summary>
    /// Editor only. Appends one English line to English_UI.txt and its key to UI_refs.txt. Both
    /// files grow by one entry together, which keeps their indexes matched.
    /// </summary>
    public static void addLineToUI(string line)
    {
        if (!Application.isEditor) { return; }
        string langPath = Path.Combine(Application.persistentDataPath, "langs");

        //add text to English_UI file if it doesnt already exist
        string msgpath = Path.Combine(langPath, "English_UI.txt");
        string filestr = string.Empty;
        if (File.Exists(msgpath)) { filestr = File.ReadAllText(msgpath); }

        string temp = '@' + System.Environment.NewLine + line;
        // The duplicate check is a substring match. Adding "Play" when "@\nPlayer" is already
        // present counts as existing, so nothing is written.
        if (filestr.Contains(temp))
        {
            Debug.Log("MESSAGE ALREADY EXISTS, SKIP ADDING TO FILE");
            return;
        }

        filestr = filestr + temp;
        // Created before the first write; the refs write below relies on the same folder.
        if (!Directory.Exists(langPath))
        {
            Directory.CreateDirectory(langPath);
        }
        File.WriteAllText(msgpath, filestr);



        //add ref to file
        line = msgToRef(line);
        string refpath = Path.Combine(langPath, "UI_refs.txt");
        string refstr = string.Empty;
        if (File.Exists(refpath)) { refstr = File.ReadAllText(refpath); }
        // Every entry, including the first, starts with '@', so both files split with an empty
        // first element and stay aligned.
        refstr = refstr + '@' + System.Environment.NewLine + line;
        File.WriteAllText(refpath, refstr);
    }

    /// <summary>
    /// Same append as addLineToUI, into English_input.txt and input_refs.txt.
    /// </summary>
    public static void addLineToInput(string line)
    {
        if (!Application.isEditor) { return; }
        string langPath = Path.Combine(Application.persistentDataPath, "langs");

        //add text to English_input file if it doesnt already exist
        string msgpath = Path.Combine(langPath, "English_input.txt");
        string filestr = string.Empty;
        if (File.Exists(msgpath)) { filestr = File.ReadAllText(msgpath); }

        string temp = '@' + System.Environment.NewLine + line;
        if (filestr.Contains(temp))
        {
            Debug.Log("MESSAGE ALREADY EXISTS, SKIP ADDING TO FILE");
            return;
        }

        filestr = filestr + temp;
        if (!Directory.Exists(langPath))
        {
            Directory.CreateDirectory(langPath);
        }
        File.WriteAllText(msgpath, filestr);



        //add ref to file
        line = msgToRef(line);
        string refpath = Path.Combine(langPath, "input_refs.txt");
        string refstr = string.Empty;
        if (File.Exists(refpath)) { refstr = File.ReadAllText(refpath); }
        refstr = refstr + '@' + System.Environment.NewLine + line;
        File.WriteAllText(refpath, refstr);
    }

    /// <summary>
    /// Same append, into English_TIPS.txt and TIPS_refs.txt.
    /// </summary>
    public static void addLineToTIPS(string line)
    {
        if (!Application.isEditor) { return; }
        string langPath = Path.Combine(Application.persistentDataPath, "langs");

        //add text to English_TIPS file if it doesnt already exist
        string msgpath = Path.Combine(langPath, "English_TIPS.txt");
        string filestr = string.Empty;
        if (File.Exists(msgpath)) { filestr = File.ReadAllText(msgpath); }

        string temp = '@' + System.Environment.NewLine + line;
        if (filestr.Contains(temp))
        {
            Debug.Log("MESSAGE ALREADY EXISTS, SKIP ADDING TO FILE");
            return;
        }

        filestr = filestr + temp;
        if (!Directory.Exists(langPath))
        {
            Directory.CreateDirectory(langPath);
        }
        File.WriteAllText(msgpath, filestr);



        //add ref to file
        line = msgToRef(line);
        string refpath = Path.Combine(langPath, "TIPS_refs.txt");
        string refstr = string.Empty;
        if (File.Exists(refpath)) { refstr = File.ReadAllText(refpath); }
        refstr = refstr + '@' + System.Environment.NewLine + line;
        File.WriteAllText(refpath, refstr);
    }

    /// <summary>
    /// Same append, into English_Meeps.txt and Meeps_refs.txt.
    /// </summary>
    public static void addLineToMeeps(string line)
    {
        if (!Application.isEditor) { return; }
        string langPath = Path.Combine(Application.persistentDataPath, "langs");

        //add text to English_Meeps file if it doesnt already exist
        string msgpath = Path.Combine(langPath, "English_Meeps.txt");
        string filestr = string.Empty;
        if (File.Exists(msgpath)) { filestr = File.ReadAllText(msgpath); }

        string temp = '@' + System.Environment.NewLine + line;
        if (filestr.Contains(temp))
        {
            Debug.Log("MESSAGE ALREADY EXISTS, SKIP ADDING TO FILE");
            return;
        }

        filestr = filestr + temp;
        if (!Directory.Exists(langPath))
        {
            Directory.CreateDirectory(langPath);
        }
        File.WriteAllText(msgpath, filestr);



        //add ref to file
        line = msgToRef(line);
        string refpath = Path.Combine(langPath, "Meeps_refs.txt");
        string refstr = string.Empty;
        if (File.Exists(refpath)) { refstr = File.ReadAllText(refpath); }
        refstr = refstr + '@' + System.Environment.NewLine + line;
        File.WriteAllText(refpath, refstr);
    }

    /// <summary>
    /// Editor only. Records a missed lookup once per distinct text.
    /// </summary>
    static void addToUntranslatedFile(string msg)
    {
        if (!Application.isEditor) { return; }
        string langPath = Path.Combine(Application.persistentDataPath, "langs");

        //add text to untranslated file if it doesnt already exist
        string msgpath = Path.Combine(langPath, "untranslated.txt");
        string filestr = string.Empty;
        if (File.Exists(msgpath)) { filestr = File.ReadAllText(msgpath); }

        // Also a substring check: text already contained inside a longer recorded entry is not
        // added again.
        if (filestr.Contains(msg)) { return; }
        filestr = filestr + '@' + System.Environment.NewLine + msg;
        File.WriteAllText(msgpath, filestr);
    }

    static string msgToRef(string msg)
    {
        // Keys replace spaces with underscores and drop line breaks. Example: "Start Game\r\n"
        // becomes "Start_Game". removeLines does not convert spaces, so the built-in refs files
        // must already hold the underscore form.
        return msg.Replace(" ", "_").Replace("\r\n", string.Empty).Replace("\n", string.Empty)
            .Replace("\r", string.Empty).Replace(System.Environment.NewLine, string.Empty);
    }
}

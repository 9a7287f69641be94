/*
 * Loads a list of names, one per line, from the "namelist" text resource and returns a random one.
 * Loading happens in Awake, and again on demand if the list is still empty.
 */
using UnityEngine;

public class nameList : MonoBehaviour{
    public static string[] allNames;

    private void Awake() { initialise(); }

    public static void initialise() {
        TextAsset file = Resources.Load<TextAsset>("namelist");
        string text = file.text;
        // Each line break becomes '$', so a "\r\n" pair gives two separators; RemoveEmptyEntries
        // drops the empty piece and any blank lines.
        allNames = text.Replace("\n", "$").Replace("\r", "$").Replace("\r\n", "$").Replace(System.Environment.NewLine, "$").Split(new[] { '$' }, System.StringSplitOptions.RemoveEmptyEntries);
    }

    public static string getRandomName() {
        if (allNames == null || allNames.Length == 0) {
            initialise();
        }
        // Random.Range with integer bounds excludes the upper bound, so the index runs from 0 to
        // Length - 1.
        return allNames[Random.Range(0, allNames.Length)];
    }
}

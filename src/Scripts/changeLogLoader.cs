/*
 * Rebuilds the change log list from the "changeLog" text resource, creating one line object per
 * version block. Blocks end with "#END" and are written as "version: …;date: …;notes: …". The
 * first valid block also fills the current version label. Every call destroys the old lines first,
 * so repeated calls do not stack entries.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class changeLogLoader : MonoBehaviour{
    [SerializeField] Transform changeLogList;
	[SerializeField] GameObject changeLogLinePrefab;
    [SerializeField] Text currentVersionText;

    List<changeLogLine> lines = new List<changeLogLine>();
    List<version> versions = new List<version>();

    /// <summary>
    /// Creates a line under the list and returns its index, which is always the last one.
    /// </summary>
    int getVersionLine() {
        int lineIndex = -1;

        GameObject go = Object.Instantiate(changeLogLinePrefab, changeLogList);
        lines.Add(go.GetComponent<changeLogLine>());
        lineIndex = lines.Count - 1;

        return lineIndex;
    }

    public void writeChangeLog() {
        versions.Clear();
        for (int i = 0; i < lines.Count; i++) {
            Object.Destroy(lines[i].gameObject);
        }
        lines.Clear();
		
        TextAsset logText = Resources.Load<TextAsset>("changeLog");
        string text = logText.text;

        // Replacing "#END" with '@' lets a single character split separate the blocks.
        string[] rawVersions = text.Replace("#END", "@").Split('@');

        for (int i = 0; i < rawVersions.Length; i++) {
            // Pieces without the word "version", such as trailing text after the last "#END", are
            // skipped.
            if (!rawVersions[i].Contains("version")) {
                continue;
            }

            // For "version: A;date: B;notes: C", removing the labels gives "A;B; C", which splits
            // into title A, date B and notes C after the trims. A block needs at least two ';' or
            // the index access throws.
            string[] split = rawVersions[i].Replace("version: ", string.Empty).Replace("notes:", string.Empty).Replace("date: ", string.Empty).Trim().Split(';');

            version v = new version();
            v.title = split[0].Trim();
            v.date = split[1].Trim();
            v.notes = split[2].Trim();
            versions.Add(v);
        }

        for (int i = 0; i < versions.Count; i++) {
            // Since lines was cleared and each call adds one line, id equals i here, so it also
            // indexes versions.
            int id = getVersionLine();

            StringBuilder sb1 = new StringBuilder();
            sb1.Append("Version ").Append(versions[id].title);
            lines[id].version.text = sb1.ToString();
            lines[id].date.text = versions[id].date;
            lines[id].notes.text = versions[id].notes;

            // The first block in the file is shown as the current version.
            if (i == 0) {
                StringBuilder sb2 = new StringBuilder();
                sb2.Append("VERSION ").Append(versions[id].title);
                currentVersionText.text = sb2.ToString();
            }
        }
    }

    class version{
        public string title;
        public string date;
        public string notes;
    }
}

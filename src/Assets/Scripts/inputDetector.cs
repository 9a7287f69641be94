/*
 * Tracks which GameObjects count as text inputs and reports whether one of them currently has
 * EventSystem focus. Registration happens in Awake and entries are never removed, so the list
 * holds every input object that has woken up.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class inputDetector : MonoBehaviour{
    public static bool selected = false;
    public static List<GameObject> inputs = new List<GameObject>();

    private void Awake() {
        if (!inputs.Contains(gameObject))
            inputs.Add(gameObject);
    }

    /// <summary>
    /// Refreshes the static flag first, so the result always reflects the current selection.
    /// </summary>
    public static bool isInputSelected() {
        checkForInputSelection();
        return selected;
    }

    public static void checkForInputSelection() {
        GameObject currentSelected = EventSystem.current.currentSelectedGameObject;

        // A selected object that is inactive is treated as no selection.
        if (currentSelected == null || !currentSelected.activeSelf) {
            selected = false;
            return;
        }

        for(int i = 0; i < inputs.Count; i++) {
            if(inputs[i] == currentSelected) {
                selected = true;
                return;
            }
        }
        // A selected object that is not in the registry, such as a plain button, does not count as
        // input.
        selected = false;
    }

    /// <summary>
    /// After this clears the selection, the next check returns false.
    /// </summary>
    public static void deselect() {
        EventSystem.current.SetSelectedGameObject(null);
    }
}

/*
 * Shows one runtime log entry that highlights on hover and, when it has a position, jumps the
 * builder view there and toggles the log. It sets builderUI.onUI while hovered, which other
 * scripts check so that world clicks are ignored under the log.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public partial class loggedLine : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler{
    /// <summary>
    /// An x of -1 marks an entry with no location, so clicking it does nothing beyond resetting the
    /// colour.
    /// </summary>
    public cord p = new cord(-1, -1, -1);
    public Text txt;

    public loggedLine() {
        lit = Color.white;
    }

    private void Start() {
        // Caches the text's starting colour so it can be restored after hover.
        col = txt.color;
    }

    public void OnPointerClick(PointerEventData eventData) {
        // onUI is cleared on click because toggling the log may close it without an exit event
        // reaching this line.
        builderUI.onUI = false;
        txt.color = col;
        if (p.x != -1) {
            playerBuilder.self.goToCord(p, true);
            runTimeLog.self.toggleLog();
        }
    }

    public void OnPointerEnter(PointerEventData eventData) {
        builderUI.onUI = true;
        txt.color = lit;
    }

    public void OnPointerExit(PointerEventData eventData) {
        builderUI.onUI = false; txt.color = col;
    }
}

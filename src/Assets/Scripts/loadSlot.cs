/*
 * Shows one save file name in the load list and tracks which row the player has picked. The static
 * selected field is shared by all rows, so only one row shows the select colour at a time.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public partial class loadSlot : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler, IPointerExitHandler{
    public static loadSlot selected;
    public Text txt;

    public loadSlot() {
        // The hover, select and normal colours are assigned here, before any pointer event can use
        // them.
        hover = new Color(1, 153f / 255f, 0, 1);
        select = new Color(1, 51f / 255f, 0, 1);
        normal = Color.white;
    }

    public void OnPointerClick(PointerEventData eventData) {
        // The previous selection goes back to the normal colour before this row takes over.
        if (selected != null)
            selected.backToNormal();
        txt.color = select;
        selected = this;
        // The displayed text is the slot name passed to saveAndLoad.
        saveAndLoad.self.selectSlot(txt.text);
    }

    public void OnPointerEnter(PointerEventData eventData) {
        // The selected row keeps its select colour while hovered and after the pointer leaves.
        if (selected != this)
            txt.color = hover;
    }

    public void OnPointerExit(PointerEventData eventData) {
        if (selected != this)
            txt.color = normal;
    }

    public void backToNormal() {
        txt.color = normal;
    }

    public void deleteSlot() {
        saveAndLoad.self.deleteLoadSlot(txt.text);
        // The delete confirm opens only when a TitleMenuController instance exists.
        if (TitleMenuController.self != null)
            TitleMenuController.self.OpenLoadDeleteConfirm();
    }
}

/*
 * One row in the save-slot list. It tints its label on hover and click, keeps at most one row
 * highlighted through the shared static selection, and passes its label text to saveAndLoad.self
 * to preview or delete.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public partial class saveSlot : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler, IPointerExitHandler
{
    public static saveSlot selected = null;

    public Text txt;

    public saveSlot()
    {
        hover = new Color(1.0f, 0.6f, 0.0f, 1.0f);
        select = new Color(1.0f, 0.2f, 0.0f, 1.0f);
        normal = Color.white;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // The previous row is unhighlighted so only one stays selected; hover and exit leave the
        // chosen row's colour alone.
        if (selected != null)
        {
            selected.backToNormal();
        }
        txt.color = select;
        selected = this;

        saveAndLoad.self.selectSaveSlot(txt.text);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (selected != this)
        {
            txt.color = hover;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (selected != this)
        {
            txt.color = normal;
        }
    }

    public void backToNormal()
    {
        txt.color = normal;
    }

    public void deleteSlot()
    {
        saveAndLoad.self.deleteSaveSlot(txt.text);
    }
}

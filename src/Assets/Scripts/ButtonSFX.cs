/*
 * Plays a configurable sound for each pointer event the UI EventSystem sends to this object,
 * passing each clip to AudioHandler.PlaySound. Any event whose clip is left unassigned stays
 * silent. A normal click raises down, then up, then click, so assigning all three clips plays
 * three sounds for one click.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonSFX : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler{
    [SerializeField] AudioClip ClickSFX;
    [SerializeField] AudioClip DownSFX;
    [SerializeField] AudioClip UpSFX;
    [SerializeField] AudioClip EnterSFX;
    [SerializeField] AudioClip ExitSFX;

    public void OnPointerClick(PointerEventData eventData) {
        if (ClickSFX != null) {
            AudioHandler.PlaySound(ClickSFX);
        }
    }
    public void OnPointerDown(PointerEventData eventData) {
        if (DownSFX != null) {
            AudioHandler.PlaySound(DownSFX);
        }
    }
    public void OnPointerUp(PointerEventData eventData) {
        if (UpSFX != null) {
            AudioHandler.PlaySound(UpSFX);

        }
    }
    public void OnPointerEnter(PointerEventData eventData) {
        if (EnterSFX != null) {
            AudioHandler.PlaySound(EnterSFX);
        }
    }
    public void OnPointerExit(PointerEventData eventData) {
        if (ExitSFX != null) {
            AudioHandler.PlaySound(ExitSFX);
        }
    }
}

/*
 * Lets the player start trading by clicking the ship. Hovering greys the sprite and shows a
 * "Trade" tooltip, clicking hides it and sets the shared trading flag, and leaving restores white.
 * Hover and click test identical conditions, so the highlight only appears when a click would
 * start a trade.
 */
using UnityEngine;

public class tradeShip : MonoBehaviour
{

    public bool canTrade;
    public Transform plumes;
    public SpriteRenderer animren;
    public SpriteRenderer ren;
    public SpriteRenderer secondary, lines;
    public cord airlock;
    public int rotation;
    public int spriteID;

    public bool offside, pirate;
    public int faction;


    public int zlevel;

    public int[] res;
    public int[] price;
    public int[] demand;
    public int progress;
    public int credits = 100;

    /// <summary>
    /// Static, so it is shared by every ship; while true, no ship reacts to hover or click.
    /// </summary>
    public static bool trading = false;


    private void OnMouseDown()
    {
        if (canTrade && playerBuilder.self.p.z == zlevel && playerBuilder.self.placingNumber == 0 && !tradeShip.trading && !builderUI.onUI && !gameUI.menuOpen)
        {
            // The map menu is only checked when a planetHandler exists.
            if (planetHandler.self == null || !planetHandler.self.mapMenu.activeSelf)
            {
                builderUI.self.hideTooltip();
                trading = true;
            }
        }
    }
    private void OnMouseOver()
    {
        if (canTrade && playerBuilder.self.p.z == zlevel && playerBuilder.self.placingNumber == 0 && !tradeShip.trading && !builderUI.onUI && !gameUI.menuOpen)
        {
            if (planetHandler.self == null || !planetHandler.self.mapMenu.activeSelf)
            {
                ren.color = Color.gray;
                builderUI.self.showTooltip("Trade");
            }
        }
    }
    void OnMouseExit()
    {
        // Only clears the highlight when it is set and the player is on this ship's level.
        if (ren.color != Color.white && playerBuilder.self.p.z == zlevel)
        {
            ren.color = Color.white;
            builderUI.self.hideTooltip();
        }
    }
}

/*
 * A tip entry in the on-screen list: while idle it pulses its background, hovering stops the pulse
 * and shows its text through builderUI's tooltip, and clicking asks tipHandler to remove it unless
 * it is flagged campaign.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class tip : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
	/// <summary>
	/// Each step adds 0.05 to r, g and b for 20 steps, then subtracts 0.05 for 20 more, so one
	/// cycle lifts red from 0.085 to 1.085 and back over at least 0.4 seconds of real time.
	/// </summary>
	private IEnumerator blink()
	{
		Color inc = new Color(0.085f, 0.14f, 0.14f, 0.6f);
		float adjust = 0.05f;
		int loops = 0;
		while (loops < 40)
		{
			if (loops == 20)
			{
				adjust = -0.05f;
			}
			inc.r = inc.r + adjust;
			inc.g = inc.g + adjust;
			inc.b = inc.b + adjust;
			this.img.color = inc;
			yield return new WaitForSecondsRealtime(0.01f);
			loops++;
		}
		// The cycle restarts itself and stores the new enumerator in blinking, so OnPointerEnter
		// always stops the current cycle.
		this.blinking = this.blink();
		base.StartCoroutine(this.blinking);
		yield break;
	}

	private IEnumerator appear()
	{
		this.blinking = this.blink();
		base.StartCoroutine(this.blinking);
		yield return new WaitForSecondsRealtime(0.01f);
		yield break;
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		// Campaign entries ignore clicks; addCampaignTip replaces them instead.
		if (this.campaign)
		{
			return;
		}
		builderUI.self.hideTooltip();
		tipHandler.self.removeTip(this);
	}

	public void stopAppearance()
	{
		if (this.appearing != null)
		{
			base.StopCoroutine(this.appearing);
		}
	}

	public void startAppearance()
	{
		this.appearing = this.appear();
		base.StartCoroutine(this.appearing);
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		if (this.blinking != null)
		{
			base.StopCoroutine(this.blinking);
		}
		builderUI.self.showTooltipDescription(this.txt);
		this.img.color = new Color(0.085f, 0.14f, 0.14f, 0.6f);
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		builderUI.self.hideTooltip();
		this.img.color = new Color(0.085f, 0.14f, 0.14f, 0.6f);
	}

	public int id;

	public bool campaign;

	public UnityEngine.UI.Text header;

	public UnityEngine.UI.Image img;

	public UnityEngine.UI.Image icon;

	public IEnumerator appearing;

	public IEnumerator blinking;

	public string col = "white";

	public string title = string.Empty;

	public string txt = string.Empty;
}

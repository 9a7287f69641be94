/*
 * Plays frame animations for meeple sprite renderers from sheets loaded once at startup. One
 * persistent instance loads every role, skin and clip sheet, and the static Animate entry point
 * runs PlayAnimation coroutines on it. renderers and coroutines are parallel lists: a renderer's
 * index in one is the index of its routine in the other. A finished routine frees its slot by
 * nulling the renderer entry, so later calls can reuse the slot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class meepleAnimator : MonoBehaviour
{
	/// <summary>
	/// Indexed [role][skin][clip]; skins gives the number of skins per role, and clip indices
	/// follow the order of clipNames.
	/// </summary>
	private List<List<List<Sprite[]>>> spriteSheets = new List<List<List<Sprite[]>>>();

	public static List<SpriteRenderer> renderers = new List<SpriteRenderer>();

	public static List<IEnumerator> coroutines = new List<IEnumerator>();

	public static meepleAnimator self;

	public static int[] skins = new int[] { 1, 2, 1, 1, 1, 1, 1, 12, 1, 1, 1, 1, 1 };

	private static List<string> clipNames = new List<string>
	{
		"idle", "walk", "climb", "suit", "unsuit", "suitwalk", "suitclimb", "flyidle", "fly",
		"minestart", "minedown", "mineup", "mine", "siteat", "standeat", "get", "sit", "sitnoback",
		"undress", "dress", "sleep", "sleepfloor", "sleepsuit", "sleepfly", "wake", "suffocate",
		"starve", "starvefly", "starvesuit", "spin", "uniquestart", "unique", "uniqueup", "uniquedown",
		"suituniquestart", "suitunique", "suituniqueup", "suituniquedown", "shoot", "suitshoot",
		"incinerate", "unconscious"
	};

	/// <summary>
	/// The first instance becomes self and survives scene loads; later copies are destroyed.
	/// </summary>
	private void Awake()
	{
		if (self == null)
		{
			self = this;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
		loadSpriteSheets();
	}

	/// <summary>
	/// Stops every tracked routine and empties both lists together, so their indices stay paired.
	/// </summary>
	public void clearCoroutines()
	{
		for (int i = 0; i < coroutines.Count; i++)
		{
			StopCoroutine(coroutines[i]);
		}
		coroutines.Clear();
		renderers.Clear();
	}

	private void loadSpriteSheets()
	{
		for (int role = 0; role < skins.Length; role++)
		{
			spriteSheets.Add(new List<List<Sprite[]>>());
			for (int skin = 0; skin < skins[role]; skin++)
			{
				spriteSheets[role].Add(new List<Sprite[]>());
				for (int clip = 0; clip < clipNames.Count; clip++)
				{
					Sprite[] sheet = Resources.LoadAll<Sprite>("Sprites/meeple/meeple" + role.ToString() + "/" + skin.ToString() + "/" + clipNames[clip]);
					spriteSheets[role][skin].Add(sheet);
				}
			}
		}
	}

	/// <summary>
	/// Reuses the renderer's own slot or any freed slot before appending a new one. A running
	/// routine blocks a non-interrupting call and leaves the current clip playing. The clip name
	/// "null" blanks the sprite.
	/// </summary>
	public static void Animate(SpriteRenderer renderer, string clip, int role, int skin, int direction, bool loop, bool interrupt, int fps = 10)
	{
		int slot = -1;
		for (int i = 0; i < renderers.Count; i++)
		{
			if (renderers[i] == renderer)
			{
				if (coroutines[i] != null)
				{
					if (interrupt)
					{
						self.StopCoroutine(coroutines[i]);
					}
					else
					{
						return;
					}
				}
				slot = i;
				break;
			}
		}
		if (slot == -1)
		{
			for (int i = 0; i < renderers.Count; i++)
			{
				if (renderers[i] == null)
				{
					renderers[i] = renderer;
					slot = i;
					break;
				}
			}
		}
		if (clip == "null")
		{
			renderer.sprite = null;
			if (slot != -1)
			{
				coroutines[slot] = null;
			}
			return;
		}
		IEnumerator routine = self.PlayAnimation(renderer, clipNames.IndexOf(clip), role, skin, direction, loop, fps);
		if (slot == -1)
		{
			renderers.Add(renderer);
			slot = renderers.Count - 1;
			coroutines.Add(routine);
		}
		else
		{
			coroutines[slot] = routine;
		}
		self.StartCoroutine(routine);
	}

	private IEnumerator PlayAnimation(SpriteRenderer ren, int id, int role, int skin, int direction, bool loop, int FPS = 10)
	{
		if (skin >= skins[role])
		{
			yield break;
		}
		float wait = 1f / FPS;
		int maxFrames = spriteSheets[role][skin][id].Length;
		// Directions 0–3 select one quarter of the sheet, with quarters stored in direction order;
		// a 16-sprite sheet with direction 2 plays sprites 8 to 11. Any other direction plays the
		// whole sheet as one strip.
		if (direction > 3 || direction < 0)
		{
			direction = 0;
		}
		else
		{
			maxFrames = spriteSheets[role][skin][id].Length / 4;
		}
		if (maxFrames == 0)
		{
			yield break;
		}
		ren.sprite = spriteSheets[role][skin][id][maxFrames * direction];
		for (int i = 1; i < maxFrames; i++)
		{
			yield return new WaitForSeconds(wait);
			// Stops once the renderer has been destroyed.
			if (ren == null)
			{
				break;
			}
			ren.sprite = spriteSheets[role][skin][id][i + maxFrames * direction];
		}
		// Non-looping clips stay on their last frame.
		while (loop)
		{
			yield return new WaitForSeconds(wait);
			if (ren == null)
			{
				break;
			}
			ren.sprite = spriteSheets[role][skin][id][maxFrames * direction];
			for (int i = 1; i < maxFrames; i++)
			{
				yield return new WaitForSeconds(wait);
				if (ren == null)
				{
					break;
				}
				ren.sprite = spriteSheets[role][skin][id][i + maxFrames * direction];
			}
		}
		renderers[renderers.IndexOf(ren)] = null;
	}
}

/*
 * Plays interface and furniture sound effects, loading each clip from Resources by path at the
 * moment it is played. UI sounds are chosen by a number and played at a fixed level. Door and
 * airlock sounds are scaled by how far the z field lies from the player's z and by the user's
 * sound and master volume settings, so z must be set before those calls.
 */
using UnityEngine;

public class SoundLibrary : MonoBehaviour
{
	public static SoundLibrary self;
	public int buttonTab; //UIbuttonSound played when a tab opens
	void Awake()
	{
		// Only the first instance to wake becomes the shared self; later instances leave it
		// unchanged.
		if (self == null)
		{
			self = this;
			
		}
	}
    /// <summary>
    /// Numbers 0 to 8 each pick one clip; any other number matches no case and plays nothing.
    /// </summary>
    public void UIbuttonSound(int num)
    {
        switch (num)
        {
            
            case 0:
                AudioHandler.PlaySound((AudioClip)Resources.Load("Audio/UI/poly_low"), -10);
                break;
            case 1:
                AudioHandler.PlaySound((AudioClip)Resources.Load("Audio/UI/poly_med"), -10);
                break;
            case 2:
                AudioHandler.PlaySound((AudioClip)Resources.Load("Audio/UI/poly_high"), -10);
                break;
            case 3:
                AudioHandler.PlaySound((AudioClip)Resources.Load("Audio/UI/click1"), -10);
                break;
            case 4:
                AudioHandler.PlaySound((AudioClip)Resources.Load("Audio/UI/click2"), -10);
                break;
            case 5:
                AudioHandler.PlaySound((AudioClip)Resources.Load("Audio/UI/click3"), -10);
                break;
            case 6:
                AudioHandler.PlaySound((AudioClip)Resources.Load("Audio/UI/click4"), -10);
                break;
            case 7:
                AudioHandler.PlaySound((AudioClip)Resources.Load("Audio/UI/click5"), -10);
                break;
            case 8:
                AudioHandler.PlaySound((AudioClip)Resources.Load("Audio/UI/poly_negative"), -10);
                break;

        }

    }
    float getVolume()
    {
        // This is the distance in z between this object and the player. The next line takes 0.05
        // per unit away from 0.7, so a gap of 4 gives 0.5, and any gap of 14 or more is clamped to
        // 0 below.
        float f = Mathf.Abs(z - playerBuilder.self.p.z);
        f = 0.7f - (f * 0.05f);
        if (f < 0)
            f = 0;

        float vol = options.soundVolume * options.masterVolume * f;
        return vol;
    }

	/// <summary>
	/// Position compared with the player's z in getVolume.
	/// </summary>
	public int z;
	public void DoorOpen()
    {
        AudioHandler.PlaySound((AudioClip)Resources.Load("Audio/Furniture/doorOpen"), getVolume());
       
    }
    public void DoorClose()
    {
        AudioHandler.PlaySound((AudioClip)Resources.Load("Audio/Furniture/doorClose"), getVolume());

    }

    public void AirlockOpen1()
    {
        AudioHandler.PlaySound((AudioClip)Resources.Load("Audio/Furniture/airlockOpen1"), getVolume());

    }
    public void AirlockOpen2()
    {
        AudioHandler.PlaySound((AudioClip)Resources.Load("Audio/Furniture/airlockOpen2"), getVolume());

    }
    public void AirlockClose1()
    {
        AudioHandler.PlaySound((AudioClip)Resources.Load("Audio/Furniture/airlockClose1"), getVolume());

    }
    public void AirlockClose2()
    {
        AudioHandler.PlaySound((AudioClip)Resources.Load("Audio/Furniture/airlockClose2"), getVolume());

    }


}

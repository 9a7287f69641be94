/*
 * Plays frame-by-frame mob animations from a singleton that persists across scene loads. Awake
 * loads one sprite array for each mob and clip. Animate records each SpriteRenderer together with
 * its coroutine in two parallel static lists, then starts PlayAnimation. PlayAnimation steps
 * through frames every 0.1 seconds and frees the renderer's slot when it ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;

public class mobAnimator : MonoBehaviour {

    /// <summary>
    /// renderers[i] and coroutines[i] belong together; a null renderer marks a free slot that
    /// Animate reuses.
    /// </summary>
    public static List<SpriteRenderer> renderers = new List<SpriteRenderer>();
    public static List<IEnumerator> coroutines = new List<IEnumerator>();

    public static mobAnimator self;

    //[mob][clipName][image]
    public List<List<Sprite[]>> spriteSheets = new List<List<Sprite[]>>();
    public static List<string> mobNames = new List<string>() {"Purple Squid", "Green Squid", "Red Squid", "Blue Squid", "Pirate", "Pirate (Suited)", "Homocidal Guard", "Clown", "Visitor", "Guard", "Big Purple Squid", "Big Green Squid", "Big Red Squid", "Big Blue Squid", "Sentient Blob", "Squientist"  };
    private static List<string> clipNames = new List<string>() { "idle", "walk", "climb", "suit", "unsuit", "suitwalk", "suitclimb", "flyidle", "fly", "siteat", "standeat",
        "get", "sit", "sitnoback", "undress", "dress", "sleep", "sleepfloor", "sleepsuit", "sleepfly", "wake", "suffocate", "starve", "starvefly", "starvesuit", "spin",
        "uniquestart", "unique","uniqueup","uniquedown", "suituniquestart", "suitunique", "suituniqueup", "suituniquedown", "shoot", "suitshoot", "incinerate", "unconscious"    };
    

    

    void Awake()
    {
        // Only the first instance becomes self and survives scene loads; any later instances are
        // destroyed.
        if(self == null){
            self = this;
            DontDestroyOnLoad(gameObject);
        }else{
            Destroy(gameObject);
        }
        loadSpriteSheets();
    }

    public void clearCoroutines()
    {
        for(int i = 0; i < coroutines.Count; i++){
            StopCoroutine(coroutines[i]);
        }
        coroutines.Clear();
        renderers.Clear();
    }
    

    void loadSpriteSheets()
    {
        for(int b = 0; b < mobNames.Count; b ++){
            spriteSheets.Add(new List<Sprite[]>());
            for (int i = 0; i < clipNames.Count; i++){
                // Each entry holds the sprites under Sprites/mobs/<mob>/<clip>; a missing folder
                // gives an empty array, which PlayAnimation skips.
                Sprite[] sprite = Resources.LoadAll<Sprite>("Sprites/mobs/" + mobNames[b] + "/" + clipNames[i]);             
                spriteSheets[b].Add(sprite);
            }
        }
    }

    public static void Animate(SpriteRenderer renderer, string clip, int mobID, int direction, bool loop, bool interrupt)
    {
        int index = -1;

        //check if this renderer is already animating
        for(int i = 0; i < renderers.Count; i ++){
            if(renderers[i] == renderer){
                if(coroutines[i] != null){
                    // A renderer that is already animating is restarted only when interrupt is
                    // set; otherwise its current clip keeps playing.
                    if(interrupt){
                        self.StopCoroutine(coroutines[i]);
                    }else{
                        return;
                    }
                }
                index = i;
                break;
            }
        }

        if(index == -1){
            for(int i = 0; i < renderers.Count; i++){
                if(renderers[i] == null){
                    renderers[i] = renderer;
                    index = i;
                    break;
                }
            }
        }

        // clip must be one of clipNames, because its position selects the sprite array.
        IEnumerator coroutine = self.PlayAnimation(renderer, clipNames.IndexOf(clip), mobID, direction, loop);
        

        // With no existing slot or free slot, the renderer and coroutine are appended to both
        // lists together so their indices stay aligned.
        if(index == -1){
            renderers.Add(renderer);
            index = renderers.Count -1;
            coroutines.Add(coroutine);
        }else{
            coroutines[index] = coroutine;
            
        }
        self.StartCoroutine(coroutine);
    }

    IEnumerator PlayAnimation(SpriteRenderer ren, int id, int mobID, int direction, bool loop)
    {       
        // Directions 0-3 split the sheet into four equal blocks; any other direction plays the
        // whole sheet. With 16 sprites, direction 2 gives 4 frames at indices 8-11, while
        // direction 7 plays all 16 frames from index 0.
        int maxFrames = spriteSheets[mobID][id].Length;

        //validate direction and find appropriote number of frames
        if (direction > 3 || direction < 0)
        {
            direction = 0;
        } else {
            maxFrames = spriteSheets[mobID][id].Length / 4;
        }

        // A sheet with fewer than four sprites and a valid direction also ends here, since 3/4 =
        // 0.
        if (maxFrames == 0)
        {
            yield break;
        }

        //get first frame
        ren.sprite = spriteSheets[mobID][id][maxFrames * direction];

        //get all frames in clip
        for (int i = 1; i < maxFrames; ++i)
        {
            yield return new WaitForSeconds(0.1f);

            if(ren == null){
                break;
            }

            ren.sprite = spriteSheets[mobID][id][i + maxFrames * direction];
        }

        // Each pass waits 0.1 s, shows the first frame again and replays the block. If the
        // renderer is destroyed mid-pass, the break only leaves the for loop, and the next pass
        // exits.
        while(loop){
            yield return new WaitForSeconds(0.1f);

            
            if(ren == null){
                break;
            }
            ren.sprite = spriteSheets[mobID][id][maxFrames * direction];
            

            for (int i = 1; i < maxFrames; ++i)
            {
                yield return new WaitForSeconds(0.1f);
                
                
                if(ren == null){
                    break;
                }
            

                ren.sprite = spriteSheets[mobID][id][i + maxFrames * direction];
            }
    
        }
        
        // Marks the slot free so Animate can give it to another renderer.
        renderers[renderers.IndexOf(ren)] = null;
    }
}

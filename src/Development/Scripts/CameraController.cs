/*
 * Drives the background and main camera. On Awake it registers itself in the static self field,
 * picks and tints the background sprite, scatters the star sprites and starts an endless star
 * drift. A zoom key read in Update steps the orthographic size through three levels with a
 * ten-frame animation. ShakeCamera briefly nudges the camera along an animation curve. The shake
 * clears canMove while it runs, and Update checks canMove before allowing a zoom, so a zoom cannot
 * start during a shake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CameraController : MonoBehaviour
{
    /// <summary>
    /// Sampled by CamShake at 0, 0.2, 0.4, 0.6 and 0.8 to weight the move toward the shake target.
    /// </summary>
    public AnimationCurve shakeCurve;
    private int filterToggle;
    public SpriteRenderer BGren;
    public SpriteRenderer green;
    public Sprite[] backgrounds;
    public Sprite[] starSprites;
    public Sprite[] speedSprites;
    /// <summary>
    /// Star renderers moved by setStars and changeToSpeedSprites; if this is left empty in the
    /// Inspector, it is filled on first use.
    /// </summary>
    public SpriteRenderer[] starChild;
    public int bgSprite;
    public Transform stars;
    public Transform mineMenu;
    /// <summary>
    /// starInc is the diagonal distance the stars root moves on each drift tick; moveCam flips its
    /// sign.
    /// </summary>
    private float starInc = 0.001f, scrollCount;

    public GameObject Haze, nebula;
    public UnityEngine.UI.Image HazeTop, HazeBot;

    private bool moveCameraUp, moveCameraDown, moveCameraLeft, moveCameraRight;
    /// <summary>
    /// Signed count of drift ticks; moveCam reverses direction once it passes 1000 either way.
    /// </summary>
    private int movedAmount;

    public static CameraController self;
    public bool loading;
    private float moveX, moveY;
    public Camera mainCamera;
    public bool isTitleScreen;
    public bool canMove = true;
    public bool transitioningCamera;

    void Awake()
    {
        // Setting self first lets other scripts reach this instance through the static field.
        self = this;
        randomBackground();
        StartCoroutine(moveCam());
    }

    public void changeToSpeedSprites()
    {
        if(starChild.Length == 0)
        {
            // The true argument makes this collect every SpriteRenderer under stars, including
            // inactive ones.
            starChild = stars.gameObject.GetComponentsInChildren<SpriteRenderer>(true);
        }

        for(int s = 0; s < starChild.Length; s++)
        {
            starChild[s].sprite = speedSprites[Random.Range(0, speedSprites.Length)];
            Vector3 pos = starChild[s].transform.position;
            // Integer Random.Range excludes its maximum, so x lands in -40..39 and y in -36..70, a
            // wider band than setStars uses.
            pos.x = Random.Range(-40, 40);
            pos.y = Random.Range(-36, 71);
            starChild[s].transform.position = pos;
        }
    }

    public void setStars()
    {
        if(starChild.Length == 0)
        {
            starChild = stars.gameObject.GetComponentsInChildren<SpriteRenderer>(true);
        }

        for(int s = 0; s < starChild.Length; s++)
        {
            starChild[s].sprite = starSprites[Random.Range(0, starSprites.Length)];
            Vector3 pos = starChild[s].transform.position;
            // x lands in -36..35 and y in -16..50, because the integer overload excludes the
            // maximum.
            pos.x = Random.Range(-36, 36);
            pos.y = Random.Range(-16, 51);
            starChild[s].transform.position = pos;
        }
    }

    public void randomBackground()
    {


        // A saved bgSprite of -1 means none was chosen, so a random index into backgrounds is
        // drawn instead.
        if (dataController.data.bgSprite != -1)
        {
            bgSprite = dataController.data.bgSprite;
        }
        else
        {
            bgSprite = Random.Range(0, backgrounds.Length);
        }

        BGren.sprite = backgrounds[bgSprite];

        // White in the saved data means there is no fixed tint, so a random one is built: one
        // channel is set to 1, a different channel to 0.61–0.99, and the last stays at 0.6.
        if (dataController.data.bgColor == Color.white)
        {
            float[] preColor = { 0.6f, 0.6f, 0.6f };
            List<int> colors = new List<int>() { 0, 1, 2 };
            int randomIndex1 = Random.Range(0, colors.Count);

            int preIndex1 = colors[randomIndex1];
            // Removing the first pick ensures the second channel differs. Example: picking index 2
            // leaves {0, 1}; picking 0 there gives r 0.61–0.99, g 0.6 and b 1.
            colors.RemoveAt(randomIndex1);

            int randomIndex2 = Random.Range(0, colors.Count);
            int preIndex2 = colors[randomIndex2];

            preColor[preIndex1] = 1;
            preColor[preIndex2] = Random.Range(0.61f, 0.99f);

            BGren.color = new Color(preColor[0], preColor[1], preColor[2], 1);
        }
        else
        {
            BGren.color = dataController.data.bgColor;
        }

        if (planetHandler.InNebula)
        {
            Haze.SetActive(true);
            if(nebula != null)
            {
                nebula.SetActive(true);
            }
        }

        // The title screen darkens each channel by 0.4, so a 1.0 channel becomes 0.6. It also
        // hides the haze, even if the nebula branch enabled it.
        if (isTitleScreen)
        {
            Color c = BGren.color;
            c.r -= 0.4f;
            c.g -= 0.4f;
            c.b -= 0.4f;
            BGren.color = c;
            Haze.SetActive(false);
        }

        // Both haze overlays take the final background colour, after any title-screen darkening,
        // at half alpha.
        Color c2 = BGren.color;
        c2.a = 0.5f;
        HazeBot.color = c2;
        HazeTop.color = c2;

        // While the player ship is travelling, the stars switch to speed sprites; otherwise normal
        // stars are laid out.
        if (playerBuilder.self != null && playerBuilder.self.travelling)
        {
            changeToSpeedSprites();
        }
        else
        {
            setStars();
        }
    }

    public void toggleCameraView()
    {
        // Requests are ignored while a zoom animation runs, so two transitions never stack.
        if (!transitioningCamera)
        {
            StartCoroutine(transition());
        }
    }

    IEnumerator transition()
    {
        transitioningCamera = true;
        // Sizes cycle 3 → 24 → 12 → 3: ten steps of 2.1 add 21, ten of -1.2 remove 12, and ten of
        // -0.9 remove 9. Any other starting size takes the -0.9 branch and is snapped to 3 at the
        // end.
        float fromThis = mainCamera.orthographicSize;
        float toThis = 3;
        float inc = -0.9f;
        if (fromThis == 3)
        {
            toThis = 24;
            inc = 2.1f;
        }
        else if (fromThis == 24)
        {
            toThis = 12;
            inc = -1.2f;
        }
        else if (fromThis == 12)
        {
            toThis = 3;
        }
        for(int i = 0; i < 10; i++)
        {
            mainCamera.orthographicSize += inc;
            // Yielding a plain value resumes the loop on the next frame, so the zoom lasts ten
            // frames.
            yield return 1;
        }
        // Snaps to the exact target, removing float drift from the ten additions and correcting a
        // starting size outside the cycle.
        mainCamera.orthographicSize = toThis;
        transitioningCamera = false;
    }

    void Update()
    {
        // Zoom input is ignored while a menu is open, the game is loading, a bug report is in
        // progress or an input field has focus.
        if (!gameUI.menuOpen &&
            !loading &&
            !bugReporter.reporting)
        {
            if (inputDetector.isInputSelected())
            {
                return;
            }

            if (Input.GetKeyDown(options.zoom) && canMove)
            {
                toggleCameraView();
            }
        }
    }

    /// <summary>
    /// Runs every 0.0125 s of real time and then starts a fresh copy of itself, so it keeps ticking
    /// for the life of this component.
    /// </summary>
    IEnumerator moveCam()
    {
        yield return new WaitForSecondsRealtime(0.0125f);

        // The realtime wait keeps ticking while the game is paused, but with timeScale at 0 the
        // stars do not move.
        if (Time.timeScale > 0)
        {
            Vector3 pos = stars.position;
            pos.x += starInc;
            pos.y += starInc;
            stars.position = pos;
            // The check runs before the count changes. After the tick that makes movedAmount 1001,
            // the next tick still moves forward, then flips starInc and counts down. The stars
            // therefore swing about 1.0 unit each way on both axes.
            if (movedAmount > 1000 || movedAmount < -1000)
            {
                starInc *= -1;
            }
            if (starInc > 0)
            {
                movedAmount++;
            }
            else
            {
                movedAmount--;
            }
            
        }
        StartCoroutine(moveCam());
    }

    /// <summary>
    /// Direction codes are 0 left, 1 right, 2 up and 3 down; any other value changes nothing.
    /// borderOff clears the same flags.
    /// </summary>
    public void borderOn(int direction)
    {
        if (direction == 0)
        {
            moveCameraLeft = true;
        }
        else if (direction == 1)
        {
            moveCameraRight = true;
        }
        else if (direction == 2)
        {
            moveCameraUp = true;
        }
        else if (direction == 3)
        {
            moveCameraDown = true;
        }
    }
    public void borderOff(int direction)
    {
        if (direction == 0)
        {
            moveCameraLeft = false;
        }
        else if (direction == 1)
        {
            moveCameraRight = false;
        }
        else if (direction == 2)
        {
            moveCameraUp = false;
        }
        else if (direction == 3)
        {
            moveCameraDown = false;
        }
    }

    public void ShakeCamera(float intensity = 1)
    {
        StartCoroutine(CamShake(intensity));
    }

    IEnumerator CamShake(float intensity)
    {
        // canMove stays false for the whole shake, which blocks zoom input in Update.
        canMove = false;
        Vector3 from = mainCamera.transform.position;
        Vector3 to = from;
        // The target lies about intensity units above the start (±0.1) and up to intensity units
        // to either side.
        to.y += intensity + Random.Range(-0.1f, 0.1f);
        to.x += Random.Range(-1f * intensity, intensity);
        for(int f = 0; f < 5; f++)
        {
            float mod = shakeCurve.Evaluate(f/5f);
            mainCamera.transform.position = Vector3.Lerp(from, to, mod);
            // Five realtime steps of 0.02 s make the shake last about 0.1 s, regardless of
            // timeScale.
            yield return new WaitForSecondsRealtime(0.02f);
        }
        // Restores the exact starting position, because the curve's last sample is taken at 0.8,
        // not 1.
        mainCamera.transform.position = from;
        canMove = true;
    }

    /// <summary>
    /// Steps the background from red through yellow, green, cyan, blue and magenta back to red,
    /// changing one channel by 0.1 every 0.02 s, then restarts itself.
    /// </summary>
    IEnumerator pulse()
    {
        Color c = new Color(1, 0, 0, 1);
        BGren.color = c;
        for(int i = 0; i < 20; i++)
        {
            if (i < 10)
            {
                c.g += 0.1f;
            }
            else
            {
                c.r -= 0.1f;
            }
            yield return new WaitForSecondsRealtime(0.02f);
            BGren.color = c;
        }
        for (int i = 0; i < 20; i++)
        {
            if (i < 10)
            {
                c.b += 0.1f;
            }
            else
            {
                c.g -= 0.1f;
            }
            yield return new WaitForSecondsRealtime(0.02f);
            BGren.color = c;
        }
        for (int i = 0; i < 20; i++)
        {
            if (i < 10)
            {
                c.r += 0.1f;
            }
            else
            {
                c.b -= 0.1f;
            }
            yield return new WaitForSecondsRealtime(0.02f);
            BGren.color = c;
        }
        StartCoroutine(pulse());
    }
}

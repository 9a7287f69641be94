/*
 * Fades the colour of an optional Image and an optional Text from firstColor to secondColor and
 * back each time the component is enabled. Each leg takes frames steps of 1/framesPerSecond
 * seconds in unscaled time, so it runs at the same pace when Time.timeScale changes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public partial class flashAnimation : MonoBehaviour{
    [SerializeField] Text textTarget;
    [SerializeField] Image imageTarget;
    [SerializeField] int frames;
    [SerializeField] int framesPerSecond;
    [SerializeField] bool loop;

    private void OnEnable() {
        StartCoroutine(anim());
    }

    IEnumerator anim() {
        // With frames 4 and framesPerSecond 10, each step waits 0.1 s and blends at t = 0, 0.25,
        // 0.5, 0.75, so one full flash takes 0.8 s.
        float wait = 1f / framesPerSecond;
        Color curr = firstColor;
        
        for (int i = 0; i < frames; i++) {
            curr = Color.Lerp(firstColor, secondColor, (float)i / (float)frames);
            if (imageTarget != null) { imageTarget.color = curr; }
            if (textTarget != null) { textTarget.color = curr; }
            yield return new WaitForSecondsRealtime(wait);
        }
        // The loop never reaches t = 1, so the target colour is set exactly here.
        curr = secondColor;
        if (imageTarget != null) { imageTarget.color = curr; }
        if (textTarget != null) { textTarget.color = curr; }

        for (int i = 0; i < frames; i++) {
            curr = Color.Lerp(secondColor, firstColor, (float)i / (float)frames);
            if (imageTarget != null) { imageTarget.color = curr; }
            if (textTarget != null) { textTarget.color = curr; }
            yield return new WaitForSecondsRealtime(wait);
        }
        curr = firstColor;
        if (imageTarget != null) { imageTarget.color = curr; }
        if (textTarget != null) { textTarget.color = curr; }

        // Looping starts a fresh coroutine once this pass ends, instead of repeating inside it.
        if (loop) { StartCoroutine(anim()); }
    }
}

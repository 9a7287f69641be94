/*
 * Plays the frames on a UI Image at framesPerSecond, starting each time the object is enabled;
 * when loop is set, a new run starts after the last frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class spriteAnimation : MonoBehaviour
{
    [SerializeField]
    Image target;
    [SerializeField]
    Sprite[] frames;
    [SerializeField]
    int framesPerSecond;
    [SerializeField]
    bool loop;

    void OnEnable()
    {
        StartCoroutine(anim());
    }

    IEnumerator anim()
    {
        // At 12 fps each frame lasts about 0.083 s. Realtime waits ignore Time.timeScale.
        float increment = 1.0f / framesPerSecond;
        for (int i = 0; i < frames.Length; i++)
        {
            target.sprite = frames[i];
            yield return new WaitForSecondsRealtime(increment);
        }
        if (loop)
        {
            StartCoroutine(anim());
        }
    }
}

/*
 * Fades a CanvasGroup's alpha over blinkDuration seconds. It offers single fades, or a blink that
 * fades in, runs a callback at full opacity, fades out and then runs a second callback. blinkTask
 * holds the coroutine that was started last.
 */
using System;
using System.Collections;
using UnityEngine;

public class OverlayC : EntityC
{
    [SerializeField] private float blinkDuration = .5f;

    private CanvasGroup overlay;
    private IEnumerator blinkTask;

    private const float fullAlpha = 1;
    private const float noneAlpha = 0;

    protected override void OnPostInitialize()
    {
        base.OnPostInitialize();
        overlay = GetComponent<CanvasGroup>();
    }

    public void StartFadeOut()
    {
        blinkTask = FadeTask(fullAlpha, noneAlpha);
        StartCoroutine(blinkTask);
    }

    public void StartFadeIn()
    {
        blinkTask = FadeTask(noneAlpha, fullAlpha);
        StartCoroutine(blinkTask);
    }

    public void StartBlink(Action middleAction, Action postAction) 
    {
        // A blink stops the last stored coroutine before starting its own.
        if (blinkTask != null)
            StopCoroutine(blinkTask);

        blinkTask = BlinkTask(middleAction, postAction);
        StartCoroutine(blinkTask);
    }

    private IEnumerator BlinkTask(Action middleAction, Action postAction)
    {
        // The nested yield waits for the inner fade to finish, so the middle callback runs at
        // alpha 1.
        yield return FadeTask(noneAlpha, fullAlpha);
        middleAction?.Invoke();
        yield return FadeTask(fullAlpha, noneAlpha);
        postAction?.Invoke();
    }

    private IEnumerator FadeTask(float from, float to)
    {
        float duration = 0;

        // With blinkDuration 0.5 and 0.1-second frames, alpha moves 0.2 per frame over five
        // frames; Lerp clamps any overshoot past the end.
        while (duration < blinkDuration)
        {
            duration += Time.deltaTime;
            overlay.alpha = Mathf.Lerp(from, to, duration / blinkDuration);
            yield return 0;
        }

        // Snaps to the exact end value, since the loop's last step may fall short, and the loop is
        // skipped entirely when blinkDuration is zero.
        overlay.alpha = to;
    }
}

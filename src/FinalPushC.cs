/*
 * Plays the end-of-game sequence. Once started, it activates itself and steps through the
 * configured sprites. At each step it spawns an optional child object and waits that step's
 * duration, then invokes the callback at the end. It also exposes a transform for the camera to
 * follow.
 */
using System;
using System.Collections;
using UnityEngine;

public class FinalPushC : EntityC
{
    [SerializeField] private AnimationStep[] animationSteps;
    [SerializeField] private Transform cameraOffset;

    public Transform CameraOffset => cameraOffset;

    private SpriteRenderer visuals;

    protected override void OnPostInitialize()
    {
        base.OnPostInitialize();
        visuals = GetComponent<SpriteRenderer>();
    }

    public void StartAnimation(Action callback)
    {
        gameObject.SetActive(true);
        StartCoroutine(AnimationTask(callback));
    }

    private IEnumerator AnimationTask(Action callback)
    {
        for(int i = 0; i < animationSteps.Length; i++)
        {
            var step = animationSteps[i];

            visuals.sprite = step.Sprite;

            if(step.Spawnable != null)
                Destroy(Instantiate(step.Spawnable, Transform), 15);

            yield return new WaitForSeconds(step.Duration);
        }

        // This runs only after the last step's wait; with an empty step array it runs immediately.
        callback?.Invoke();
    }

    [Serializable]
    public class AnimationStep
    {
        public Sprite Sprite;
        public float Duration;
        public GameObject Spawnable;
    }
}

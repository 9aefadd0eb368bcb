/*
 * Moves its fish around the patrol points in a loop. On each tick it steps the fish toward the
 * current point. Once the fish is close, it advances the index with wraparound and applies that
 * point's flip. It then ticks the fish's colour.
 */
using System;
using UnityEngine;

public class PatrollerC : EntityC
{
    [Serializable]
    public class PatrolPoint
    {
        public Transform Target;
        public bool Flip;
    }

    [SerializeField] private float trackingSpeed = 5;
    [SerializeField] private float trackingDistance = 0.001f;
    [SerializeField] private BallyFishC entity;
    [SerializeField] private PatrolPoint[] targets;
    [SerializeField] private int currentTarget;

    /// <summary>
    /// This indexes targets directly, so currentTarget must be within range.
    /// </summary>
    private PatrolPoint stickyTarget => targets[currentTarget];

    protected override void OnPostInitialize()
    {
        base.OnPostInitialize();
        entity.Initialize();
    }

    public void Tick()
    {
        PatrolTick();
        entity.Tick();
    }

    private void PatrolTick()
    {
        if (stickyTarget == null)
            return;

        var current = entity.transform.position;
        var target = stickyTarget.Target.position;

        // trackingDistance is a squared distance: the default 0.001 means about 0.03 units.
        if (Vector2.SqrMagnitude(target - current) < trackingDistance)
        {
            // With three points the index goes 0, 1, 2, 0; the flip is read from the newly
            // selected point.
            currentTarget = (currentTarget + 1) % targets.Length;
            entity.FlipX(stickyTarget.Flip);
            // Returns without moving on the switch tick, so the fish holds still for one frame at
            // each point.
            return;
        }

        entity.transform.position = Vector3.MoveTowards(current, target, trackingSpeed * Time.deltaTime);
    }
}

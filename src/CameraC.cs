/*
 * Moves the camera toward a sticky target on each tick, keeping its own z and clamping x and y to
 * configured bounds. When the unclamped y falls below the lower bound, it raises
 * OnCameraHitBottom. Nothing moves until a target is set, or while the debug flag is on.
 */
using System;
using UnityEngine;

public class CameraC : EntityC
{
    [SerializeField] private float trackingSpeed = 5;
    [SerializeField] private float trackingDistance = 0.001f;
    [SerializeField] private Vector2 maximums;
    [SerializeField] private Vector2 minumums;
    [SerializeField] private bool startInDebugMode;

    private Transform stickyTarget;
    public Action OnCameraHitBottom;

    private float zDistance;

    protected override void OnPostInitialize()
    {
        base.OnPostInitialize();
        // The starting z is stored so that following a target never changes the camera's depth.
        zDistance = Transform.position.z;
    }

    public void SetStickyTarget(Transform target) => stickyTarget = target;

    public void Tick()
    {
        if (startInDebugMode || stickyTarget == null)
            return;

        var current = Transform.position;
        var target = stickyTarget.position; target.z = zDistance;

        // Vector2.SqrMagnitude drops the z difference, and the result is a squared distance
        // compared against trackingDistance.
        if (Vector2.SqrMagnitude(current - target) < trackingDistance)
            return;

        var position = Vector3.MoveTowards(current, target, trackingSpeed * Time.deltaTime);
        position.x = Mathf.Clamp(position.x, minumums.x, maximums.x);

        // y is captured before clamping so the bottom check can tell that the camera was pulled
        // lower than minumums.y.
        var y = position.y;
        position.y = Mathf.Clamp(position.y, minumums.y, maximums.y);

        Transform.position = position;

        // This fires on every tick that the pull goes below the bound, not just once, so listeners
        // remove themselves, as UnlockControl in GameC does.
        if (y < minumums.y)
            OnCameraHitBottom?.Invoke();
    }
}

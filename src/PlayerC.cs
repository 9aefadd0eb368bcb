/*
 * Player fish controlled by horizontal input, which sets its rigidbody's x speed and facing. On
 * each tick it darkens the sprite with depth and ties animation speed, sound pitch and volume to
 * horizontal speed.
 */
using UnityEngine;

public class PlayerC : EntityC
{
    [SerializeField] private float speed = 1;
    [SerializeField] private float audioPitchMultiplier = 1;
    [SerializeField] private float audioVolumeMultiplier = 1;

    public bool IsLanded { get; private set; }

    private Rigidbody2D body;
    private Vector2 target;
    private SpriteRenderer visuals;
    private Animator animator;
    private AudioSource audioSource;

    protected override void OnPostInitialize()
    {
        // Unlike the other entities, this override does not call base.OnPostInitialize, which is
        // empty in EntityC.
        visuals = GetComponent<SpriteRenderer>();
        body = GetComponent<Rigidbody2D>();
        animator = GetComponent<Animator>();
        // Animation stays frozen until movement gives it speed.
        animator.speed = 0;
        target = Vector2.zero;
        audioSource = GetComponent<AudioSource>();
    }

    public void TryMoveHorizontal(float amount)
    {
        var next = body.velocity;
        // Only x is replaced, so vertical velocity from gravity or flows is kept.
        next.x = amount * speed;
        body.velocity = next;

        // The sprite faces right when moving right, and a leftward move sets flipX to false.
        visuals.flipX = 0 < next.x;
    }

    public void Tick()
    {
        DepthColorTick();
        AnimationSpeedTick();
    }

    private void DepthColorTick()
    {
        Color.RGBToHSV(visuals.color, out float h, out float s, out float v);
        // At y = -30 the brightness is 0 (black); at y = 70 it is 1.
        v = (Transform.position.y + 30) / 100;
        visuals.color = Color.HSVToRGB(h, s, v);
    }

    private void AnimationSpeedTick()
    {
        // With an x speed of 0.5, horizontal is 1 and the animator speed is 2; pitch and volume
        // become 1 times their multipliers.
        var horizontal = 2 * Mathf.Abs(body.velocity.x);
        animator.speed = 2 * horizontal;

        audioSource.pitch = horizontal * audioPitchMultiplier;
        audioSource.volume = horizontal * audioVolumeMultiplier;
    }
}

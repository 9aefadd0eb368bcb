/*
 * Drives a fish sprite: it flips the sprite on request and, on each tick, sets its brightness from
 * its height.
 */
using UnityEngine;

public class BallyFishC : EntityC
{
    private SpriteRenderer visuals;

    protected override void OnPostInitialize()
    {
        base.OnPostInitialize();
        visuals = GetComponent<SpriteRenderer>();
    }

    public void FlipX(bool value)
    {
        visuals.flipX = value;
    }

    public void Tick()
    {
        Color.RGBToHSV(visuals.color, out float h, out float s, out float v);
        // Brightness rises with height: at y = 20, v = (20 + 30) / 100 = 0.5.
        v = (Transform.position.y + 30) / 100;
        visuals.color = Color.HSVToRGB(h, s, v);
    }
}

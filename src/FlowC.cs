/*
 * A current zone: on initialize it tints its child sprites by height. It plays a randomly pitched
 * sound when the player enters and pushes any overlapping rigidbody upward.
 */
using System;
using UnityEngine;

public class FlowC : EntityC
{
    [SerializeField] private float flowForce = 10;
    [SerializeField] private SpriteRenderer[] visuals;

    private AudioSource audioSource;

    protected override void OnPostInitialize()
    {
        base.OnPostInitialize();
        // Overwrites the serialized visuals array with every SpriteRenderer on this object and its
        // children; their colour is set once, from the flow's own height.
        visuals = GetComponentsInChildren<SpriteRenderer>();
        Array.ForEach(visuals, ChangeColor);

        audioSource = GetComponent<AudioSource>();
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.tag != "Player")
            return;

        // Pitch is picked between 0.8 and 1.2 on each entry.
        audioSource.pitch = UnityEngine.Random.Range(.8f, 1.2f);
        audioSource.Play();
    }

    private void OnTriggerStay2D(Collider2D collider) 
        => collider.attachedRigidbody.AddForce(Vector2.up * flowForce * Time.deltaTime);

    private void ChangeColor(SpriteRenderer visual)
    {
        Color.RGBToHSV(visual.color, out float h, out float s, out float v);
        v = (Transform.position.y + 30) / 100;
        visual.color = Color.HSVToRGB(h, s, v);
    }
}

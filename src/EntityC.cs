/*
 * Base class for game entities: Initialize caches the GameObject and Transform, then runs the
 * subclass hook, so it must be called before use.
 */
using UnityEngine;

public class EntityC : MonoBehaviour
{
    public GameObject GameObject { get; private set; }
    public Transform Transform { get; private set; }

    public void Initialize()
    {
        GameObject = gameObject;
        Transform = transform;
        OnPostInitialize();
    }

    protected virtual void OnPostInitialize() { }
}

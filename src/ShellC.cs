/*
 * Splits a shell on spawn by pushing its left and right rigidbodies apart with one-off impulses of
 * configurable strength.
 */
using UnityEngine;

public class ShellC : MonoBehaviour
{
    [SerializeField] private float leftForce = 100;
    [SerializeField] private float rightForce = 100;
    [SerializeField] private Rigidbody2D left;
    [SerializeField] private Rigidbody2D right;

    private void Start()
    {
        left.AddForce(Vector2.left * leftForce, ForceMode2D.Impulse);
        right.AddForce(Vector2.right * rightForce, ForceMode2D.Impulse);
    }
}

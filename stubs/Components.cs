// Stand-in for the Unity engine (not Unity's code): components that keep what the game's scripts
// set. Nothing is drawn or heard; Engine.cs moves the bodies and finds the trigger contacts.
namespace UnityEngine
{
    public class Sprite : Object { }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = new(1, 1, 1);
        public bool flipX;
    }

    public class Animator : Component
    {
        public float speed = 1;
    }

    public class AudioSource : Component
    {
        public float pitch = 1;
        public float volume = 1;
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }

    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1;

        /// <summary>Mass 1: a force adds force × deltaTime to the velocity, an impulse the force itself.</summary>
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) =>
            velocity += mode == ForceMode2D.Impulse ? force : force * Time.deltaTime;
    }

    public class Collider2D : Component
    {
        public bool isTrigger;
        public Rigidbody2D attachedRigidbody => GetComponent<Rigidbody2D>();
    }

    /// <summary>A box of the given size centred on its object.</summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new(1, 1);
    }
}

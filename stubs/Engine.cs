// Stand-in for the Unity engine (not Unity's code): the frame that Unity runs, here one call a
// frame from the host with the keys held, in Unity's order for what the game's scripts use. No
// rotation, scale or mass; physics is gravity, velocity and boxes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new();
        internal static readonly List<Coroutine> coroutines = new();
        internal static readonly List<(GameObject target, float time)> destroys = new();
        private static readonly HashSet<MonoBehaviour> started = new();
        private static HashSet<(Collider2D, Collider2D)> contacts = new();
        private static readonly Vector2 gravity = new(0, -9.81f);

        internal static float time;

        // Drops every object, for loading a fresh scene.
        public static void Clear()
        {
            objects.Clear();
            coroutines.Clear();
            destroys.Clear();
            started.Clear();
            contacts.Clear();
            Input.Hold(new KeyCode[0]);
        }

        public static void Tick(float deltaTime, params KeyCode[] held)
        {
            Time.deltaTime = deltaTime;
            time += deltaTime;
            Input.Hold(held);

            foreach (var behaviour in Active<MonoBehaviour>())
                if (behaviour.gameObject.activeInHierarchy && started.Add(behaviour))
                    Send(behaviour, "Start");

            Physics();

            foreach (var behaviour in Active<MonoBehaviour>())
                if (behaviour.gameObject.activeInHierarchy)
                    Send(behaviour, "Update");

            foreach (var coroutine in coroutines.ToArray())
                if (!coroutine.owner.gameObject.activeInHierarchy)
                    coroutines.Remove(coroutine);
                else if (coroutines.Contains(coroutine) && time > coroutine.wakeTime)
                    coroutine.Step();

            foreach (var destroy in destroys.Where(d => d.time <= time).ToArray())
            {
                destroys.Remove(destroy);
                destroy.target.transform.parent = null;
                objects.RemoveAll(destroy.target.Tree().Contains);
            }
        }

        // Moves each body axis by axis, stopping an axis where its box would overlap a solid box
        // without a body; then sends trigger messages to the trigger's object.
        private static void Physics()
        {
            var boxes = Active<BoxCollider2D>();
            foreach (var body in Active<Rigidbody2D>())
            {
                body.velocity += gravity * body.gravityScale * Time.deltaTime;
                var box = body.GetComponent<BoxCollider2D>();
                foreach (var step in new[] { new Vector3(body.velocity.x, 0), new Vector3(0, body.velocity.y) })
                {
                    body.transform.position += step * Time.deltaTime;
                    if (box == null || box.isTrigger || !boxes.Any(o => !o.isTrigger && o.attachedRigidbody == null && Overlap(box, o)))
                        continue;
                    body.transform.position -= step * Time.deltaTime;
                    body.velocity = new Vector2(step.x == 0 ? body.velocity.x : 0, step.y == 0 ? body.velocity.y : 0);
                }
            }

            var touching = new HashSet<(Collider2D, Collider2D)>();
            // Unity also sends trigger messages to the other collider's object, and sends
            // OnTriggerExit2D when contact ends; this stub sends only Enter and Stay, and only to
            // the trigger's object.
            foreach (var trigger in boxes.Where(b => b.isTrigger))
                foreach (var other in boxes)
                    if (other != trigger && (trigger.attachedRigidbody ?? other.attachedRigidbody) != null && Overlap(trigger, other))
                    {
                        touching.Add((trigger, other));
                        var message = contacts.Contains((trigger, other)) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                        foreach (var behaviour in trigger.gameObject.components.OfType<MonoBehaviour>())
                            Send(behaviour, message, other);
                    }
            contacts = touching;
        }

        private static bool Overlap(BoxCollider2D a, BoxCollider2D b)
        {
            Vector2 d = a.transform.position - b.transform.position;
            return Mathf.Abs(d.x) < (a.size.x + b.size.x) / 2 && Mathf.Abs(d.y) < (a.size.y + b.size.y) / 2;
        }

        private static T[] Active<T>() => objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();

        // Calls the behaviour's method of that name, private ones too, as Unity's messages do.
        private static void Send(MonoBehaviour behaviour, string message, params object[] args) =>
            behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, args, null);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public enum KeyCode { Space, Escape, LeftArrow, RightArrow }

    public static class Input
    {
        private static KeyCode[] held = { }, heldBefore = { };

        internal static void Hold(KeyCode[] keys)
        {
            heldBefore = held;
            held = keys;
        }

        public static bool anyKeyDown => held.Except(heldBefore).Any();

        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !heldBefore.Contains(key);

        /// <summary>
        /// Unity smooths a key axis towards its target over several frames and throws for an axis
        /// name that is not set up; this stub jumps straight to -1, 0 or 1 and gives 0 for any
        /// other name.
        /// </summary>
        public static float GetAxis(string axisName) => axisName != "Horizontal" ? 0
            : (held.Contains(KeyCode.RightArrow) ? 1 : 0) - (held.Contains(KeyCode.LeftArrow) ? 1 : 0);
    }

    public static class Application
    {
        public static event Action quitting;

        /// <summary>
        /// In a built player Unity also closes the application after raising quitting; this stub
        /// only raises the event.
        /// </summary>
        public static void Quit() => quitting?.Invoke();
    }
}

// Stand-in for the Unity engine (not Unity's code): the objects, components and behaviours that
// the game's scripts use, written from their calls. Components only keep what the scripts set:
// nothing is drawn or heard. Engine.cs runs the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class Object
    {
        public string name;

        // Copies the tree under parent, at its local position; fields of the copied behaviours that
        // point into the original tree point at the copies.
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            Copy(original as GameObject, parent, map);
            foreach (var behaviour in map.Values.OfType<MonoBehaviour>())
                for (var type = behaviour.GetType(); type != typeof(Component); type = type.BaseType)
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (field.GetValue(behaviour) is Object value && map.TryGetValue(value, out var copy))
                            field.SetValue(behaviour, copy);
            return (T)map[original];
        }

        private static void Copy(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name) { tag = original.tag };
            copy.SetActive(original.activeSelf);
            copy.transform.parent = parent;
            copy.transform.localPosition = original.transform.localPosition;
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (var component in original.components.Skip(1))
            {
                // MemberwiseClone copies references, so an array or list field is shared by the
                // original and the copy, whereas Unity's Instantiate gives the copy its own.
                var clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                copy.components.Add(clone);
                map[component] = clone;
            }
            foreach (var child in original.transform.children)
                Copy(child.gameObject, copy.transform, map);
        }

        /// <summary>
        /// Only a GameObject can be destroyed here: any other object gives a null target, and the
        /// engine's next Tick then throws, whereas Unity destroys a component on its own.
        /// </summary>
        public static void Destroy(Object obj, float t) => Engine.destroys.Add((obj as GameObject, Engine.time + t));
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new();

        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Unlike Unity, no OnEnable or OnDisable is sent; only the flag changes.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        // Own object first, then the children depth first; inactive ones only when asked for.
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Tree().Where(o => includeInactive || o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();

        internal IEnumerable<GameObject> Tree() => transform.children.SelectMany(c => c.gameObject.Tree()).Prepend(this);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new();
        private Transform parentTransform;

        public Vector3 localPosition;

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        // Keeps the world position, as Unity does.
        public Transform parent
        {
            get => parentTransform;
            set
            {
                var world = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = world;
            }
        }
    }

    public class MonoBehaviour : Component
    {
        // The first step runs at once; the engine runs the rest frame by frame.
        public void StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            Engine.coroutines.Add(coroutine);
            coroutine.Step();
        }

        public void StopCoroutine(IEnumerator routine) => Engine.coroutines.RemoveAll(c => c.root == routine);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    internal class Coroutine
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        private readonly Stack<IEnumerator> stack = new();
        internal float wakeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator root)
        {
            this.owner = owner;
            this.root = root;
            stack.Push(root);
        }

        // Runs to the next yield: null or a number waits a frame, WaitForSeconds its time, and an
        // IEnumerator runs nested.
        internal void Step()
        {
            while (stack.Count > 0)
            {
                var routine = stack.Peek();
                if (!routine.MoveNext())
                    stack.Pop();
                else if (routine.Current is IEnumerator nested)
                    stack.Push(nested);
                else
                {
                    wakeTime = Engine.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0);
                    return;
                }
            }
            Engine.coroutines.Remove(this);
        }
    }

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

        /// <summary>
        /// Nothing stops the sound here: isPlaying stays true once set, whereas Unity's turns false
        /// when the clip ends or Stop is called.
        /// </summary>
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

        // Mass 1: a force adds force × deltaTime to the velocity, an impulse the force itself.
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) =>
            velocity += mode == ForceMode2D.Impulse ? force : force * Time.deltaTime;
    }

    public class Collider2D : Component
    {
        public bool isTrigger;
        /// <summary>
        /// Unity also finds a Rigidbody2D on a parent object; this stub looks only on the
        /// collider's own object.
        /// </summary>
        public Rigidbody2D attachedRigidbody => GetComponent<Rigidbody2D>();
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new(1, 1);
    }
}

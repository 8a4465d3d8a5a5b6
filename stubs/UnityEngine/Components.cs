// Stand-in for Unity's built-in components (UnityEngine): renderers, 2D colliders and the
// point query over them, text meshes, audio, the animator with its state behaviours, rigid
// bodies and the orthographic main camera. Nothing is drawn; sounds and triggers are logged.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingLayerID { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer { }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }

        internal virtual bool Contains(Vector2 point) => false;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1, 1);

        internal override bool Contains(Vector2 point)
        {
            Vector3 scale = transform.lossyScale;
            Vector2 centre = (Vector2)transform.position + Vector2.Scale(offset, scale);
            return System.Math.Abs(point.x - centre.x) <= System.Math.Abs(size.x * scale.x) / 2
                && System.Math.Abs(point.y - centre.y) <= System.Math.Abs(size.y * scale.y) / 2;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override bool Contains(Vector2 point)
        {
            Vector3 scale = transform.lossyScale;
            float r = radius * System.Math.Max(System.Math.Abs(scale.x), System.Math.Abs(scale.y));
            return Vector2.Distance(point, (Vector2)transform.position + Vector2.Scale(offset, scale)) <= r;
        }
    }

    public static class Physics2D
    {
        /// <summary>The enabled collider of a live object that holds the point; of several, the
        /// one with the lowest z, ties going to the first made.</summary>
        public static Collider2D OverlapPoint(Vector2 point)
        {
            Collider2D best = null;
            foreach (Collider2D c in EngineHost.LiveComponents.OfType<Collider2D>())
            {
                if (c.enabled && c.Contains(point) && (best == null || c.transform.position.z < best.transform.position.z))
                    best = c;
            }
            return best;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 angularVelocity { get; set; }
    }

    public enum RigidbodyConstraints2D { None = 0, FreezeAll = 7 }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public RigidbodyConstraints2D constraints { get; set; }
    }

    public class Collision2D
    {
        public GameObject gameObject { get; set; }
    }

    public class AudioSource : Behaviour
    {
        public float volume { get; set; } = 1;
        public AudioClip clip { get; set; }
        public bool isPlaying { get; private set; }

        /// <summary>Plays the clip, if one is set; its name and volume go to the log.</summary>
        public void Play()
        {
            isPlaying = clip != null;
            if (clip != null) Debug.Log("sound " + clip.name + " at " + volume.ToString("0.##"));
        }
    }

    public struct AnimatorStateInfo { }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    /// <summary>
    /// A trigger goes to the log. When the host has attached state behaviours, a trigger starts a
    /// state: they get OnStateEnter, OnStateUpdate each frame and OnStateExit once stateLength
    /// seconds of the animator's time (scaled time times speed) have passed.
    /// </summary>
    public class Animator : Behaviour
    {
        public float speed { get; set; } = 1;
        public float stateLength { get; set; } = 1;
        public readonly List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();

        string pendingTrigger;
        bool inState;
        float stateTime;

        public void SetTrigger(string trigger)
        {
            Debug.Log(name + " animator: " + trigger);
            pendingTrigger = trigger;
        }

        internal void Advance()
        {
            if (!enabled || behaviours.Count == 0) return;
            if (pendingTrigger != null)
            {
                pendingTrigger = null;
                if (inState) Each(b => b.OnStateExit(this, new AnimatorStateInfo(), 0));
                inState = true;
                stateTime = 0;
                Each(b => b.OnStateEnter(this, new AnimatorStateInfo(), 0));
                return;
            }
            if (!inState) return;
            stateTime += Time.deltaTime * speed;
            Each(b => b.OnStateUpdate(this, new AnimatorStateInfo(), 0));
            if (stateTime >= stateLength)
            {
                inState = false;
                Each(b => b.OnStateExit(this, new AnimatorStateInfo(), 0));
            }
        }

        void Each(System.Action<StateMachineBehaviour> call)
        {
            foreach (StateMachineBehaviour b in behaviours.ToArray()) EngineHost.Run(() => call(b));
        }
    }

    /// <summary>The orthographic main camera: world (0, 0) at the screen's centre.</summary>
    public class Camera : Behaviour
    {
        public const int pixelWidth = 1280, pixelHeight = 720;
        public float orthographicSize = 5;
        public float cameraZ = -10;

        public static Camera main { get; } = new GameObject("Main Camera", true).AddComponent<Camera>();

        float PixelsPerUnit => pixelHeight / (2 * orthographicSize);

        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            return new Vector3((screen.x - pixelWidth / 2f) / PixelsPerUnit, (screen.y - pixelHeight / 2f) / PixelsPerUnit, cameraZ + screen.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            return new Vector3(world.x * PixelsPerUnit + pixelWidth / 2f, world.y * PixelsPerUnit + pixelHeight / 2f, world.z - cameraZ);
        }

        /// <summary>Half the width and half the height of the view in world units.</summary>
        public Vector2 halfView => new Vector2(pixelWidth / 2f / PixelsPerUnit, orthographicSize);
    }
}

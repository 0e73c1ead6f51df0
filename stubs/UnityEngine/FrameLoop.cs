// Stand-in for the Unity engine: the frame loop that the host program drives, scene loading, the
// 2D physics step and the camera's visibility messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time;
        public static float deltaTime;
        public static int frameCount;
    }

    public static class FrameLoop
    {
        /// <summary>
        /// Both the frame and the physics step: each Frame sends FixedUpdate exactly once with
        /// deltaTime equal to it, where Unity runs a variable number of fixed steps per frame of
        /// varying length.
        /// </summary>
        public const float Step = 0.02f;
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static bool suspended;
        internal static AsyncOperation loading;
        static readonly List<(float due, Action action)> later = new List<(float, Action)>();
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        // Empties the world and sets the clock back, as a fresh start of the program.
        public static void Reset()
        {
            foreach (GameObject go in objects)
                go.destroyed = true;
            objects.Clear();
            later.Clear();
            touching.Clear();
            loading = null;
            Time.time = Time.deltaTime = Time.frameCount = 0;
            Input.keysDown.Clear();
            Input.axes.Clear();
            AudioSource.played.Clear();
        }

        // Destroys the current scene's objects but those kept on load, then builds the named scene
        // and wakes what it holds.
        public static void LoadScene(string name)
        {
            foreach (GameObject go in objects.Where(o => o.transform.parent == null && !o.keepOnLoad).ToArray())
                go.Destroyed();
            suspended = true;
            scenes[name]();
            suspended = false;
            foreach (GameObject go in objects.Where(o => o.transform.parent == null).ToArray())
                go.Refresh();
        }

        public static void Run(float seconds)
        {
            for (int i = 0; i < Mathf.RoundToInt(seconds / Step); i++)
                Frame();
        }

        public static void Frame()
        {
            if (loading != null && loading.allowSceneActivation)
            {
                LoadScene(loading.sceneName);
                loading.isDone = true;
                loading = null;
            }
            Time.frameCount++;
            Time.time = Time.frameCount * Step;
            Time.deltaTime = Step;
            Scripts(null);
            Scripts("FixedUpdate");
            Physics();
            // No LateUpdate is sent after Update, unlike Unity.
            Scripts("Update");
            foreach (var item in later.Where(l => l.due <= Time.time + 0.0001f).ToArray())
            {
                later.Remove(item);
                item.action();
            }
            foreach (MonoBehaviour mb in objects.ToArray().SelectMany(o => o.components.OfType<MonoBehaviour>()).ToArray())
                mb.RunTimers();
            Scripts(null);
            Visibility();
            Input.keysDown.Clear();
            Input.axes.Clear();
        }

        internal static void Later(float delay, Action action)
        {
            later.Add((Time.time + delay, action));
        }

        static IEnumerable<T> Active<T>()
        {
            return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();
        }

        static void Scripts(string method)
        {
            foreach (MonoBehaviour mb in Active<MonoBehaviour>())
            {
                if (mb.gameObject.activeInHierarchy && mb.enabled && (method != null || !mb.started))
                    mb.Tick(method);
            }
        }

        internal static Rect Bounds(Collider2D c)
        {
            var box = (BoxCollider2D)c;
            Vector2 centre = (Vector2)c.transform.position + box.offset;
            return new Rect(centre - box.size / 2, centre + box.size / 2);
        }

        internal static Collider2D[] Colliders()
        {
            return Active<Collider2D>().Where(c => c.enabled).ToArray();
        }

        // Bodies fall and move; a body's solid collider is pushed out of solid colliders without a
        // body along the shallower axis; OnTriggerEnter2D goes to both sides of a new trigger contact.
        static void Physics()
        {
            foreach (Rigidbody2D body in Active<Rigidbody2D>())
            {
                body.velocity += Physics2D.gravity * body.gravityScale * Step;
                body.transform.position += (Vector3)(body.velocity * Step);
            }
            Collider2D[] colliders = Colliders();
            var now = new HashSet<(Collider2D, Collider2D)>();
            foreach (Collider2D a in colliders.Where(c => c.GetComponent<Rigidbody2D>() != null))
            {
                foreach (Collider2D b in colliders.Where(c => c.gameObject != a.gameObject))
                {
                    Rect ra = Bounds(a), rb = Bounds(b);
                    float dx = Math.Min(ra.max.x - rb.min.x, rb.max.x - ra.min.x);
                    float dy = Math.Min(ra.max.y - rb.min.y, rb.max.y - ra.min.y);
                    if (dx <= 0 || dy <= 0)
                        continue;
                    // Only entry is reported: Unity also sends OnTriggerStay2D, OnTriggerExit2D
                    // and, for solid contacts, OnCollisionEnter2D, which never come from here.
                    if (a.isTrigger || b.isTrigger)
                    {
                        now.Add((a, b));
                        if (!touching.Contains((a, b)) && !touching.Contains((b, a)) && !now.Contains((b, a)))
                        {
                            a.gameObject.Message("OnTriggerEnter2D", b);
                            b.gameObject.Message("OnTriggerEnter2D", a);
                        }
                    }
                    else if (b.GetComponent<Rigidbody2D>() == null)
                    {
                        Rigidbody2D body = a.GetComponent<Rigidbody2D>();
                        Vector3 p = a.transform.position;
                        if (dx < dy)
                        {
                            p.x += ra.center.x < rb.center.x ? -dx : dx;
                            body.velocity.x = 0;
                        }
                        else
                        {
                            p.y += ra.center.y < rb.center.y ? -dy : dy;
                            body.velocity.y = 0;
                        }
                        a.transform.position = p;
                    }
                }
            }
            touching = now;
        }

        static void Message(this GameObject go, string method, params object[] args)
        {
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray())
                mb.Send(method, args);
        }

        // A renderer is seen while its unit square at the object's position meets the main
        // camera's view.
        static void Visibility()
        {
            Camera cam = Camera.main;
            if (cam == null)
                return;
            // Unity uses the renderer's real bounds and counts every camera, not only the main
            // one.
            Vector2 half = new Vector2(cam.aspect * cam.orthographicSize + 0.5f, cam.orthographicSize + 0.5f);
            Vector2 centre = cam.transform.position;
            foreach (Renderer r in objects.SelectMany(o => o.components.OfType<Renderer>()).ToArray())
            {
                Vector2 d = (Vector2)r.transform.position - centre;
                bool seen = r.enabled && r.gameObject.activeInHierarchy && Mathf.Abs(d.x) < half.x && Mathf.Abs(d.y) < half.y;
                if (seen == r.seen)
                    continue;
                r.seen = seen;
                if (r.gameObject.activeInHierarchy)
                    r.gameObject.Message(seen ? "OnBecameVisible" : "OnBecameInvisible");
            }
        }
    }

    internal struct Rect
    {
        public Vector2 min, max;

        public Rect(Vector2 min, Vector2 max) { this.min = min; this.max = max; }

        public Vector2 center { get { return (min + max) / 2; } }
    }
}

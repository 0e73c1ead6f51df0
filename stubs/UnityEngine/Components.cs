// Stand-in for the Unity engine: physics, rendering, sound, animation, input and the small services
// the scripts call. Plain: no drawing, no mixing, no animation state machine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1;
        public float gravityScale = 1;

        public void AddForce(Vector2 force)
        {
            velocity += force / mass * FrameLoop.Step;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        public Vector2 offset;
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);

        /// <summary>
        /// Every collider is read as a box by FrameLoop.Bounds, whose cast throws for any other
        /// Collider2D; Unity tests each collider's own shape.
        /// </summary>
        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask)
        {
            int count = 0;
            foreach (Collider2D c in FrameLoop.Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0))
            {
                Rect box = FrameLoop.Bounds(c);
                float dx = Math.Max(Math.Max(box.min.x - point.x, point.x - box.max.x), 0);
                float dy = Math.Max(Math.Max(box.min.y - point.y, point.y - box.max.y), 0);
                if (dx * dx + dy * dy <= radius * radius && count < results.Length)
                    results[count++] = c;
            }
            return count;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public string sortingLayerName = "Default";
        internal bool seen;
    }

    public class Sprite : Object { }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];
        public Color startColor = Color.white, endColor = Color.white;
        public float startWidth = 1, endWidth = 1;

        public int positionCount
        {
            get { return positions.Length; }
            set { Array.Resize(ref positions, value); }
        }

        public void SetPosition(int index, Vector3 position) { positions[index] = position; }

        public Vector3 GetPosition(int index) { return positions[index]; }
    }

    public class ParticleSystem : Component
    {
        /// <summary>
        /// isPlaying stays true until Stop and no child system is started, while in Unity a
        /// non-looping system stops after its duration and Play also plays children by default.
        /// </summary>
        public bool isPlaying { get; private set; }

        // An inactive object emits nothing.
        public void Play() { isPlaying = gameObject.activeInHierarchy; }

        public void Stop() { isPlaying = false; }
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1;
    }

    public class Camera : Behaviour
    {
        static Camera main_;
        public float orthographicSize = 5;
        /// <summary>
        /// Fixed at 16:9 here; in Unity it follows the screen unless a script sets it.
        /// </summary>
        public float aspect = 16f / 9f;

        public static Camera main
        {
            get
            {
                if (main_ == null || !main_.gameObject.activeInHierarchy || !main_.CompareTag("MainCamera"))
                    main_ = FrameLoop.objects.Where(o => o.activeInHierarchy && o.CompareTag("MainCamera")).Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);
                return main_;
            }
        }
    }

    public class AudioClip : Object
    {
        public float length = 1;
    }

    public class AudioSource : Behaviour
    {
        // Names of the clips started, in order, for the host to show.
        public static readonly List<string> played = new List<string>();
        public AudioClip clip;
        public bool loop;
        public float volume = 1;
        public bool playOnAwake = true;
        bool playing;
        float startTime;

        public bool isPlaying
        {
            get { return playing && gameObject.activeInHierarchy && (loop || Time.time - startTime < clip.length); }
        }

        public void Play()
        {
            playing = clip != null;
            startTime = Time.time;
            if (playing)
                played.Add(clip.name);
        }

        public void Stop() { playing = false; }

        public void PlayOneShot(AudioClip oneShot) { played.Add(oneShot.name); }

        internal override void SetOn(bool value)
        {
            if (value && !on && playOnAwake)
                Play();
            on = value;
        }
    }

    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public class AnimatorControllerParameter
    {
        public string name;
        public AnimatorControllerParameterType type;
        public float defaultFloat;
        public int defaultInt;
        public bool defaultBool;
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimatorControllerParameter[] parameters = new AnimatorControllerParameter[0];
    }

    // Only parameters: the host reads them and calls the clips' events itself.
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        /// <summary>
        /// Starts empty, not from the controller's defaults: an unset name reads as 0 or false,
        /// where Unity gives the parameter's default.
        /// </summary>
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public AnimatorControllerParameter[] parameters { get { return runtimeAnimatorController.parameters; } }

        public void SetFloat(string name, float value) { values[name] = value; }
        public void SetInteger(string name, int value) { values[name] = value; }
        public void SetBool(string name, bool value) { values[name] = value; }
        /// <summary>
        /// A trigger stays set until ResetTrigger, whereas Unity clears it once a transition uses
        /// it.
        /// </summary>
        public void SetTrigger(string name) { values[name] = true; }
        public void ResetTrigger(string name) { values[name] = false; }

        public float GetFloat(string name) { return values.TryGetValue(name, out object v) ? (float)v : 0f; }
        public int GetInteger(string name) { return values.TryGetValue(name, out object v) ? (int)v : 0; }
        public bool GetBool(string name) { return values.TryGetValue(name, out object v) && (bool)v; }
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }

    public enum KeyCode { Space = 32 }

    // Key state that the host sets for the next frame.
    public static class Input
    {
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        /// <summary>
        /// An axis not set this frame gives 0; Unity throws for an axis name not defined in its
        /// input settings.
        /// </summary>
        public static float GetAxisRaw(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0; }

        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Held in memory only, lost when the program ends, unlike Unity's, which last between
        /// runs.
        /// </summary>
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0) { return ints.TryGetValue(key, out int v) ? v : defaultValue; }

        public static void SetInt(string key, int value) { ints[key] = value; }

        public static void DeleteAll() { ints.Clear(); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }

        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
    }

    // Drawn in the editor only: nothing here.
    public static class Gizmos
    {
        public static Color color;

        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawIcon(Vector3 center, string name) { }
    }

    public class HideInInspector : Attribute { }

    public class SpaceAttribute : Attribute { }

    public class AsyncOperation
    {
        internal string sceneName;
        public bool allowSceneActivation = true;
        public bool isDone;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            FrameLoop.loading = new AsyncOperation { sceneName = sceneName };
            return FrameLoop.loading;
        }
    }
}

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour { }

    public class Text : MonoBehaviour
    {
        public string text = "";
    }

    public class Image : MonoBehaviour
    {
        public Color color = Color.white;
    }
}

namespace UnityEngine.Advertisements
{
    // Stand-in for the ad service: an ad is always ready, and Show returns at once, as when the
    // player has watched it to the end.
    public static class Advertisement
    {
        public static bool IsReady(string placementId) { return true; }

        public static void Show(string placementId) { Debug.Log("Ad shown: " + placementId); }
    }
}

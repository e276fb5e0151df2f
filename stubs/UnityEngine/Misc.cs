// Stand-in for the rest of Unity's runtime that the scripts call: time, input, camera, the 2D point
// raycast, resources, player prefs, sound, renderers, coroutine waits, attributes and the log.
// Nothing is drawn; a sound that plays prints its clip's name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        // A frame lasts 1/60 s unless a test sets another length.
        public static float deltaTime { get; set; } = 1f / 60;
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Ended
    }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
    }

    public static class Input
    {
        public static int touchCount { get { return Engine.Touches.Length; } }
        public static Vector3 mousePosition { get; internal set; }

        public static Touch GetTouch(int index)
        {
            return Engine.Touches[index];
        }
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                // Any camera on the object FindGameObjectWithTag gives is returned, enabled or
                // not. Unity returns only an enabled camera with that tag.
                GameObject g = GameObject.FindGameObjectWithTag("MainCamera");
                return g == null ? null : g.GetComponent<Camera>();
            }
        }

        // One screen unit is one world unit, with the screen's centre on the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return transform.position + position;
        }
    }

    public class Collider2D : Behaviour
    {
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public static class Physics2D
    {
        // Only the point test of a ray with no direction: the first circle that holds the point.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            return new RaycastHit2D
            {
                collider = Engine.ActiveComponents<CircleCollider2D>()
                    .FirstOrDefault(c => c.enabled && Vector3.Distance((Vector2)c.transform.position, origin) <= c.radius)
            };
        }
    }

    public static class Resources
    {
        private static Dictionary<string, Object> registry = new Dictionary<string, Object>();

        // The host's part: what a Resources folder would hold under that path.
        public static void Register(string path, Object asset)
        {
            registry[path] = asset;
        }

        public static Object Load(string path)
        {
            return registry.TryGetValue(path, out Object asset) ? asset : null;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }
    }

    public static class Application
    {
        private static string dataPath;

        public static event System.Action quitting;

        // A folder that outlives a restart; a test may point it elsewhere.
        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null)
                {
                    dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Game");
                }
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            set
            {
                dataPath = value;
                PlayerPrefs.Reload();
            }
        }

        public static void Quit()
        {
            // This only raises quitting. Unlike Unity's player, the process keeps running.
            quitting?.Invoke();
        }
    }

    // Kept in a file under persistentDataPath, one "key=value" a line.
    public static class PlayerPrefs
    {
        private static Dictionary<string, int> values;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
        }

        internal static void Reload()
        {
            values = null;
        }

        private static Dictionary<string, int> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, int>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            int i = line.LastIndexOf('=');
                            values[line.Substring(0, i)] = int.Parse(line.Substring(i + 1));
                        }
                    }
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out int v) ? v : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            // Each SetInt rewrites the whole file at once, where Unity keeps changes in memory
            // until Save or quit.
            File.WriteAllLines(FilePath, Values.Select(p => p.Key + "=" + p.Value));
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute;
        private float level = 1;

        public bool isPlaying { get; private set; }

        public float volume
        {
            get { return level; }
            set { level = Math.Clamp(value, 0, 1); }
        }

        public void Play()
        {
            // isPlaying stays true until Stop, since no clip here ever ends. Unity clears it when
            // the clip finishes.
            isPlaying = clip != null;
            Speak(clip, mute);
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip clip)
        {
            Speak(clip, mute);
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            // Position and volume are ignored, so the clip's name prints even at volume 0.
            Speak(clip, false);
        }

        // The speaker: a clip that plays unmuted prints its name.
        private static void Speak(AudioClip clip, bool muted)
        {
            if (clip != null && !muted)
            {
                Console.WriteLine("♪ " + clip.name);
            }
        }
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }

    public class TextMesh : Component
    {
        public string text;
    }

    public class CanvasGroup : Behaviour
    {
        private float level = 1;
        public bool interactable = true;

        public float alpha
        {
            get { return level; }
            set { level = Math.Clamp(value, 0, 1); }
        }
    }

    // Stands in for an animator whose clip ends in an animation event: after length seconds it
    // calls the named method on its object.
    public class Animation : MonoBehaviour
    {
        public float length;
        public string function;
        private float playing;

        private void OnEnable()
        {
            playing = 0;
        }

        private void Update()
        {
            playing += Time.deltaTime;
            if (playing >= length && playing - Time.deltaTime < length)
            {
                gameObject.SendMessage(function);
            }
        }
    }

    public class YieldInstruction
    {
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal System.Collections.IEnumerator routine;
        internal object Current;
        internal int frame;
        internal float until;
        internal bool done;
        internal List<Coroutine> waiters = new List<Coroutine>();
    }

    public class AsyncOperation : YieldInstruction
    {
        internal string sceneName;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ContextMenu : Attribute
    {
        public readonly string menuItem;

        public ContextMenu(string itemName)
        {
            menuItem = itemName;
        }
    }
}

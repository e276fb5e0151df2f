// Stand-in for Unity's UI, events, scene manager and the other namespaces that the scripts import.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal List<Delegate> listeners = new List<Delegate>();

        internal UnityEventBase Copy(Func<Delegate, Delegate> remap)
        {
            UnityEventBase copy = (UnityEventBase)MemberwiseClone();
            copy.listeners = listeners.Select(remap).ToList();
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToList())
            {
                call();
            }
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            listeners.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToList())
            {
                call(arg0);
            }
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Text : MonoBehaviour
    {
        public string text;
        public Color color = Color.white;
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Button : MonoBehaviour
    {
        public bool interactable = true;
        public UnityEvent onClick = new UnityEvent();
    }

    public class Toggle : MonoBehaviour
    {
        public bool interactable = true;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        private bool on = true;

        // Setting a new value tells the listeners, as Unity's toggle does.
        public bool isOn
        {
            get { return on; }
            set
            {
                if (on != value)
                {
                    on = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }
}

namespace UnityEngine.Rendering
{
    public class SortingGroup : Behaviour
    {
        public string sortingLayerName = "Default";
    }
}

namespace UnityEngine.Audio
{
    // SoundMannager imports this namespace but calls nothing of it.
    public class AudioMixer : Object
    {
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        private static Dictionary<string, System.Action> scenes = new Dictionary<string, System.Action>();

        // The host's part: the code that builds what the scene's file would hold.
        public static void Register(string name, System.Action build)
        {
            scenes[name] = build;
        }

        // Closes the open scene and builds the named one; all of its objects are made before
        // any Awake runs.
        public static void LoadScene(string name)
        {
            // The scene loads within this call, whereas Unity finishes LoadScene on the next
            // frame; a name that was never registered throws KeyNotFoundException here instead of
            // Unity's logged error.
            foreach (GameObject g in Engine.Roots.Where(r => !Engine.Kept.Contains(r)).ToList())
            {
                Engine.DestroyNow(g);
            }
            List<GameObject> before = Engine.Roots.ToList();
            Engine.Building = true;
            try
            {
                scenes[name]();
            }
            finally
            {
                Engine.Building = false;
            }
            foreach (GameObject g in Engine.Roots.Except(before).ToList())
            {
                if (g.activeInHierarchy)
                {
                    Engine.Activate(g);
                }
            }
        }

        public static AsyncOperation LoadSceneAsync(string name)
        {
            // Only records the operation, so no part of the scene is built during this call, while
            // Unity starts loading at once.
            Engine.PendingLoad = new AsyncOperation { sceneName = name, allowSceneActivation = true };
            return Engine.PendingLoad;
        }
    }
}

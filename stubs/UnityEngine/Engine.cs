// Stand-in for the Unity player loop: messages, coroutines, frames, Instantiate, Destroy and
// scene loading. Not part of Unity's API: the host runs the game through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> Roots = new List<GameObject>();
        internal static HashSet<GameObject> Kept = new HashSet<GameObject>();
        internal static bool Building;
        internal static AsyncOperation PendingLoad;
        internal static Touch[] Touches = new Touch[0];
        private static List<Coroutine> running = new List<Coroutine>();
        private static List<Object> toDestroy = new List<Object>();
        private static Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // Ends everything, as a new start of the player would.
        public static void Reset()
        {
            foreach (GameObject g in Roots.ToArray())
            {
                DestroyNow(g);
            }
            Kept.Clear();
            running.Clear();
            toDestroy.Clear();
            PendingLoad = null;
            Touches = new Touch[0];
            Time.time = 0;
            Time.frameCount = 0;
            PlayerPrefs.Reload();
        }

        // Runs one frame with the given touches.
        public static void Frame(params Touch[] touches)
        {
            Touches = touches;
            if (touches.Length > 0)
            {
                Input.mousePosition = touches[0].position;
            }
            Time.frameCount++;
            Time.time += Time.deltaTime;
            foreach (MonoBehaviour m in Behaviours().Where(m => !m.started).ToList())
            {
                if (Live(m))
                {
                    m.started = true;
                    Send(m, "Start");
                }
            }
            // Only Start and Update are sent each frame. Unlike Unity, no FixedUpdate or
            // LateUpdate message is ever called, so code in those methods never runs here.
            foreach (MonoBehaviour m in Behaviours().Where(m => m.started).ToList())
            {
                if (Live(m))
                {
                    Send(m, "Update");
                }
            }
            foreach (Coroutine c in running.ToList())
            {
                // Any other yielded value resumes on the next frame, including an AsyncOperation.
                // Unity instead holds a coroutine on an AsyncOperation until it is done. The 1e-4
                // margin stops float rounding in the summed Time.time from ending a WaitForSeconds
                // one frame late.
                bool ready = c.Current is WaitForSeconds w ? Time.time >= c.until - 1e-4f
                    : !(c.Current is WaitForEndOfFrame || c.Current is Coroutine) && c.frame < Time.frameCount;
                if (ready && running.Contains(c))
                {
                    Step(c);
                }
            }
            foreach (Coroutine c in running.Where(c => c.Current is WaitForEndOfFrame).ToList())
            {
                if (running.Contains(c))
                {
                    Step(c);
                }
            }
            foreach (Object o in toDestroy.ToList())
            {
                DestroyNow(o);
            }
            toDestroy.Clear();
            Touches = new Touch[0];
            if (PendingLoad != null)
            {
                // Progress climbs a fixed 0.05 each frame and stops at 0.9, so every load takes
                // the same number of frames whatever the scene. As in Unity, progress waits at 0.9
                // while allowSceneActivation is false.
                PendingLoad.progress = Math.Min(0.9f, PendingLoad.progress + 0.05f);
                if (PendingLoad.allowSceneActivation && PendingLoad.progress >= 0.9f)
                {
                    AsyncOperation op = PendingLoad;
                    PendingLoad = null;
                    SceneManagement.SceneManager.LoadScene(op.sceneName);
                    op.progress = 1;
                    op.isDone = true;
                }
            }
        }

        private static bool Live(Behaviour b)
        {
            return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;
        }

        // Active objects, parents before children.
        public static IEnumerable<GameObject> ActiveObjects()
        {
            return Roots.ToList().SelectMany(r => ActiveTree(r, true));
        }

        internal static IEnumerable<GameObject> ActiveTree(GameObject g, bool checkSelf)
        {
            if (checkSelf && !g.activeInHierarchy)
            {
                yield break;
            }
            yield return g;
            foreach (Transform child in g.transform.children.ToList())
            {
                if (child.gameObject.activeSelf)
                {
                    foreach (GameObject d in ActiveTree(child.gameObject, false))
                    {
                        yield return d;
                    }
                }
            }
        }

        internal static IEnumerable<GameObject> Tree(GameObject g)
        {
            yield return g;
            foreach (Transform child in g.transform.children.ToList())
            {
                foreach (GameObject d in Tree(child.gameObject))
                {
                    yield return d;
                }
            }
        }

        internal static IEnumerable<T> ActiveComponents<T>()
        {
            return ActiveObjects().SelectMany(g => g.components.OfType<T>());
        }

        private static IEnumerable<MonoBehaviour> Behaviours()
        {
            return ActiveComponents<MonoBehaviour>().Where(m => m.enabled && m.awoken);
        }

        #region Messages
        // Calls a message by name: the most derived declaration, private ones in a base class too.
        internal static void Send(Component c, string name)
        {
            Type type = c.GetType();
            if (!messages.TryGetValue((type, name), out MethodInfo method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethods(All).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == 0);
                }
                messages[(type, name)] = method;
            }
            if (method != null)
            {
                // The method's return value is dropped, so the body of an IEnumerator Start never
                // runs. Unity would start it as a coroutine.
                Call(() => method.Invoke(c, null));
            }
        }

        private static void Call(System.Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Exception inner = e is TargetInvocationException t ? t.InnerException : e;
                Debug.LogError(inner.GetType().Name + ": " + inner.Message);
            }
        }

        internal static void ActiveChanged(GameObject g, bool was)
        {
            bool now = g.activeInHierarchy;
            if (was == now || Building)
            {
                return;
            }
            if (now)
            {
                Activate(g);
            }
            else
            {
                Deactivate(g);
            }
        }

        // Awake once, then OnEnable, for each object that has just become active.
        internal static void Activate(GameObject root)
        {
            foreach (GameObject g in ActiveTree(root, false).ToList())
            {
                foreach (Component c in g.components.ToList())
                {
                    if (!g.activeInHierarchy || c.destroyed)
                    {
                        break;
                    }
                    Wake(c);
                }
            }
        }

        private static void Wake(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
            }
            if (c is Behaviour b && b.enabled && c.gameObject.activeInHierarchy)
            {
                Send(c, "OnEnable");
            }
        }

        private static void Deactivate(GameObject root)
        {
            foreach (GameObject g in ActiveTree(root, false).ToList())
            {
                foreach (Component c in g.components.ToList())
                {
                    if (c is MonoBehaviour m)
                    {
                        StopCoroutines(m);
                    }
                    if (c is Behaviour b && b.enabled && b.awoken)
                    {
                        Send(c, "OnDisable");
                    }
                }
            }
        }

        internal static void Added(Component c)
        {
            if (!Building && c.gameObject.activeInHierarchy)
            {
                Wake(c);
            }
        }
        #endregion

        #region Destroy
        internal static void DestroyLater(Object o)
        {
            if (o != null && !toDestroy.Contains(o))
            {
                toDestroy.Add(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o == null)
            {
                return;
            }
            // Only a GameObject can be destroyed here. Unity's Destroy also removes a single
            // component, but any Object other than a GameObject throws at this cast.
            GameObject g = (GameObject)o;
            if (g.activeInHierarchy)
            {
                Deactivate(g);
            }
            foreach (GameObject d in Tree(g).ToList())
            {
                foreach (Component c in d.components.ToList())
                {
                    if (c.awoken)
                    {
                        Send(c, "OnDestroy");
                    }
                    c.destroyed = true;
                }
                d.destroyed = true;
            }
            Transform parent = g.transform.parent;
            if (parent != null)
            {
                parent.children.Remove(g.transform);
            }
            Roots.Remove(g);
        }
        #endregion

        #region Coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            running.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            running.RemoveAll(c => c.owner == owner);
        }

        // Runs a coroutine to its next yield; one that ends wakes those that wait for it.
        private static void Step(Coroutine c)
        {
            while (true)
            {
                bool more = false;
                bool failed = true;
                Call(() =>
                {
                    more = c.routine.MoveNext();
                    failed = false;
                });
                if (failed || !running.Contains(c))
                {
                    running.Remove(c);
                    return;
                }
                if (!more)
                {
                    running.Remove(c);
                    c.done = true;
                    foreach (Coroutine waiter in c.waiters.Where(w => running.Contains(w)).ToList())
                    {
                        Step(waiter);
                    }
                    return;
                }
                object current = c.routine.Current;
                c.Current = current;
                c.frame = Time.frameCount;
                if (current is WaitForSeconds w)
                {
                    c.until = Time.time + w.seconds;
                }
                if (current is Coroutine child)
                {
                    if (child.done)
                    {
                        continue;
                    }
                    child.waiters.Add(c);
                }
                return;
            }
        }
        #endregion

        #region Instantiate
        internal static Object Clone(Object original, Transform parent)
        {
            GameObject source = original is Component oc ? oc.gameObject : (GameObject)original;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CloneObject(source, map);
            copy.name = source.name + "(Clone)";
            if (parent != null)
            {
                copy.transform.parentTransform = parent;
                parent.children.Add(copy.transform);
            }
            else
            {
                Roots.Add(copy);
            }
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
            {
                if (pair.Key is Component from)
                {
                    CopyFields(from, pair.Value, map);
                }
            }
            if (!Building && copy.activeInHierarchy)
            {
                Activate(copy);
            }
            return map[original];
        }

        private static GameObject CloneObject(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name, (Transform)Activator.CreateInstance(source.transform.GetType()));
            copy.tag = source.tag;
            copy.active = source.active;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components.Skip(1))
            {
                Component cc = (Component)Activator.CreateInstance(c.GetType());
                copy.Attach(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject cg = CloneObject(child.gameObject, map);
                cg.transform.parentTransform = copy.transform;
                copy.transform.children.Add(cg.transform);
            }
            return copy;
        }

        // Copies what Unity would serialize: public and [SerializeField] fields of the scripts,
        // and the engine components' own state.
        private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(All))
                {
                    bool engine = t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsLiteral || f.IsInitOnly
                        || !(engine || (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType)))
                    {
                        continue;
                    }
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
        }

        private static bool Serializable(Type t)
        {
            if (t.IsArray)
            {
                return Serializable(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Serializable(t.GetGenericArguments()[0]);
            }
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || (t.Namespace ?? "").StartsWith("UnityEngine")
                || t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string _:
                    return value;
                case Array array:
                    Array newArray = (Array)array.Clone();
                    for (int i = 0; i < array.Length; i++)
                    {
                        newArray.SetValue(CopyValue(array.GetValue(i), map), i);
                    }
                    return newArray;
                case IList list:
                    IList newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                    {
                        newList.Add(CopyValue(item, map));
                    }
                    return newList;
                case UnityEventBase e:
                    return e.Copy(d => Remap(d, map));
            }
            if (value.GetType().IsValueType)
            {
                return value;
            }
            object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(value.GetType());
            CopyFields(value, copy, map);
            return copy;
        }

        // A listener on an object inside the original calls the clone's object instead.
        private static Delegate Remap(Delegate d, Dictionary<Object, Object> map)
        {
            object target = d.Target;
            if (target is Object o)
            {
                target = map.TryGetValue(o, out Object mapped) ? mapped : o;
            }
            else if (target != null)
            {
                target = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, null);
                foreach (FieldInfo f in target.GetType().GetFields(All))
                {
                    if (f.GetValue(target) is Object fo && map.TryGetValue(fo, out Object mapped))
                    {
                        f.SetValue(target, mapped);
                    }
                }
            }
            return target == null ? d : Delegate.CreateDelegate(d.GetType(), target, d.Method);
        }
        #endregion

        #region Host
        // A press on the active button, toggle or pointer-down handler of that name, as a finger on
        // the screen would give.
        public static bool Press(string name)
        {
            foreach (GameObject g in ActiveObjects().Where(g => g.name == name).ToList())
            {
                bool blocked = false;
                for (Transform t = g.transform; t != null; t = t.parent)
                {
                    CanvasGroup group = t.GetComponent<CanvasGroup>();
                    blocked |= group != null && !group.interactable;
                }
                UI.Button button = g.GetComponent<UI.Button>();
                UI.Toggle toggle = g.GetComponent<UI.Toggle>();
                // With no button, the press goes to the nearest pointer-down handler above.
                EventSystems.IPointerDownHandler handler = g.transform.GetComponentInParent<EventSystems.IPointerDownHandler>();
                if (!blocked && button != null && button.interactable)
                {
                    button.onClick.Invoke();
                    return true;
                }
                if (!blocked && toggle != null && toggle.interactable)
                {
                    toggle.isOn = !toggle.isOn;
                    return true;
                }
                if (!blocked && handler != null)
                {
                    handler.OnPointerDown(new EventSystems.PointerEventData());
                    return true;
                }
            }
            return false;
        }

        // Runs a [ContextMenu] item of the object's scripts, as the editor's menu does.
        public static bool RunContextMenu(GameObject g, string item)
        {
            foreach (Component c in g.components.ToList())
            {
                for (Type t = c.GetType(); t != null; t = t.BaseType)
                {
                    MethodInfo m = t.GetMethods(All).FirstOrDefault(x => x.GetCustomAttribute<ContextMenu>()?.menuItem == item);
                    if (m != null)
                    {
                        Call(() => m.Invoke(c, null));
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion
    }
}

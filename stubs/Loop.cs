// Stand-in for the Unity engine: the player loop, coroutines, destruction, instantiation, 2D
// triggers and scene loading. Host is this stand-in's own door for the program that plays Unity's
// part: it registers scenes, loads the first and steps frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSecondsRealtime(float seconds) => this.seconds = seconds;
    }

    public class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float resumeAt;
        internal int frame;
        internal bool stopped;
    }

    public static class Host
    {
        internal const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<(Object target, float time)> destroyQueue = new List<(Object, float)>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static bool loading;
        private static int frame;
        private static float fixedTime;
        internal static int? pendingScene;
        internal static int activeScene;

        /// <summary>Set by Application.Quit: the host's loop ends.</summary>
        public static bool quit;

        public static IEnumerable<GameObject> Objects => objects;

        public static void RegisterScene(int buildIndex, Action build) => scenes[buildIndex] = build;

        /// <summary>Clears every object, value and setting, as a fresh start of the program does.</summary>
        public static void Reset()
        {
            foreach (GameObject root in objects.Where(g => g.transform.parent is null).ToList())
            {
                DestroyNow(root);
            }
            destroyQueue.Clear();
            coroutines.Clear();
            scenes.Clear();
            pendingScene = null;
            quit = false;
            frame = 0;
            fixedTime = 0;
            Time.time = Time.unscaledTime = Time.deltaTime = Time.unscaledDeltaTime = 0;
            Time.timeScale = 1;
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
            EventSystem.current = null;
            InputAction.Reset();
            PlayerPrefs.values = null;
        }

        /// <summary>Replaces every object not kept by DontDestroyOnLoad with the registered scene.</summary>
        public static void Load(int buildIndex)
        {
            foreach (GameObject root in objects.Where(g => g.transform.parent is null && !g.kept).ToList())
            {
                DestroyNow(root);
            }
            activeScene = buildIndex;
            int first = objects.Count;
            loading = true;
            try
            {
                scenes[buildIndex]();
            }
            finally
            {
                loading = false;
            }
            foreach (GameObject created in objects.Skip(first).ToList())
            {
                Wake(created);
            }
        }

        /// <summary>A prefab: an object that the loop never runs, only copies.</summary>
        public static GameObject Prefab(string name)
        {
            GameObject prefab = new GameObject(name) { prefab = true };
            objects.Remove(prefab);
            return prefab;
        }

        public static void Frame(float seconds)
        {
            frame++;
            Time.unscaledDeltaTime = seconds;
            Time.unscaledTime += seconds;
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;

            fixedTime += Time.deltaTime;
            // No cap limits the fixed steps in one frame, unlike Unity's Time.maximumDeltaTime, so
            // a single Frame(1) with a time scale of 1 runs FixedUpdate and the physics step about
            // 50 times at the default 0.02.
            while (fixedTime >= Time.fixedDeltaTime)
            {
                fixedTime -= Time.fixedDeltaTime;
                Send("FixedUpdate");
                Physics();
            }
            // Only FixedUpdate and Update are sent (Start goes along with each); Unity also calls
            // LateUpdate every frame, which this loop never does.
            Send("Update");
            Resume(false);
            foreach (AudioSource source in Live().SelectMany(g => g.components.OfType<AudioSource>()))
            {
                source.Advance(seconds);
            }
            Resume(true);

            DestroyDue();
            if (pendingScene is int index)
            {
                pendingScene = null;
                Load(index);
                DestroyDue();
            }
        }

        private static IEnumerable<GameObject> Live() => objects.Where(g => g.activeInHierarchy).ToList();

        private static IEnumerable<MonoBehaviour> Scripts(GameObject g) => g.components.OfType<MonoBehaviour>().Where(s => s.enabled).ToList();

        private static void Send(string message)
        {
            foreach (string name in new[] { "Start", message })
            {
                foreach (MonoBehaviour script in Live().SelectMany(Scripts).ToList())
                {
                    if (script.destroyed || !script.gameObject.activeInHierarchy || (name == "Start") == script.started)
                    {
                        continue;
                    }
                    script.started = true;
                    Call(script, name);
                }
            }
        }

        internal static void Call(MonoBehaviour script, string message, params object[] args)
        {
            Type type = script.GetType();
            if (!methods.TryGetValue((type, message), out MethodInfo method))
            {
                methods[(type, message)] = method = type.GetMethod(message, Flags);
            }
            if (method != null)
            {
                Call(script, method, args.Length == 0 ? null : args);
            }
        }

        // Like Unity, an exception in a script is reported and the loop goes on.
        internal static void Call(MonoBehaviour script, MethodInfo method, object[] args)
        {
            try
            {
                method.Invoke(method.IsStatic ? null : script, args);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
            }
        }

        internal static void Register(GameObject g) => objects.Add(g);

        internal static void Added(Component component)
        {
            if (component is MonoBehaviour script && !loading && !component.gameObject.prefab && component.gameObject.activeInHierarchy)
            {
                Wake(script);
            }
        }

        private static void Wake(GameObject g)
        {
            if (g.activeInHierarchy)
            {
                foreach (MonoBehaviour script in g.components.OfType<MonoBehaviour>().ToList())
                {
                    Wake(script);
                }
            }
        }

        private static void Wake(MonoBehaviour script)
        {
            if (!script.awoken)
            {
                script.awoken = true;
                Call(script, "Awake");
            }
            if (script.enabled)
            {
                Call(script, "OnEnable");
            }
        }

        internal static void ActiveChanged(GameObject g, bool wasActive)
        {
            if (loading || g.prefab || wasActive == g.activeInHierarchy)
            {
                return;
            }
            foreach (Transform t in g.transform.Walk().ToList())
            {
                if (!ActiveUpTo(t, g.transform))
                {
                    continue;
                }
                if (!wasActive)
                {
                    Wake(t.gameObject);
                }
                else
                {
                    foreach (MonoBehaviour script in Scripts(t.gameObject).Where(s => s.awoken))
                    {
                        Call(script, "OnDisable");
                    }
                }
            }
        }

        private static bool ActiveUpTo(Transform t, Transform top)
        {
            for (; t != top; t = t.parent)
            {
                if (!t.gameObject.active)
                {
                    return false;
                }
            }
            return true;
        }

        internal static void Destroy(Object target, float delay)
        {
            if (!(target is null))
            {
                destroyQueue.Add((target, Time.time + delay));
            }
        }

        private static void DestroyDue()
        {
            foreach (var entry in destroyQueue.Where(e => e.time <= Time.time).ToList())
            {
                destroyQueue.Remove(entry);
                DestroyNow(entry.target);
            }
        }

        /// <summary>
        /// Only OnDisable is sent on the way out, for a destroyed script or through
        /// SetActive(false) for a destroyed object; Unity also calls OnDestroy on each destroyed
        /// script, which this stub never does, neither here nor when Load clears a scene.
        /// </summary>
        private static void DestroyNow(Object target)
        {
            if (target.destroyed)
            {
                return;
            }
            if (target is Component component)
            {
                if (component is MonoBehaviour script && script.enabled && component.gameObject.activeInHierarchy)
                {
                    Call(script, "OnDisable");
                }
                component.gameObject.components.Remove(component);
                component.destroyed = true;
                return;
            }
            GameObject g = (GameObject)target;
            if (g.activeInHierarchy)
            {
                g.SetActive(false);
            }
            g.transform.parent = null;
            foreach (Transform t in g.transform.Walk().ToList())
            {
                t.gameObject.destroyed = true;
                t.gameObject.components.ForEach(c => c.destroyed = true);
                objects.Remove(t.gameObject);
            }
        }

        internal static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copies = new Dictionary<Object, Object>();
            GameObject copy = Copy(original, null, copies);
            // References inside the original point into the copy.
            foreach (Component component in copies.Values.OfType<Component>())
            {
                for (Type type = component.GetType(); type != typeof(Object); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(Flags | BindingFlags.DeclaredOnly))
                    {
                        if (field.GetValue(component) is Object value && copies.TryGetValue(value, out Object mapped))
                        {
                            field.SetValue(component, mapped);
                        }
                    }
                }
            }
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            foreach (Transform t in copy.transform.Walk().ToList())
            {
                Wake(t.gameObject);
            }
            return copy;
        }

        private static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> copies)
        {
            GameObject copy = new GameObject(original.name + (parent is null ? "(Clone)" : ""))
            {
                tag = original.tag,
                layer = original.layer,
                active = original.active
            };
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            copy.transform.SetParent(parent, false);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localScale = original.transform.localScale;
            copy.transform.rotation = original.transform.rotation;
            foreach (Component component in original.components.Skip(1))
            {
                // Every field, private and unserialized ones included, is copied as it stands on
                // the original; Unity's Instantiate copies only serialized fields and leaves the
                // rest at their initial values.
                Component clone = (Component)component.ShallowCopy();
                if (clone is MonoBehaviour script)
                {
                    script.awoken = script.started = false;
                }
                copies[component] = clone;
                copy.components.Add(clone);
            }
            foreach (Transform child in original.transform.children)
            {
                Copy(child.gameObject, copy.transform, copies);
            }
            return copy;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { owner = owner };
            coroutine.stack.Push(routine);
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner) => coroutines.FindAll(c => c.owner == owner).ForEach(c => c.stopped = true);

        private static void Resume(bool endOfFrame)
        {
            foreach (Coroutine coroutine in coroutines.ToList())
            {
                if (coroutine.stopped || coroutine.owner.destroyed || !coroutine.owner.gameObject.activeInHierarchy)
                {
                    coroutines.Remove(coroutine);
                    continue;
                }
                bool ready = coroutine.wait switch
                {
                    WaitForEndOfFrame => endOfFrame,
                    WaitForSeconds => Time.time >= coroutine.resumeAt,
                    WaitForSecondsRealtime => Time.unscaledTime >= coroutine.resumeAt,
                    _ => !endOfFrame && coroutine.frame < frame
                };
                if (ready)
                {
                    Step(coroutine);
                }
            }
        }

        private static void Step(Coroutine coroutine)
        {
            coroutine.frame = frame;
            while (coroutine.stack.Count > 0)
            {
                IEnumerator routine = coroutine.stack.Peek();
                try
                {
                    if (!routine.MoveNext())
                    {
                        coroutine.stack.Pop();
                        continue;
                    }
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                    break;
                }
                coroutine.wait = routine.Current;
                switch (routine.Current)
                {
                    case IEnumerator inner:
                        coroutine.stack.Push(inner);
                        continue;
                    case WaitForSeconds wait:
                        coroutine.resumeAt = Time.time + wait.seconds;
                        break;
                    case WaitForSecondsRealtime wait:
                        coroutine.resumeAt = Time.unscaledTime + wait.seconds;
                        break;
                }
                return;
            }
            coroutine.stopped = true;
        }

        // Plain 2D physics: bodies move in the fixed step, then every pair of enabled, overlapping
        // boxes of active objects gets OnTriggerStay2D on both sides.
        private static void Physics()
        {
            IEnumerable<GameObject> live = Live();
            foreach (Rigidbody2D body in live.SelectMany(g => g.components.OfType<Rigidbody2D>()))
            {
                body.Step(Time.fixedDeltaTime);
            }
            List<BoxCollider2D> boxes = live.SelectMany(g => g.components.OfType<BoxCollider2D>()).Where(b => b.enabled).ToList();
            for (int i = 0; i < boxes.Count; i++)
            {
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    if (boxes[i].Overlaps(boxes[j]))
                    {
                        // Unity sends trigger messages only where a collider is a trigger and a
                        // Rigidbody2D takes part, and it also sends OnTriggerEnter2D and
                        // OnTriggerExit2D; this stub sends only OnTriggerStay2D, for every
                        // overlapping pair of enabled boxes, in every fixed step.
                        Trigger(boxes[i], boxes[j]);
                        Trigger(boxes[j], boxes[i]);
                    }
                }
            }
        }

        private static void Trigger(Collider2D self, Collider2D other)
        {
            if (self.gameObject.activeInHierarchy && !self.destroyed)
            {
                foreach (MonoBehaviour script in Scripts(self.gameObject))
                {
                    Call(script, "OnTriggerStay2D", other);
                }
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    public static class SceneManager
    {
        /// <summary>The scene is replaced at the end of the frame.</summary>
        public static void LoadScene(int sceneBuildIndex) => Host.pendingScene = sceneBuildIndex;

        public static Scene GetActiveScene() => new Scene { buildIndex = Host.activeScene };
    }
}

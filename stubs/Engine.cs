// Stand-in for the Unity engine, not Unity itself: the frame loop, the script messages, scenes by build
// order, Instantiate and Destroy, time, input, the cursor and Application. Engine holds the few members
// that a host uses to drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Every component of the running scenes, in the order they were made.</summary>
        internal static readonly List<Component> all = new List<Component>();
        internal static readonly List<Object> doomed = new List<Object>();
        internal static readonly List<(MonoBehaviour owner, IEnumerator routine, float resume)> routines = new();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new();
        static (string name, Action build)[] scenes;
        static Scene activeScene;
        static int? sceneToLoad;
        static int building, frame;

        /// <summary>Where what a player would hear and see is written.</summary>
        public static TextWriter Out = Console.Out;
        /// <summary>Set by Application.Quit: the host stops.</summary>
        public static bool quitting { get; internal set; }
        public static string sceneName => activeScene.name;

        /// <summary>
        /// Starts anew: the objects that makePrefabs builds are kept outside every scene (never found,
        /// updated or started); then scene 0 of the build order is loaded.
        /// </summary>
        public static void Start(Action makePrefabs, params (string name, Action build)[] buildOrder)
        {
            foreach (var c in all)
            {
                c.gameObject.destroyed = true;
            }
            all.Clear();
            doomed.Clear();
            routines.Clear();
            SceneManager.activeSceneChanged = null;
            AudioListener.pause = false;
            AudioListener.volume = 1;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            Input.Clear(true);
            Time.time = frame = 0;
            quitting = false;
            activeScene = default;
            building++;
            makePrefabs();
            building--;
            all.Clear();
            scenes = buildOrder;
            sceneToLoad = 0;
            EndFrame();
        }

        /// <summary>One frame: Start, FixedUpdate and the physics step, Update, coroutines, then what waits for the frame's end.</summary>
        public static void Frame()
        {
            // Each frame here is exactly one fixed step of 0.02 seconds, so after n frames
            // Time.time is n × 0.02, and FixedUpdate runs once per frame; in Unity, frames vary in
            // length and may run FixedUpdate zero or several times.
            Time.time = ++frame * Time.fixedDeltaTime;
            foreach (var b in Scripts(false))
            {
                if (!b.started && Live(b))
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            Send(Scripts(true), "FixedUpdate");
            Physics.Step();
            Send(Scripts(true), "Update");
            foreach (var r in routines.ToList())
            {
                if (!Live(r.owner))
                {
                    routines.Remove(r);
                }
                else if (Time.time >= r.resume)
                {
                    routines.Remove(r);
                    Resume(r.owner, r.routine);
                }
            }
            Input.Clear(false);
            EndFrame();
        }

        internal static bool Live(Component c) => c != null && c.gameObject.activeInHierarchy;

        /// <summary>The components of type T on active objects, in the order they were made.</summary>
        public static IEnumerable<T> Active<T>() where T : Component => all.OfType<T>().Where(Live).ToList();

        internal static IEnumerable<GameObject> Objects() => all.OfType<Transform>().Where(Live).Select(t => t.gameObject);

        static List<MonoBehaviour> Scripts(bool started) => all.OfType<MonoBehaviour>().Where(b => !started || b.started).ToList();

        static void Send(List<MonoBehaviour> scripts, string message)
        {
            foreach (var b in scripts)
            {
                if (Live(b))
                {
                    Send(b, message);
                }
            }
        }

        /// <summary>Calls the script's method of that name, private or public, if it has one.</summary>
        internal static void Send(Component c, string message, params object[] args)
        {
            var key = (c.GetType(), message);
            if (!messages.TryGetValue(key, out var method))
            {
                messages[key] = method = c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            try
            {
                method?.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        /// <summary>Awake for every script made since the last call, unless a scene or a clone is still being built.</summary>
        internal static void AwakeNew()
        {
            if (building > 0)
            {
                return;
            }
            foreach (var b in all.OfType<MonoBehaviour>().Where(b => !b.awoken).ToList())
            {
                b.awoken = true;
                Send(b, "Awake");
            }
        }

        internal static void Resume(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                // Only WaitForSeconds delays a routine in this stub; any other yielded value
                // resumes it on the next frame, whereas Unity waits for a yielded coroutine or
                // other yield instruction to finish.
                float wait = routine.Current is WaitForSeconds w ? w.seconds : 0;
                routines.Add((owner, routine, Time.time + wait));
            }
        }

        internal static void LoadScene(int index) => sceneToLoad = index;

        static void EndFrame()
        {
            if (sceneToLoad is int index)
            {
                sceneToLoad = null;
                foreach (var t in all.OfType<Transform>().Where(t => t.parent == null && !t.gameObject.kept).ToList())
                {
                    Kill(t.gameObject);
                }
                Scene old = activeScene;
                activeScene = new Scene { name = scenes[index].name };
                Print("scene: " + activeScene.name);
                building++;
                scenes[index].build();
                building--;
                AwakeNew();
                SceneManager.activeSceneChanged?.Invoke(old, activeScene);
            }
            foreach (var o in doomed)
            {
                Kill(o);
            }
            doomed.Clear();
            all.RemoveAll(c => c.Gone);
        }

        static void Kill(Object o)
        {
            o.destroyed = true;
            if (o is GameObject g)
            {
                g.transform.Link(null);
            }
        }

        /// <summary>
        /// Clones the original's whole hierarchy. References into the hierarchy point to the clone's own
        /// objects; a UnityEvent starts with no listeners; every other reference is kept.
        /// </summary>
        internal static T Clone<T>(T original, Transform parent, Vector3? position, Quaternion rotation) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            building++;
            GameObject copy = Copy(original as GameObject ?? (original as Component).gameObject, map);
            foreach (var c in map.Values.OfType<Component>())
            {
                Remap(c, map);
            }
            building--;
            copy.name += "(Clone)";
            copy.transform.Link(parent);
            if (position is Vector3 p)
            {
                copy.transform.position = p;
                copy.transform.rotation = rotation;
            }
            AwakeNew();
            return (T)map[original];
        }

        static GameObject Copy(GameObject g, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(g);
            map[g] = copy;
            foreach (var c in g.components)
            {
                var d = copy.Attach((Component)c.Copy());
                map[c] = d;
                if (d is Transform t)
                {
                    t.children = new List<Transform>();
                    t.Link(null);
                }
            }
            foreach (Transform child in g.transform)
            {
                Copy(child.gameObject, map).transform.Link(copy.transform);
            }
            return copy;
        }

        static void Remap(object o, Dictionary<Object, Object> map)
        {
            for (var type = o.GetType(); type != null; type = type.BaseType)
            {
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(o);
                    if (v is Object u && map.TryGetValue(u, out var mapped))
                    {
                        f.SetValue(o, mapped);
                    }
                    else if (v is Object[] array)
                    {
                        var copy = (Object[])array.Clone();
                        for (int i = 0; i < copy.Length; i++)
                        {
                            if (copy[i] is not null && map.TryGetValue(copy[i], out var m))
                            {
                                copy[i] = m;
                            }
                        }
                        f.SetValue(o, copy);
                    }
                    else if (v is UnityEventBase)
                    {
                        f.SetValue(o, Activator.CreateInstance(v.GetType()));
                    }
                }
            }
        }

        internal static void Print(string line) => Out.WriteLine(line);
    }

    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// A fixed value in this stub; in Unity 0.02 is only the default, and the property can be
        /// set.
        /// </summary>
        public static float fixedDeltaTime => 0.02f;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    /// <summary>
    /// This stub has just two keys, while Unity's KeyCode names every key.
    /// </summary>
    public enum KeyCode { Tab, Escape }

    /// <summary>The host sets what is pressed: keys and mouse movement last one frame, buttons and axes stay held.</summary>
    public static class Input
    {
        static readonly HashSet<string> keys = new HashSet<string>();
        static readonly Dictionary<string, float> held = new Dictionary<string, float>(), moved = new Dictionary<string, float>();

        public static bool GetKeyDown(KeyCode key) => GetKeyDown(key.ToString().ToLowerInvariant());
        public static bool GetKeyDown(string name) => keys.Contains(name);
        public static bool GetButton(string name) => held.ContainsKey(name);
        public static float GetAxis(string name) => held.TryGetValue(name, out float v) || moved.TryGetValue(name, out v) ? v : 0;
        /// <summary>
        /// In this stub GetAxis gives the held or moved value at once, with no smoothing, so the
        /// raw form is the same; Unity smooths GetAxis for keyboard axes.
        /// </summary>
        public static float GetAxisRaw(string name) => GetAxis(name);

        public static void PressKey(string name) => keys.Add(name);
        public static void Hold(string name, float value = 1) => held[name] = value;
        public static void Release(string name) => held.Remove(name);
        public static void MoveMouse(float dx, float dy)
        {
            moved["Mouse X"] = dx;
            moved["Mouse Y"] = dy;
        }

        internal static void Clear(bool releaseAll)
        {
            keys.Clear();
            moved.Clear();
            if (releaseAll)
            {
                held.Clear();
            }
        }
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public static class Application
    {
        public static void Quit()
        {
            // In Unity, Quit closes the player and does nothing in the editor; this stub prints
            // quit and sets Engine.quitting, which stops the host's loop.
            Engine.Print("quit");
            Engine.quitting = true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>Raised after a scene is loaded and awake, before any Start of it.</summary>
        public static UnityAction<Scene, Scene> activeSceneChanged;
        /// <summary>Takes effect at the end of the frame.</summary>
        public static void LoadScene(int sceneIndex) => Engine.LoadScene(sceneIndex);
    }
}

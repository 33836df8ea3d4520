// Stand-in for the Unity engine: objects, components, the frame loop, time, scenes and input.
// The host fills SceneManager.buildSettings, sets Input and calls Engine.Frame once a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RequireComponent : Attribute
    {
        public RequireComponent(Type type)
        {
        }
    }

    public class Object
    {
        public string name;
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 localScale = Vector3.one;
        public Vector3 eulerAngles;
        public Transform parent;

        public void Rotate(Vector3 eulers)
        {
            eulerAngles += eulers;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf { get; private set; } = true;
        public Transform transform;
        internal List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t)
                    return t;
            }
            return default;
        }

        // Active components on this object and the objects below it.
        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            foreach (GameObject g in Engine.objects)
            {
                for (Transform t = g.transform; t != null; t = t.parent)
                {
                    if (t == transform && g.activeInHierarchy)
                        found.AddRange(g.components.OfType<T>());
                }
            }
            return found.ToArray();
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return Engine.objects.Find(g => g.activeInHierarchy && g.tag == tag);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.objects.FindAll(g => g.activeInHierarchy && g.tag == tag).ToArray();
        }
    }

    public class WaitForSeconds
    {
        public float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        // Calls the method of that name after time seconds, then every repeatRate seconds if it is not negative.
        public void Invoke(string methodName, float time)
        {
            InvokeRepeating(methodName, time, -1);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.timers.Add(new Engine.Timer { owner = this, method = methodName, due = Engine.clock + time, rate = repeatRate });
        }

        // Runs to the first yield now; the frame loop resumes it.
        public void StartCoroutine(IEnumerator routine)
        {
            Engine.Timer timer = new Engine.Timer { owner = this, routine = routine };
            if (Engine.Resume(timer))
                Engine.timers.Add(timer);
        }
    }

    public static class Time
    {
        public static float deltaTime;
        public static float timeScale = 1;
        public static float timeSinceLevelLoad;
    }

    public static class Application
    {
        // Set by Quit, for the host to close the game.
        public static bool quit;

        public static void Quit()
        {
            quit = true;
        }
    }

    public static class Input
    {
        // What the host holds this frame: axes and buttons by name (a button is held when not 0).
        public static Dictionary<string, float> held = new Dictionary<string, float>();
        // Set by the host for the frame of a left click; the frame loop clears it.
        public static bool mouseClicked;
        public static Vector3 mousePosition;

        public static float GetAxis(string axisName)
        {
            return held.TryGetValue(axisName, out float value) ? value : 0;
        }

        public static bool GetButton(string buttonName)
        {
            return GetAxis(buttonName) != 0;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && mouseClicked;
        }
    }

    public static class Engine
    {
        internal class Timer
        {
            public MonoBehaviour owner;
            public string method;
            public IEnumerator routine;
            public double due;
            public float rate;
        }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Timer> timers = new List<Timer>();
        // Scaled seconds since the host started.
        internal static double clock;
        // The editor's selected object: each frame its behaviours draw their selected gizmos.
        public static GameObject selected;

        // One frame of seconds unscaled time: Starts, Updates, gizmos, due invokes and coroutines, then a scene load.
        public static void Frame(float seconds)
        {
            Time.deltaTime = seconds * Time.timeScale;
            Time.timeSinceLevelLoad += Time.deltaTime;
            clock += Time.deltaTime;

            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            foreach (GameObject g in objects.ToArray())
            {
                if (g.activeInHierarchy)
                    behaviours.AddRange(g.components.OfType<MonoBehaviour>());
            }
            foreach (MonoBehaviour b in behaviours)
            {
                if (!b.started)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            foreach (MonoBehaviour b in behaviours)
            {
                if (b.gameObject.activeInHierarchy)
                    Call(b, "Update");
            }
            if (selected != null)
            {
                Gizmos.spheres.Clear();
                Gizmos.rays.Clear();
                foreach (MonoBehaviour b in behaviours)
                {
                    if (b.gameObject == selected)
                        Call(b, "OnDrawGizmosSelected");
                }
            }

            foreach (Timer t in timers.ToArray())
            {
                if (t.due > clock)
                    continue;
                if (t.routine != null)
                {
                    if (!Resume(t))
                        timers.Remove(t);
                    continue;
                }
                if (t.rate < 0)
                    timers.Remove(t);
                else
                    t.due += t.rate;
                Call(t.owner, t.method);
            }
            Input.mouseClicked = false;

            if (SceneManager.toLoad >= 0)
            {
                SceneManager.loadedIndex = SceneManager.toLoad;
                SceneManager.toLoad = -1;
                objects.Clear();
                timers.Clear();
                selected = null;
                Time.timeSinceLevelLoad = 0;
                SceneManager.buildSettings[SceneManager.loadedIndex]();
            }
        }

        // Runs the coroutine to its next yield and sets when it resumes; false once it has ended.
        internal static bool Resume(Timer t)
        {
            if (!t.routine.MoveNext())
                return false;
            t.due = clock + (t.routine.Current is WaitForSeconds wait ? wait.seconds : 0);
            return true;
        }

        static void Call(MonoBehaviour b, string method)
        {
            b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, null);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The build settings: the host's builder for each build index.
        public static List<Action> buildSettings = new List<Action>();
        public static int loadedIndex = -1;
        internal static int toLoad = -1;

        // The scene changes at the end of the frame.
        public static void LoadScene(int sceneBuildIndex)
        {
            toLoad = sceneBuildIndex;
        }
    }
}

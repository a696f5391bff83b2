// Stand-in for the Unity engine, which these machines lack: the parts of UnityEngine, UnityEngine.UI and
// UnityEngine.SceneManagement that the game calls, run frame by frame by Host. Nothing is drawn; the start
// in example/ prints what changes on screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    // What the host needs beyond Unity's own names: the scene builder, frames, keys and a fresh launch.
    public static class Host
    {
        public static Action scene;
        public static List<GameObject> objects = new List<GameObject>();
        public static bool quit;
        public const float frame = 0.02f;
        internal static float time, realTime;
        internal static string pressedKey, currentKey;
        internal static bool loading;
        internal static List<MonoBehaviour> toAwake = new List<MonoBehaviour>();
        internal static List<Routine> routines = new List<Routine>();
        internal static List<KeyValuePair<float, Action>> timers = new List<KeyValuePair<float, Action>>();
        internal static HashSet<GameObject> kept = new HashSet<GameObject>();
        static List<KeyValuePair<FieldInfo, object>> launchStatics = new List<KeyValuePair<FieldInfo, object>>();

        static Host()
        {
            foreach (Type type in typeof(Host).Assembly.GetTypes())
                if (type != typeof(Host) && !type.ContainsGenericParameters)
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                        if (!field.IsInitOnly && !field.IsLiteral)
                            launchStatics.Add(new KeyValuePair<FieldInfo, object>(field, field.GetValue(null)));
        }

        // A fresh launch: every static of the game and the engine back to its value at start, then scene 0.
        public static void Launch()
        {
            foreach (KeyValuePair<FieldInfo, object> pair in launchStatics)
                pair.Key.SetValue(null, pair.Value);
            objects.Clear();
            kept.Clear();
            routines.Clear();
            timers.Clear();
            time = realTime = 0f;
            quit = false;
            pressedKey = currentKey = null;
            SceneManagement.SceneManager.LoadScene(0);
        }

        public static void PressKey(string key)
        {
            pressedKey = key;
        }

        public static void Run(float seconds)
        {
            for (float t = 0f; t < seconds - frame / 2f; t += frame)
            {
                Time.unscaledDeltaTime = frame;
                Time.deltaTime = frame * Time.timeScale;
                time += Time.deltaTime;
                realTime += frame;
                currentKey = pressedKey;
                pressedKey = null;

                StartAll();
                foreach (MonoBehaviour behaviour in Behaviours())
                    if (behaviour.enabled && behaviour.gameObject.activeSelf)
                        behaviour.Call("Update");

                Routine[] resuming = routines.ToArray();
                foreach (KeyValuePair<float, Action> timer in timers.ToArray())
                    if (timer.Key <= time && timers.Remove(timer))
                        timer.Value();

                foreach (Routine routine in resuming)
                    if (routine.owner.gameObject.activeSelf && (routine.realtime ? realTime : time) >= routine.until)
                        routine.Step();
            }
            currentKey = null;
        }

        internal static IEnumerable<MonoBehaviour> Behaviours()
        {
            return objects.ToArray().SelectMany(go => go.components.OfType<MonoBehaviour>()).ToArray();
        }

        internal static void StartAll()
        {
            foreach (MonoBehaviour behaviour in Behaviours())
                if (!behaviour.started && behaviour.enabled && behaviour.gameObject.activeSelf)
                {
                    behaviour.started = true;
                    behaviour.Call("Start");
                }
        }

        internal static void After(float delay, Action action)
        {
            timers.Add(new KeyValuePair<float, Action>(time + delay, action));
        }
    }

    internal class Routine
    {
        public MonoBehaviour owner;
        public IEnumerator steps;
        public float until;
        public bool realtime;

        public void Step()
        {
            if (owner.destroyed || !steps.MoveNext())
            {
                Host.routines.Remove(this);
                return;
            }
            realtime = steps.Current is WaitForSecondsRealtime;
            if (steps.Current is WaitForSeconds)
                until = Host.time + ((WaitForSeconds)steps.Current).seconds;
            else if (realtime)
                until = Host.realTime + ((WaitForSecondsRealtime)steps.Current).seconds;
            else
                until = Host.time;
        }
    }

    public class Object
    {
        public string name;
        internal bool destroyed;

        /// <summary>
        /// Only a GameObject can be cloned here. Its components are copied shallowly and the
        /// rotation is ignored, whereas Unity also clones components, child objects and applies the
        /// rotation.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject;
            GameObject copy = new GameObject(source.name + "(Clone)");
            copy.activeSelf = source.activeSelf;
            copy.transform.position = position;
            foreach (Component component in source.components)
                if (!(component is Transform))
                    copy.Add((Component)component.MemberwiseClone());
            return copy as T;
        }

        /// <summary>
        /// The object is marked and removed at once here, while Unity delays destruction until the
        /// current Update loop ends; objects parented under it are not destroyed here, unlike
        /// Unity.
        /// </summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (t > 0f)
            {
                Host.After(t, () => Destroy(obj));
                return;
            }
            obj.destroyed = true;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                Host.objects.Remove(go);
                foreach (Component component in go.components)
                    component.destroyed = true;
            }
            else if (obj is Component)
                ((Component)obj).gameObject.components.Remove((Component)obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            Host.kept.Add(target as GameObject ?? ((Component)target).gameObject);
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        public Transform transform;
        public bool activeSelf = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Host.objects.Add(this);
        }

        public static GameObject Find(string name)
        {
            return Host.objects.FirstOrDefault(go => go.name == name && go.activeSelf);
        }

        /// <summary>
        /// Only the flag changes in this stub; Unity also calls OnEnable or OnDisable and stops the
        /// object's coroutines on deactivation, whereas Host.Run here just pauses them until it is
        /// active again.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            return Add((Component)Activator.CreateInstance(type));
        }

        internal Component Add(Component component)
        {
            component.gameObject = this;
            component.name = name;
            components.Add(component);
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour != null)
            {
                behaviour.started = false;
                // Awake is called here even on an inactive object, while Unity calls it only once
                // the object is active.
                if (Host.loading)
                    Host.toAwake.Add(behaviour);
                else
                    behaviour.Call("Awake");
            }
            return component;
        }

        public void SendMessage(string methodName)
        {
            foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
                behaviour.Call(methodName);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component
    {
        public Transform parent;
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);

        /// <summary>
        /// Parent rotation and scale are ignored here, unlike Unity, where the world position goes
        /// through the whole parent transform.
        /// </summary>
        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        public void SetParent(Transform newParent)
        {
            Vector3 world = position;
            parent = newParent;
            position = world;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        internal void Call(string methodName)
        {
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            if (method != null && !destroyed)
                method.Invoke(this, null);
        }

        public void StartCoroutine(IEnumerator routine)
        {
            Routine started = new Routine { owner = this, steps = routine };
            Host.routines.Add(started);
            started.Step();
        }

        public void Invoke(string methodName, float time)
        {
            Host.After(time, () => Call(methodName));
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        /// <summary>
        /// The first object holding a Camera is returned here, whereas Unity returns the enabled
        /// camera tagged MainCamera.
        /// </summary>
        public static Camera main { get { return Host.objects.Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c != null); } }
    }

    public class Animator : Behaviour
    {
        // Stand-in for a clip's animation event: the method sent to this GameObject when the trigger's clip ends.
        public Dictionary<string, string> events = new Dictionary<string, string>();
        public float clipLength = 1f;

        public void SetTrigger(string trigger)
        {
            if (events.ContainsKey(trigger))
                Host.After(clipLength, () => gameObject.SendMessage(events[trigger]));
        }

        /// <summary>
        /// Does nothing in this stub, while Unity sets the named animator parameter.
        /// </summary>
        public void SetBool(string name, bool value)
        {
        }
    }

    public class SpriteRenderer : Behaviour
    {
        public Color color = Color.white;
    }

    public class ParticleSystem : Component
    {
        public void Play()
        {
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;

        public void Play()
        {
            PlayOneShot(clip);
        }

        public void PlayOneShot(AudioClip played)
        {
            if (volume > 0f)
                Console.WriteLine("sound: " + played.name);
        }
    }

    public class AudioClip : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class Font : Object
    {
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
        public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator *(float d, Vector3 a) { return a * d; }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return a + (b - a) * Mathf.Clamp(t, 0f, 1f);
        }
    }

    public struct Quaternion
    {
        public static Quaternion identity { get { return new Quaternion(); } }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
        public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
        public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }

        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp(t, 0f, 1f);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) { return Math.Clamp(value, min, max); }
        public static float Max(float a, float b) { return Math.Max(a, b); }
        public static float Pow(float f, float p) { return MathF.Pow(f, p); }
        public static float Floor(float f) { return MathF.Floor(f); }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp(t, 0f, 1f); }
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static void InitState(int seed) { random = new System.Random(seed); }
        public static int Range(int min, int max) { return random.Next(min, max); }
        /// <summary>
        /// The max is never returned here, since NextDouble stays below 1, while Unity's float
        /// Range includes max.
        /// </summary>
        public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
        /// <summary>
        /// Points are drawn from a scaled cube here, not uniformly from inside the unit sphere as
        /// in Unity.
        /// </summary>
        public static Vector3 insideUnitSphere { get { return new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)) * 0.57f; } }
    }

    public static class Time
    {
        public static float deltaTime, unscaledDeltaTime;
        public static float timeScale = 1f;
    }

    public static class Input
    {
        public static bool GetKeyDown(string name)
        {
            return Host.currentKey == name;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine("log: " + message);
        }
    }

    public enum SystemLanguage { Chinese, English, Korean, Romanian, Unknown }

    public static class Application
    {
        /// <summary>
        /// The working directory is used here, unlike Unity, which gives a per-user data folder.
        /// </summary>
        public static string persistentDataPath { get { return Directory.GetCurrentDirectory(); } }

        public static SystemLanguage systemLanguage
        {
            get
            {
                switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
                {
                    case "zh": return SystemLanguage.Chinese;
                    case "en": return SystemLanguage.English;
                    case "ko": return SystemLanguage.Korean;
                    case "ro": return SystemLanguage.Romanian;
                    default: return SystemLanguage.Unknown;
                }
            }
        }

        public static void OpenURL(string url)
        {
            Debug.Log("open " + url);
        }

        public static void Quit()
        {
            Debug.Log("quit");
            Host.quit = true;
        }
    }

    public class WaitForSeconds
    {
        public float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForSecondsRealtime
    {
        public float seconds;
        public WaitForSecondsRealtime(float seconds) { this.seconds = seconds; }
    }

    public static class JsonUtility
    {
        // Like Unity's, it saves public fields and leaves out those marked [NonSerialized].
        static JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { info => {
                foreach (JsonPropertyInfo property in info.Properties.ToArray())
                    if (property.AttributeProvider is FieldInfo && ((FieldInfo)property.AttributeProvider).IsDefined(typeof(NonSerializedAttribute)))
                        info.Properties.Remove(property);
            } } }
        };

        /// <summary>
        /// System.Text.Json also writes public properties, which Unity's JsonUtility leaves out.
        /// </summary>
        public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), options); }
        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, options); }
    }

    public class HideInInspector : Attribute
    {
    }

    public class Header : Attribute
    {
        public Header(string header) { }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color = Color.white;
        public float fillAmount = 1f;
        public Sprite sprite;
    }

    public class Text : Behaviour
    {
        public string text = "";
        public Font font;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Drops the scene's objects, keeps those under DontDestroyOnLoad, builds the scene again and wakes it.
        public static void LoadScene(int sceneBuildIndex)
        {
            // The scene is swapped within this call here, while Unity finishes LoadScene in the
            // next frame.
            foreach (GameObject go in Host.objects.ToArray())
                if (!Host.kept.Contains(go))
                    Object.Destroy(go);
            Host.loading = true;
            Host.scene();
            Host.loading = false;
            foreach (MonoBehaviour behaviour in Host.toAwake.ToArray())
                behaviour.Call("Awake");
            Host.toAwake.Clear();
            Host.StartAll();
        }
    }
}

// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.SceneManagement): objects,
// components, the frame loop, plain 2D physics, input and PlayerPrefs, with nothing drawn on screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public struct Vector2 {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 one => new Vector2(1, 1);
        public static Vector2 right => new Vector2(1, 0);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3 {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
    }

    public struct Color {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
        public static Color Lerp(Color x, Color y, float t) =>
            new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
    }

    public struct Color32 {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
    }

    public class Object {
        public string name;
        internal bool destroyed;
        static bool Alive(Object o) => o is not null && !o.destroyed;
        // A destroyed object equals null, as in Unity.
        public static bool operator ==(Object a, Object b) => Alive(a) ? (object)a == b : !Alive(b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);
        public static GameObject Instantiate(GameObject original) => Engine.Clone(original);
        /// <summary>
        /// Destroy takes effect at once here and handles only a GameObject, while Unity destroys at
        /// the end of the frame and also accepts components.
        /// </summary>
        public static void Destroy(Object o) => Engine.Destroy(o);
    }

    public class GameObject : Object {
        public string tag = "Untagged";
        internal bool active = true;
        internal List<Component> components = new List<Component>();

        public GameObject(string name, params Type[] types) {
            this.name = name;
            Add(types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            foreach (var t in types.Where(t => t != typeof(RectTransform))) AddComponent(t);
            Engine.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.up is null || transform.up.go.activeInHierarchy);
        public void SetActive(bool value) {
            active = value;
            if (value && !Engine.loading) Engine.AwakeAll();
        }
        public bool CompareTag(string tag) => this.tag == tag;
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() =>
            Engine.Tree(this).Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type) => Add((Component)Activator.CreateInstance(type, true));
        Component Add(Component c) {
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour m) {
                Engine.behaviours.Add(m);
                if (!Engine.loading) Engine.AwakeAll();
            }
            return c;
        }
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
    }

    public class Component : Object {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public bool CompareTag(string tag) => go.tag == tag;
        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
        internal virtual void Tick(float dt) { }
    }

    public class Transform : Component {
        public Vector3 localPosition, localScale = Vector3.one, eulerAngles;
        internal Transform up;
        internal List<Transform> children = new List<Transform>();

        public Transform parent { get => up; set => SetParent(value); }
        public void SetParent(Transform p) {
            var world = position;
            up?.children.Remove(this);
            up = p;
            p?.children.Add(this);
            position = world;
        }
        internal Vector3 lossyScale => up is null ? localScale : Vector3.Scale(up.lossyScale, localScale);
        public Vector3 position {
            // Parent rotation is left out of the world position here, unlike Unity, where the
            // parent's rotation also turns the child's offset.
            get => up is null ? localPosition : up.position + Vector3.Scale(up.lossyScale, localPosition);
            set {
                if (up is null) { localPosition = value; return; }
                Vector3 s = up.lossyScale, d = value - up.position;
                localPosition = new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
            }
        }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Transform Find(string path) {
            Transform t = this;
            foreach (var n in path.Split('/')) {
                t = t.children.FirstOrDefault(c => c.go.name == n);
                if (t is null) return null;
            }
            return t;
        }
        public void Translate(Vector3 v) { position += v; }
        /// <summary>
        /// Angles simply add up here without wrapping, while Unity rotates through a quaternion and
        /// reads eulerAngles back within 0 to 360.
        /// </summary>
        public void Rotate(Vector3 v) { eulerAngles += v; }
    }

    public class RectTransform : Transform {
        public Vector2 anchoredPosition {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }

    public class Behaviour : Component {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour {
        internal bool awoken, started;
        public void StartCoroutine(IEnumerator routine) => Engine.StartRoutine(this, routine, null);
        public void StartCoroutine(string methodName) => Engine.StartRoutine(this, (IEnumerator)Engine.Call(this, methodName), methodName);
        public void StopCoroutine(string methodName) {
            foreach (var r in Engine.routines.Where(r => r.owner == this && r.name == methodName)) r.done = true;
        }
    }

    public class WaitForSeconds {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Time {
        public static float time, deltaTime, smoothDeltaTime;
    }

    public static class Random {
        static System.Random random = new System.Random();
        public static int Range(int min, int max) => random.Next(min, max);
        /// <summary>
        /// The maximum is never returned here, whereas Unity's float Random.Range can return it.
        /// </summary>
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public static class Mathf {
        public static float Round(float f) => MathF.Round(f);
    }

    public static class Debug {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application {
        /// <summary>
        /// Starts at 60 here and fixes every frame's deltaTime at 1/60 s; in Unity the default is
        /// -1 and deltaTime is measured time.
        /// </summary>
        public static int targetFrameRate = 60;
        public static void Quit() => Engine.quit = true;
    }

    /// <summary>Kept in PlayerPrefs.txt in the working folder, so values last from run to run.</summary>
    public static class PlayerPrefs {
        const string file = "PlayerPrefs.txt";
        static Dictionary<string, string> values = File.Exists(file)
            ? File.ReadAllLines(file).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>();
        static void Set(string key, string value) {
            values[key] = value;
            // The whole file is rewritten on every Set here, whereas Unity writes PlayerPrefs to
            // disk on quit or on Save.
            File.WriteAllLines(file, values.Select(p => p.Key + "=" + p.Value));
        }
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => HasKey(key) ? int.Parse(values[key]) : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) =>
            HasKey(key) ? float.Parse(values[key], CultureInfo.InvariantCulture) : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value.ToString());
        public static void SetFloat(string key, float value) => Set(key, value.ToString("R", CultureInfo.InvariantCulture));
        public static void DeleteAll() {
            values.Clear();
            File.Delete(file);
        }
    }

    public enum KeyCode {
        None = 0, Return = 13, Pause = 19, Escape = 27, A = 97, D = 100, S = 115, W = 119, KeypadEnter = 271,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        JoystickButton0 = 330, JoystickButton10 = 340, Joystick1Button0 = 350
    }

    public static class Input {
        internal static HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
    }

    public enum EventType { KeyDown, KeyUp }

    public class Event {
        public static Event current;
        public bool isKey;
        public EventType type;
        public KeyCode keyCode;
    }

    public class Camera : Behaviour {
        /// <summary>
        /// The aspect is fixed at 16/9 here, while Unity's Camera.aspect follows the screen.
        /// </summary>
        public float orthographicSize = 5, aspect = 16f / 9;
        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();
        public Vector3 ViewportToWorldPoint(Vector3 p) =>
            transform.position + new Vector3((p.x - 0.5f) * 2 * orthographicSize * aspect, (p.y - 0.5f) * 2 * orthographicSize, p.z);
    }

    public class Sprite : Object { }
    public class Texture : Object { }
    public class AudioClip : Object { }

    public class Material : Object {
        public Texture mainTexture;
        public Color color = Color.white;
    }

    public class SpriteRenderer : Component {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public static class Resources {
        /// <summary>
        /// Any path yields a new Texture named after it here; Unity loads the asset and returns
        /// null when none is found.
        /// </summary>
        public static Object Load(string path) => new Texture { name = path };
    }

    /// <summary>This stand-in's speaker prints the clip's name.</summary>
    public class AudioSource : Behaviour {
        public AudioClip clip;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; Console.WriteLine("[sound] " + clip?.name); }
        public void Stop() { isPlaying = false; Console.WriteLine("[sound stops] " + clip?.name); }
        public void PlayOneShot(AudioClip c) => Console.WriteLine("[sound] " + c?.name);
    }

    public class Rigidbody2D : Component {
        public float gravityScale = 1;
        public Vector2 velocity;
    }

    public class Collider2D : Behaviour {
        public bool isTrigger;
    }

    public class BoxCollider2D : Collider2D {
        public Vector2 size = Vector2.one;
    }

    /// <summary>Plays one clip of the given length once enabled, then calls its end event by name.</summary>
    public class Animator : Behaviour {
        public float length;
        public string endEvent;
        float time;
        internal override void Tick(float dt) {
            if (!enabled || time >= length) return;
            time += dt;
            if (time >= length) Engine.Send(go, endEvent);
        }
    }

    /// <summary>The host's side of the engine: the frame loop, typed keys, scene loading.</summary>
    public static class Engine {
        public static bool quit;
        internal static bool loading;
        internal static string scene, next;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Routine> routines = new List<Routine>();
        static List<(KeyCode key, bool down)> keys = new List<(KeyCode, bool)>();
        static HashSet<(BoxCollider2D, BoxCollider2D)> touching = new HashSet<(BoxCollider2D, BoxCollider2D)>();
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int frame;

        internal class Routine {
            public MonoBehaviour owner;
            public IEnumerator routine;
            public string name;
            public float until;
            public int frame;
            public bool done;
        }

        public static void Press(KeyCode key) => keys.Add((key, true));
        public static void Release(KeyCode key) => keys.Add((key, false));

        public static void Run(float seconds) {
            var end = Time.time + seconds - 1e-4f;
            while (Time.time < end && !quit) Frame();
        }

        public static void Frame() {
            frame++;
            Time.deltaTime = Time.smoothDeltaTime = 1f / Application.targetFrameRate;
            Time.time += Time.deltaTime;
            var events = keys.ToList();
            keys.Clear();
            Input.down.Clear();
            Input.up.Clear();
            foreach (var (k, d) in events) (d ? Input.down : Input.up).Add(k);
            foreach (var m in Live().Where(m => !m.started)) {
                m.started = true;
                Call(m, "Start");
            }
            // OnGUI runs only once per queued key event and before Update here, with physics after
            // the coroutines; in Unity physics comes before Update and OnGUI after it, also for
            // layout and repaint events.
            foreach (var (k, d) in events) {
                Event.current = new Event { isKey = true, type = d ? EventType.KeyDown : EventType.KeyUp, keyCode = k };
                foreach (var m in Live()) Call(m, "OnGUI");
            }
            foreach (var m in Live().Where(m => m.started)) Call(m, "Update");
            foreach (var r in routines.ToList()) {
                if (r.done || !r.owner || !r.owner.go.activeInHierarchy) routines.Remove(r);
                else if (frame > r.frame && Time.time >= r.until) Step(r);
            }
            Physics();
            DG.Tweening.ShortcutExtensions.Step(Time.deltaTime);
            foreach (var g in objects.Where(g => g.activeInHierarchy).ToList())
                foreach (var c in g.components.ToList()) c.Tick(Time.deltaTime);
            if (next != null) Load();
        }

        static List<MonoBehaviour> Live() {
            behaviours.RemoveAll(m => !m);
            return behaviours.Where(m => m.enabled && m.go.activeInHierarchy).ToList();
        }

        static void Load() {
            scene = next;
            next = null;
            foreach (var g in objects.Where(g => g.transform.up is null).ToList()) Destroy(g);
            touching.Clear();
            loading = true;
            UnityEngine.SceneManagement.SceneManager.scenes[scene]();
            loading = false;
            AwakeAll();
        }

        /// <summary>Awake, in creation order, for each script that is active and not yet awake.</summary>
        internal static void AwakeAll() {
            foreach (var m in behaviours.ToList())
                if (m && !m.awoken && m.go.activeInHierarchy) {
                    m.awoken = true;
                    Call(m, "Awake");
                }
        }

        internal static object Call(object target, string name, params object[] args) {
            var key = (target.GetType(), name);
            if (!methods.TryGetValue(key, out var mi))
                methods[key] = mi = key.Item1.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return mi?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, mi.GetParameters().Length == 0 ? null : args, null);
        }

        internal static void Send(GameObject g, string name, params object[] args) {
            foreach (var m in g.components.OfType<MonoBehaviour>().ToList()) Call(m, name, args);
        }

        internal static void StartRoutine(MonoBehaviour owner, IEnumerator routine, string name) {
            var r = new Routine { owner = owner, routine = routine, name = name };
            routines.Add(r);
            Step(r);
        }

        // Runs to the next yield; a WaitForSeconds lasts at least one frame.
        static void Step(Routine r) {
            if (!r.routine.MoveNext()) { r.done = true; return; }
            r.until = Time.time + ((r.routine.Current as WaitForSeconds)?.seconds ?? 0) - 1e-4f;
            r.frame = frame;
        }

        internal static IEnumerable<GameObject> Tree(GameObject g) => new[] { g }.Concat(g.transform.children.SelectMany(c => Tree(c.go)));

        /// <summary>Takes a built object and its children out of the scene, as a prefab.</summary>
        public static GameObject Prefab(GameObject g) {
            foreach (var t in Tree(g).ToList()) {
                objects.Remove(t);
                behaviours.RemoveAll(m => m.go == t);
            }
            return g;
        }

        internal static void Destroy(Object o) {
            var g = (GameObject)o;
            g.transform.up?.children.Remove(g.transform);
            foreach (var t in Tree(g).ToList()) {
                objects.Remove(t);
                t.components.ForEach(c => c.destroyed = true);
                t.destroyed = true;
            }
        }

        // A copy of the whole hierarchy; public fields are copied, and references inside it point to the copies.
        internal static GameObject Clone(GameObject original) {
            var map = new Dictionary<Object, Object>();
            var wasLoading = loading;
            loading = true;
            var copy = Copy(original, null, map);
            // Only public fields are copied here, while Unity's Instantiate also copies private
            // fields marked SerializeField.
            foreach (var (from, to) in map.Where(p => p.Key is Component))
                for (var t = from.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)) {
                        var v = f.GetValue(from);
                        f.SetValue(to, v is Object o && map.TryGetValue(o, out var m) ? m : v);
                    }
            loading = wasLoading;
            if (!loading) AwakeAll();
            return copy;
        }

        static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> map) {
            var g = new GameObject(parent is null ? original.name + "(Clone)" : original.name,
                original.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes) { tag = original.tag, active = original.active };
            map[original] = g;
            map[original.transform] = g.transform;
            g.transform.up = parent;
            parent?.children.Add(g.transform);
            foreach (var c in original.components.Skip(1)) map[c] = g.AddComponent(c.GetType());
            foreach (var c in original.transform.children) Copy(c.go, g.transform, map);
            return g;
        }

        static (float x0, float y0, float x1, float y1) Box(BoxCollider2D c) {
            var s = c.transform.lossyScale;
            var p = c.transform.position;
            float w = Math.Abs(c.size.x * s.x) / 2, h = Math.Abs(c.size.y * s.y) / 2;
            return (p.x - w, p.y - h, p.x + w, p.y + h);
        }

        static bool Overlap(BoxCollider2D a, BoxCollider2D b) {
            var (p, q) = (Box(a), Box(b));
            return p.x0 < q.x1 && q.x0 < p.x1 && p.y0 < q.y1 && q.y0 < p.y1;
        }

        // Bodies fall and bounce back off solid colliders without a body; new overlaps with a trigger
        // call OnTriggerEnter2D on both objects.
        static void Physics() {
            var live = objects.Where(g => g.activeInHierarchy).ToList();
            var colliders = live.SelectMany(g => g.components.OfType<BoxCollider2D>()).Where(c => c.enabled).ToList();
            foreach (var rb in live.SelectMany(g => g.components.OfType<Rigidbody2D>())) {
                rb.velocity.y -= 9.81f * rb.gravityScale * Time.deltaTime;
                rb.transform.position += rb.velocity * Time.deltaTime;
                var own = rb.GetComponent<BoxCollider2D>();
                if (own is null || own.isTrigger || rb.velocity.y >= 0) continue;
                foreach (var solid in colliders.Where(c => !c.isTrigger && c.GetComponent<Rigidbody2D>() is null && Overlap(own, c))) {
                    rb.transform.position += new Vector3(0, Box(solid).y1 - Box(own).y0, 0);
                    // The velocity is reversed in full, a perfectly elastic bounce, while Unity's
                    // default 2D physics material has zero bounciness.
                    rb.velocity.y = -rb.velocity.y;
                }
            }
            var now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++) {
                    var (a, b) = (colliders[i], colliders[j]);
                    // Any overlapping pair that includes a trigger raises the message here, even
                    // with no Rigidbody2D, which Unity requires for trigger messages; exits, stays
                    // and collisions raise nothing.
                    if (a.go == b.go || !(a.isTrigger || b.isTrigger) || !Overlap(a, b)) continue;
                    now.Add((a, b));
                    if (touching.Contains((a, b))) continue;
                    if (a) Send(a.go, "OnTriggerEnter2D", b);
                    if (b) Send(b.go, "OnTriggerEnter2D", a);
                }
            touching = now;
        }
    }
}

namespace UnityEngine.SceneManagement {
    public struct Scene {
        public string name;
    }

    public static class SceneManager {
        /// <summary>The host's scene list: each scene's objects are built by code.</summary>
        public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        public static void LoadScene(string sceneName) => Engine.next = sceneName;
        public static Scene GetActiveScene() => new Scene { name = Engine.scene };
    }
}

namespace UnityEngine.UI {
    public class Image : Behaviour {
        public Sprite sprite;
        public Color color = Color.white;
        public float fillAmount = 1;
        /// <summary>
        /// Empty here, whereas Unity sizes the RectTransform to the sprite's pixel size.
        /// </summary>
        public void SetNativeSize() { }
    }

    public class Text : Behaviour {
        public string text;
    }

    public class Button : Behaviour {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class ButtonClickedEvent {
        List<Action> calls = new List<Action>();
        public void AddListener(Action call) => calls.Add(call);
        public void Invoke() => calls.ToList().ForEach(c => c());
    }
}

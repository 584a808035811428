// Stand-in for the Unity engine (UnityEngine): not Unity, only the members the game's scripts call,
// with the engine behaviour they rely on, so the scripts run headless. Engine is the host's handle:
// it advances the frames, loads the scenes through the builders the host registers, and presses keys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class Object
    {
        public string name;
        internal bool m_bDestroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.m_bDestroyed;
            bool bNull = b is null || b.m_bDestroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object o) { return o is Object obj ? this == obj : o == null && m_bDestroyed; }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static Object Instantiate(Object original)
        {
            if (original is GameObject obj) return Engine.BuildPrefab(obj.Clone(null), obj.name);
            if (original is Component comp) return comp.gameObject.Clone(null).GetComponent(comp.GetType());
            // Other kinds of Object come back as the same instance in this stub, while Unity's
            // Instantiate makes a new copy of them too.
            return original;
        }

        public static void Destroy(Object obj, float fDelay = 0f)
        {
            if (obj == null) return;
            if (fDelay > 0f) { Engine.DestroyLater(obj, Time.time + fDelay); return; }
            // With no delay the object is torn down inside this call in this stub, with OnDisable
            // and removal happening at once, while Unity holds the actual destruction until after
            // the current Update loop.
            if (obj is GameObject go) go.DestroyNow();
            else if (obj is Component c) c.DestroyNow();
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in Engine.Objects(true))
                foreach (Component c in go.m_listComponent)
                    if (type.IsInstanceOfType(c) && !c.m_bDestroyed) return c;
            return null;
        }
        public static T FindObjectOfType<T>() where T : Object { return FindObjectOfType(typeof(T)) as T; }

        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj is Component c ? c.gameObject : obj as GameObject;
            // Unity's DontDestroyOnLoad only works on root objects and warns otherwise, while this
            // stub marks the root of whatever object it is given.
            if (go != null) go.transform.root.gameObject.m_bKeepOnLoad = true;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> m_listComponent = new List<Component>();
        internal bool m_bActiveSelf = true;
        internal bool m_bKeepOnLoad;
        internal readonly bool m_bInScene;

        public GameObject() : this("New Game Object") { }
        public GameObject(string strName) : this(strName, true) { }
        internal GameObject(string strName, bool bInScene)
        {
            name = strName;
            m_bInScene = bInScene;
            // Every object gets a RectTransform in this stub, while Unity gives objects created in
            // code a plain Transform.
            Transform tr = new RectTransform();
            tr.gameObject = this;
            tr.name = strName;
            m_listComponent.Add(tr);
            if (bInScene) Engine.Register(this);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return (Transform)m_listComponent[0]; } }
        public bool activeSelf { get { return m_bActiveSelf; } }
        public bool activeInHierarchy
        {
            get { return m_bInScene && !m_bDestroyed && m_bActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool bActive)
        {
            if (m_bActiveSelf == bActive) return;
            bool bWas = activeInHierarchy;
            m_bActiveSelf = bActive;
            if (bWas != activeInHierarchy) ActiveChanged(!bWas);
        }

        internal void ActiveChanged(bool bNow)
        {
            foreach (Component c in m_listComponent.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    if (bNow) { mb.CallAwake(); if (mb.enabled) mb.Message("OnEnable"); }
                    else { Engine.StopCoroutines(mb); if (mb.m_bAwoken && mb.enabled) mb.Message("OnDisable"); }
                }
            }
            foreach (Transform child in transform.m_listChild.ToArray())
                if (child.gameObject.m_bActiveSelf) child.gameObject.ActiveChanged(bNow);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            c.name = name;
            m_listComponent.Add(c);
            Engine.FillSceneFields(c);
            if (activeInHierarchy && c is MonoBehaviour mb)
            {
                mb.CallAwake();
                if (mb.enabled) mb.Message("OnEnable");
            }
            return c;
        }

        /// <summary>
        /// Unity returns null when no component of the type is there, while this stub never does,
        /// because the overload below adds one.
        /// </summary>
        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
        // The component the scene would have put there is added when it is missing.
        public Component GetComponent(Type type) { return Find(type) ?? AddComponent(type); }
        public Component[] GetComponents(Type type) { return m_listComponent.Where(c => type.IsInstanceOfType(c) && !c.m_bDestroyed).ToArray(); }
        internal Component Find(Type type)
        {
            foreach (Component c in m_listComponent)
                if (type.IsInstanceOfType(c) && !c.m_bDestroyed) return c;
            return null;
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            T found = FindInChildren<T>(this);
            // When nothing is found on the object or its children, active or not, this stub adds a
            // new component. Unity's GetComponentInChildren skips inactive children by default and
            // returns null when nothing is found.
            return found != null ? found : GetComponent<T>();
        }
        static T FindInChildren<T>(GameObject go) where T : Component
        {
            T c = go.Find(typeof(T)) as T;
            if (c != null) return c;
            foreach (Transform child in go.transform.m_listChild)
            {
                c = FindInChildren<T>(child.gameObject);
                if (c != null) return c;
            }
            return null;
        }

        internal void DestroyNow()
        {
            if (m_bDestroyed) return;
            if (activeInHierarchy) SetActive(false);
            foreach (Transform child in transform.m_listChild.ToArray()) child.gameObject.DestroyNow();
            foreach (Component c in m_listComponent) c.m_bDestroyed = true;
            m_bDestroyed = true;
            transform.SetParent(null);
            Engine.Unregister(this);
        }

        internal GameObject Clone(Transform parent)
        {
            GameObject copy = new GameObject(parent == null ? name + "(Clone)" : name, true);
            copy.m_bActiveSelf = m_bActiveSelf;
            copy.transform.SetParent(parent, false);
            copy.transform.CopyFrom(transform);
            foreach (Component c in m_listComponent.Skip(1))
            {
                Component cc = c.Copy();
                cc.gameObject = copy;
                copy.m_listComponent.Add(cc);
            }
            foreach (Transform child in transform.m_listChild) child.gameObject.Clone(copy.transform);
            if (copy.activeInHierarchy)
                foreach (Component c in copy.m_listComponent.ToArray())
                    if (c is MonoBehaviour mb) { mb.CallAwake(); if (mb.enabled) mb.Message("OnEnable"); }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public T GetComponentInChildren<T>() where T : Component { return gameObject.GetComponentInChildren<T>(); }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }

        /// <summary>
        /// This is a field-by-field copy, so the copy's reference fields still point at the
        /// original's objects. Its Awake and Start flags also carry over, so a copy of an awoken
        /// script gets no Awake or Start. Unity remaps references inside the cloned hierarchy and
        /// calls Awake and Start on each copy.
        /// </summary>
        internal virtual Component Copy() { return (Component)MemberwiseClone(); }
        internal virtual void DestroyNow()
        {
            if (this is Transform) return;
            if (this is MonoBehaviour mb) Engine.StopCoroutines(mb);
            m_bDestroyed = true;
            gameObject.m_listComponent.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        bool m_bEnabled = true;
        public bool enabled
        {
            get { return m_bEnabled; }
            set
            {
                if (m_bEnabled == value) return;
                m_bEnabled = value;
                if (this is MonoBehaviour mb && gameObject.activeInHierarchy && mb.m_bAwoken) mb.Message(value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class Coroutine { internal bool m_bDone; }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_bAwoken;
        internal bool m_bStarted;

        internal void CallAwake()
        {
            if (m_bAwoken) return;
            m_bAwoken = true;
            Message("Awake");
        }

        // Unity calls the messages on the script's own methods, public or not.
        internal void Message(string strMethod, params object[] args)
        {
            for (Type t = GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(strMethod, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args.Select(a => a.GetType()).ToArray(), null);
                if (m == null) continue;
                try { m.Invoke(this, args); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                return;
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> m_listChild = new List<Transform>();
        Transform m_parent;
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent { get { return m_parent; } set { SetParent(value); } }
        public Transform root { get { return m_parent == null ? this : m_parent.root; } }
        public int childCount { get { return m_listChild.Count; } }
        public Transform GetChild(int n) { return m_listChild[n]; }

        public Vector3 position
        {
            // Only positions add up in this stub. Unity also applies each parent's rotation and
            // scale to the world position, and its SetParent keeps rotation and scale as well when
            // the world position stays.
            get { return m_parent == null ? localPosition : m_parent.position + localPosition; }
            set { localPosition = m_parent == null ? value : value - m_parent.position; }
        }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }
        public void SetParent(Transform newParent, bool bWorldPositionStays)
        {
            if (ReferenceEquals(newParent, m_parent)) return;
            bool bWas = gameObject.activeInHierarchy;
            Vector3 world = position;
            if (m_parent is not null) m_parent.m_listChild.Remove(this);
            m_parent = newParent;
            if (newParent is not null) newParent.m_listChild.Add(this);
            if (bWorldPositionStays) position = world;
            // Moving under a parent of another activity is an activation change.
            if (bWas != gameObject.activeInHierarchy) gameObject.ActiveChanged(!bWas);
        }

        internal void CopyFrom(Transform other)
        {
            localPosition = other.localPosition;
            localScale = other.localScale;
            localRotation = other.localRotation;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100f, 100f);
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
    }

    public class YieldInstruction { }
    public class WaitForSeconds : YieldInstruction
    {
        internal float m_fSeconds;
        public WaitForSeconds(float fSeconds) { m_fSeconds = fSeconds; }
    }
    public class WaitForEndOfFrame : YieldInstruction { }
    public class WaitForFixedUpdate : YieldInstruction { }
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public static class Time
    {
        /// <summary>
        /// This is always a thirtieth of a second, since each Step advances Time.time by that
        /// amount. Unity's deltaTime is the measured length of the last frame.
        /// </summary>
        public static float deltaTime { get { return Engine.FrameStep; } }
        public static float time { get; internal set; }
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) { return Engine.m_setKeyDown.Contains(key); }
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed at 1080 by 1920 and writable in this stub, while Unity's are read-only
        /// and give the current window's size in pixels.
        /// </summary>
        public static int width = 1080;
        public static int height = 1920;
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Output(message == null ? "Null" : message.ToString()); }
        // The script's frames only: the stand-in's reflection calls are left out.
        public static void LogException(Exception e)
        {
            Engine.Output("Exception: " + string.Join("\n", e.ToString().Split('\n').Where(l => !l.Contains(" System.Reflection.") && !l.Contains("InvokeStub_")).Select(l => l.TrimEnd())));
        }
    }

    public enum SystemLanguage { English, Korean, Japanese, Chinese, French, German, Spanish, Unknown }

    public enum KeyCode { None, Escape, Return, Space, Backspace, Menu }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                string strPath = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(strPath))
                    strPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".town-puzzle");
                Directory.CreateDirectory(strPath);
                return strPath;
            }
        }

        public static SystemLanguage systemLanguage
        {
            get
            {
                SystemLanguage language;
                return Enum.TryParse(Environment.GetEnvironmentVariable("GAME_SYSTEM_LANGUAGE"), true, out language) ? language : SystemLanguage.English;
            }
        }

        [Obsolete("Use SceneManager.LoadScene")]
        public static void LoadLevel(string strName) { Engine.RequestLoad(strName); }
        [Obsolete("Use SceneManager.LoadSceneAsync")]
        public static AsyncOperation LoadLevelAsync(string strName) { return Engine.RequestLoad(strName); }
        /// <summary>
        /// Opening a link and quitting only log in this stub, and Quit sets QuitRequested so that
        /// Run stops stepping. Unity opens the link and shuts the player down.
        /// </summary>
        public static void OpenURL(string strUrl) { Debug.Log("[browser] open " + strUrl); }
        public static void Quit() { Debug.Log("[app] quit"); Engine.QuitRequested = true; }
    }

    // Kept in a JSON file in persistentDataPath, read when first used.
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> s_dicPrefs;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        static Dictionary<string, JsonElement> Prefs
        {
            get
            {
                if (s_dicPrefs == null)
                {
                    s_dicPrefs = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, JsonElement>();
                }
                return s_dicPrefs;
            }
        }

        public static int GetInt(string strKey, int nDefault = 0)
        {
            JsonElement e;
            return Prefs.TryGetValue(strKey, out e) && e.ValueKind == JsonValueKind.Number ? e.GetInt32() : nDefault;
        }
        public static string GetString(string strKey, string strDefault = "")
        {
            JsonElement e;
            return Prefs.TryGetValue(strKey, out e) && e.ValueKind == JsonValueKind.String ? e.GetString() : strDefault;
        }
        /// <summary>
        /// Each set writes the whole file at once in this stub, while Unity keeps changes in memory
        /// until Save is called or the application quits.
        /// </summary>
        public static void SetInt(string strKey, int nValue) { Prefs[strKey] = JsonSerializer.SerializeToElement(nValue); Save(); }
        public static void SetString(string strKey, string strValue) { Prefs[strKey] = JsonSerializer.SerializeToElement(strValue); Save(); }
        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs)); }
        // Forgets what was read, so the next use reads the file again (a new run).
        internal static void Reload() { s_dicPrefs = null; }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    // TextAssets come from the files under src/Resources (copied next to the assembly); every
    // other asset is missing art: a blank placeholder of the asked type named after the path.
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_dicCache = new Dictionary<string, Object>();

        /// <summary>
        /// Unity's untyped Load returns whatever asset sits at the path, while this stub asks for a
        /// GameObject.
        /// </summary>
        public static Object Load(string strPath) { return Load(strPath, typeof(GameObject)); }
        public static Object Load(string strPath, Type type)
        {
            if (type == typeof(TextAsset))
            {
                string strDir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(strPath) ?? "");
                string strFile = Directory.Exists(strDir) ? Directory.GetFiles(strDir, Path.GetFileName(strPath) + ".*").FirstOrDefault() : null;
                return strFile == null ? null : new TextAsset { name = strPath, text = File.ReadAllText(strFile) };
            }
            string strKey = type.Name + ":" + strPath;
            Object asset;
            if (!s_dicCache.TryGetValue(strKey, out asset))
            {
                if (type == typeof(Sprite)) asset = Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
                else if (type == typeof(GameObject)) asset = new GameObject(strPath, false);
                else asset = (Object)Activator.CreateInstance(type);
                asset.name = strPath;
                s_dicCache[strKey] = asset;
            }
            return asset;
        }
    }

    [Serializable]
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        public override string ToString() { return string.Format("({0:F1}, {1:F1})", x, y); }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0f) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }
        public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z); }
    }

    public struct Quaternion
    {
        public Vector3 eulerAngles;
        public static Quaternion identity { get { return new Quaternion(); } }
        public static Quaternion Euler(Vector3 euler) { return new Quaternion { eulerAngles = euler }; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
        public override string ToString() { return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
    }

    public static class Mathf
    {
        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
        public static int Max(int a, int b) { return Math.Max(a, b); }
    }

    public static class Random
    {
        static readonly System.Random s_random = new System.Random();
        // Max excluded.
        public static int Range(int nMin, int nMax) { return nMax <= nMin ? nMin : s_random.Next(nMin, nMax); }
        public static float Range(float fMin, float fMax) { return fMin + (float)s_random.NextDouble() * (fMax - fMin); }
    }

    public enum TextureFormat { ARGB32 }

    public class Texture2D : Object
    {
        public int width { get; private set; }
        public int height { get; private set; }
        public Texture2D(int nWidth, int nHeight) { width = nWidth; height = nHeight; }
        public Texture2D(int nWidth, int nHeight, TextureFormat format, bool bMipmap) : this(nWidth, nHeight) { }

        // Takes the image's size from a PNG header (IHDR width and height, big-endian).
        public bool LoadImage(byte[] data)
        {
            // Only PNG data passes here and no pixels are read. Unity's LoadImage also accepts JPG
            // data and replaces the texture's contents with the decoded image.
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; }
        /// <summary>
        /// The bounds are centred on zero whatever pivot Create was given, while in Unity the
        /// bounds' centre shifts with the sprite's pivot.
        /// </summary>
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f)); } }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float fPixelsPerUnit = 100f)
        {
            return new Sprite { rect = rect, pixelsPerUnit = fPixelsPerUnit, name = texture.name };
        }
    }

    public class Font : Object { }

    public class AudioClip : Object { }

    // Playing prints the clip's name: the speaker stands in.
    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip audioClip) { if (audioClip != null) Debug.Log("[sound] " + audioClip.name); }
    }

    public class Renderer : Component
    {
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class ParticleSystem : Component { }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        // Orthographic: the view is 2*size high and as wide as the screen's aspect gives.
        public Vector3 WorldToViewportPoint(Vector3 world)
        {
            Vector3 cam = transform.position;
            float fAspect = (float)Screen.width / Screen.height;
            return new Vector3((world.x - cam.x) / (2f * orthographicSize * fAspect) + 0.5f, (world.y - cam.y) / (2f * orthographicSize) + 0.5f, world.z - cam.z);
        }
    }

    // The host's part of the engine: frames, scenes, keys, and the Unity inspector's field filling.
    public static class Engine
    {
        public const float FrameStep = 1f / 30f;
        static readonly List<GameObject> s_listObjects = new List<GameObject>();
        static readonly Dictionary<string, Action> s_dicScenes = new Dictionary<string, Action>();
        static readonly List<KeyValuePair<Object, float>> s_listDestroy = new List<KeyValuePair<Object, float>>();
        static readonly List<Routine> s_listRoutines = new List<Routine>();
        internal static readonly HashSet<KeyCode> m_setKeyDown = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_setKeyPressed = new HashSet<KeyCode>();
        static string s_strPendingScene;
        static AsyncOperation s_pendingLoad;

        public static Action<string> Log = Console.WriteLine;
        public static string CurrentScene { get; private set; }
        public static bool QuitRequested { get; internal set; }
        public static event Action<float> FrameUpdate;

        class Routine
        {
            public MonoBehaviour owner;
            public Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public object wait;
            public float resumeTime;
            public Coroutine handle = new Coroutine();
        }

        internal static void Output(string strLine) { Log?.Invoke(strLine); }
        internal static void Register(GameObject go) { s_listObjects.Add(go); }
        internal static void Unregister(GameObject go) { s_listObjects.Remove(go); }
        public static IEnumerable<GameObject> Objects(bool bActiveOnly) { return s_listObjects.Where(go => !bActiveOnly || go.activeInHierarchy).ToArray(); }
        internal static void DestroyLater(Object obj, float fTime) { s_listDestroy.Add(new KeyValuePair<Object, float>(obj, fTime)); }

        public static void RegisterScene(string strName, Action builder) { s_dicScenes[strName] = builder; }

        // A prefab is blank missing art; the host may give the copies of one (by its Resources
        // path) what the prefab file would hold.
        static readonly Dictionary<string, Action<GameObject>> s_dicPrefabs = new Dictionary<string, Action<GameObject>>();
        public static void RegisterPrefab(string strPath, Action<GameObject> builder) { s_dicPrefabs[strPath] = builder; }
        internal static GameObject BuildPrefab(GameObject copy, string strPath)
        {
            Action<GameObject> builder;
            if (s_dicPrefabs.TryGetValue(strPath, out builder)) builder(copy);
            return copy;
        }

        // The scene loads at the start of the next frame, as Unity loads it after the current one.
        internal static AsyncOperation RequestLoad(string strName)
        {
            if (!s_dicScenes.ContainsKey(strName)) throw new ArgumentException("Scene '" + strName + "' is not in the build");
            s_strPendingScene = strName;
            s_pendingLoad = new AsyncOperation();
            return s_pendingLoad;
        }

        public static void LoadScene(string strName)
        {
            if (!s_dicScenes.ContainsKey(strName)) throw new ArgumentException("Scene '" + strName + "' is not in the build");
            foreach (GameObject go in s_listObjects.ToArray())
                if (go.transform.parent == null && !go.m_bKeepOnLoad) go.DestroyNow();
            CurrentScene = strName;
            Debug.Log("[scene] " + strName);
            s_dicScenes[strName]();
        }

        public static void PressKey(KeyCode key) { s_setKeyPressed.Add(key); }

        public static void SendApplicationPause(bool bPause)
        {
            foreach (MonoBehaviour mb in Behaviours()) mb.Message("OnApplicationPause", bPause);
        }

        static IEnumerable<MonoBehaviour> Behaviours()
        {
            return s_listObjects.ToArray().Where(go => go.activeInHierarchy)
                .SelectMany(go => go.m_listComponent.OfType<MonoBehaviour>().ToArray()).Where(mb => !mb.m_bDestroyed);
        }

        // One frame of game time: a pending scene load, Start, Update, coroutines, tweens, timed destroys.
        public static void Step()
        {
            if (s_strPendingScene != null)
            {
                string strScene = s_strPendingScene;
                AsyncOperation op = s_pendingLoad;
                s_strPendingScene = null;
                LoadScene(strScene);
                op.isDone = true;
            }
            Time.time += FrameStep;
            m_setKeyDown.Clear();
            m_setKeyDown.UnionWith(s_setKeyPressed);
            s_setKeyPressed.Clear();

            foreach (MonoBehaviour mb in Behaviours())
            {
                if (!mb.enabled || mb.m_bDestroyed || !mb.gameObject.activeInHierarchy) continue;
                if (!mb.m_bStarted) { mb.m_bStarted = true; mb.Message("Start"); }
            }
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.enabled && mb.m_bStarted && !mb.m_bDestroyed && mb.gameObject.activeInHierarchy) mb.Message("Update");

            foreach (Routine r in s_listRoutines.ToArray()) Resume(r);

            FrameUpdate?.Invoke(FrameStep);

            foreach (KeyValuePair<Object, float> d in s_listDestroy.ToArray())
            {
                if (d.Value > Time.time) continue;
                s_listDestroy.Remove(d);
                Object.Destroy(d.Key);
            }
        }

        public static void Run(float fSeconds)
        {
            int nFrames = (int)Math.Round(fSeconds / FrameStep);
            for (int i = 0; i < nFrames && !QuitRequested; i++) Step();
        }

        // Forgets every object, scene, coroutine and setting read, as a new start of the program.
        public static void Reset()
        {
            foreach (GameObject go in s_listObjects.ToArray()) go.DestroyNow();
            s_listObjects.Clear();
            s_listRoutines.Clear();
            s_listDestroy.Clear();
            s_setKeyPressed.Clear();
            m_setKeyDown.Clear();
            s_strPendingScene = null;
            CurrentScene = null;
            QuitRequested = false;
            Time.time = 0f;
            PlayerPrefs.Reload();
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Routine r = new Routine { owner = owner };
            r.stack.Push(routine);
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.Log("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                r.handle.m_bDone = true;
                return r.handle;
            }
            s_listRoutines.Add(r);
            Resume(r);
            return r.handle;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Routine r in s_listRoutines.Where(x => ReferenceEquals(x.owner, owner)).ToArray())
            {
                r.handle.m_bDone = true;
                s_listRoutines.Remove(r);
            }
        }

        static bool Waiting(Routine r)
        {
            if (r.wait is WaitForSeconds) return Time.time < r.resumeTime - 0.0001f;
            if (r.wait is AsyncOperation op) return !op.isDone;
            if (r.wait is Coroutine c) return !c.m_bDone;
            // WaitForEndOfFrame and WaitForFixedUpdate wait for nothing here, so the routine
            // resumes at the next Step. Unity resumes the first at the end of the same frame and
            // the second after the next physics step.
            return false;
        }

        static void Resume(Routine r)
        {
            if (r.owner.m_bDestroyed || !r.owner.gameObject.activeInHierarchy) { StopCoroutines(r.owner); return; }
            if (!s_listRoutines.Contains(r) || Waiting(r)) return;
            r.wait = null;
            while (r.stack.Count > 0)
            {
                IEnumerator top = r.stack.Peek();
                bool bMore;
                try { bMore = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); bMore = false; r.stack.Clear(); }
                if (!s_listRoutines.Contains(r)) return;
                if (!bMore) { r.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { r.stack.Push(nested); continue; }
                r.wait = y;
                if (y is WaitForSeconds w) r.resumeTime = Time.time + w.m_fSeconds;
                return;
            }
            r.handle.m_bDone = true;
            s_listRoutines.Remove(r);
        }

        // Unity fills the inspector fields from the scene file, and none is written here: a null
        // public or [SerializeField] field of a GameObject or Component type gets a new child
        // holding that component, a null List or array an empty one.
        static readonly Stack<Type> s_stackFilling = new Stack<Type>();
        internal static void FillSceneFields(Component c)
        {
            if (!(c is MonoBehaviour) || s_stackFilling.Contains(c.GetType()) || s_stackFilling.Count > 8) return;
            s_stackFilling.Push(c.GetType());
            try
            {
                for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t.Assembly == typeof(Engine).Assembly; t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                        if (f.GetValue(c) is object value && !(value is Object o && o == null)) continue;
                        Type ft = f.FieldType;
                        if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))
                        {
                            if (s_stackFilling.Contains(ft)) continue;
                            GameObject child = new GameObject(f.Name);
                            child.transform.SetParent(c.transform, false);
                            f.SetValue(c, ft == typeof(GameObject) ? child : ft == typeof(Transform) || ft == typeof(RectTransform) ? child.transform : child.AddComponent(ft));
                        }
                        else if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                        else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
                    }
                }
            }
            finally { s_stackFilling.Pop(); }
        }
    }
}

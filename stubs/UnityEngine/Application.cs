// Stand-in for Unity (UnityEngine): Application, PlayerPrefs, Resources, Debug, SystemInfo, Time,
// Screen, Input, WWW, layers and scenes.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.Events;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8,
        Android = 11, LinuxPlayer = 13, LinuxEditor = 16
    }

    public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }

    public static class Application
    {
        internal static bool _bQuitRequested;
        public static bool isEditor => World.bEditor;
        public static bool isPlaying => World.bPlaying;
        /// <summary>
        /// Always reports Linux editor or Linux player whatever the machine, and the two flags
        /// below are fixed at false; Unity reports the platform actually running.
        /// </summary>
        public static RuntimePlatform platform => World.bEditor ? RuntimePlatform.LinuxEditor : RuntimePlatform.LinuxPlayer;
        public static bool isMobilePlatform => false;
        public static bool isConsolePlatform => false;
        public static string dataPath { get; internal set; } = Path.GetFullPath("Assets");
        public static string persistentDataPath { get; internal set; } = Path.GetFullPath("Library/PersistentData");
        public static string streamingAssetsPath { get; internal set; } = Path.GetFullPath("Assets/StreamingAssets");
        // 2017.4: the code needs the spatializer and ambisonic-decoder APIs, LoadLevel and WWW.
        public static string unityVersion => "2017.4.40f1";
        public static int loadedLevel => World.nLoadedLevel;
        public static string loadedLevelName => World.LevelName(World.nLoadedLevel);
        public static bool isLoadingLevel => World.bLoadingLevel;
        public static void LoadLevel(int index) => World.RequestLevel(index);
        public static void LoadLevel(string name) => World.RequestLevel(name);

        // Ignored in the editor, as in Unity; a player quits at the end of the frame.
        public static void Quit()
        {
            if (!World.bEditor) _bQuitRequested = true;
        }
    }

    // Kept in a file of the project, so edit mode, play mode and later runs share them.
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> _thePrefs;
        private static string FilePath => Path.GetDirectoryName(Application.dataPath) + "/Library/PlayerPrefs.txt";

        internal static void Unload() { _thePrefs = null; }

        private static Dictionary<string, object> Prefs
        {
            get
            {
                if (_thePrefs != null) return _thePrefs;
                _thePrefs = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (string sLine in File.ReadAllLines(FilePath))
                    {
                        string[] s = sLine.Split('\t');
                        if (s.Length != 3) continue;
                        string sKey = Unescape(s[1]), sValue = Unescape(s[2]);
                        _thePrefs[sKey] = s[0] == "i" ? int.Parse(sValue) : (object)sValue;
                    }
                return _thePrefs;
            }
        }

        private static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n");
        private static string Unescape(string s) => s.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\");

        public static void Save()
        {
            if (_thePrefs == null) return;
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllLines(FilePath, _thePrefs.Select(p => (p.Value is int ? "i" : "s") + "\t" + Escape(p.Key) + "\t" + Escape(p.Value.ToString())));
        }

        /// <summary>
        /// Every Set writes the whole file at once; Unity keeps changes in memory until
        /// PlayerPrefs.Save or quitting.
        /// </summary>
        private static void Set(string sKey, object theValue) { Prefs[sKey] = theValue; Save(); }
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out object o) && o is int n ? n : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out object o) && o is string s ? s : defaultValue;
        public static bool HasKey(string key) => Prefs.ContainsKey(key);
    }

    public class TextAsset : Object
    {
        private readonly byte[] _theBytes;
        public TextAsset() : this(new byte[0]) { }
        internal TextAsset(byte[] theBytes) { _theBytes = theBytes; }
        public byte[] bytes => (byte[])_theBytes.Clone();
        public string text => Encoding.UTF8.GetString(_theBytes);
        public override string ToString() => text;
    }

    // Every folder named Resources under the project's Assets; the path has no extension and
    // is matched without regard to case.
    public static class Resources
    {
        private static readonly Dictionary<string, Object> _theLoaded = new Dictionary<string, Object>();
        internal static readonly Dictionary<Object, string> theAssetPaths = new Dictionary<Object, string>();
        internal static void Unload() { _theLoaded.Clear(); theAssetPaths.Clear(); }

        /// <summary>
        /// Only these extensions are found; Unity's Resources.Load finds any imported asset type,
        /// such as materials or meshes.
        /// </summary>
        private static readonly string[] _theExtensions = { ".prefab", ".bytes", ".txt", ".xml", ".json", ".wav", ".png" };

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (!Directory.Exists(Application.dataPath)) return null;
            foreach (string sFolder in Directory.GetDirectories(Application.dataPath, "*", SearchOption.AllDirectories).Where(d => Path.GetFileName(d) == "Resources"))
            {
                string sBase = Path.Combine(sFolder, path.Replace('\\', '/'));
                string sDir = Path.GetDirectoryName(sBase);
                if (!Directory.Exists(sDir)) continue;
                foreach (string sFile in Directory.GetFiles(sDir))
                {
                    string sExt = Path.GetExtension(sFile).ToLowerInvariant();
                    if (!string.Equals(Path.Combine(sDir, Path.GetFileNameWithoutExtension(sFile)), sBase, StringComparison.OrdinalIgnoreCase) || !_theExtensions.Contains(sExt)) continue;
                    Object theAsset = LoadFile(sFile);
                    if (theAsset != null && systemTypeInstance.IsInstanceOfType(theAsset)) return theAsset;
                }
            }
            return null;
        }

        // A file changed since it was loaded is read again, as Unity re-imports it.
        internal static Object LoadFile(string sFile)
        {
            string sKey = sFile + "|" + File.GetLastWriteTimeUtc(sFile).Ticks;
            if (_theLoaded.TryGetValue(sKey, out Object theAsset) && theAsset != null) return theAsset;
            string sName = Path.GetFileNameWithoutExtension(sFile);
            switch (Path.GetExtension(sFile).ToLowerInvariant())
            {
                case ".prefab": theAsset = Prefab.Load(sFile); break;
                case ".wav": theAsset = AudioClip.FromWav(sName, File.ReadAllBytes(sFile)); break;
                case ".png": theAsset = Texture2D.FromPng(File.ReadAllBytes(sFile)); break;
                default: theAsset = new TextAsset(File.ReadAllBytes(sFile)); break;
            }
            if (theAsset == null) return null;
            theAsset.name = sName;
            theAsset._bIsFileAsset = true;
            theAssetPaths[theAsset] = "Assets" + Path.GetFullPath(sFile).Substring(Application.dataPath.Length).Replace('\\', '/');
            return _theLoaded[sKey] = theAsset;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => UnityHost.Record("Log: " + message);
        /// <summary>
        /// The context object is dropped; Unity uses it to link the Console entry to that object.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => UnityHost.Record("Warning: " + message);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => UnityHost.Record("Error: " + message);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception) => UnityHost.Record("Exception: " + exception);
        /// <summary>
        /// The DrawLine overloads draw nothing here; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }

    // This machine's own figures; no graphics device runs here.
    public static class SystemInfo
    {
        public static string deviceModel => RuntimeInformation.OSArchitecture + " PC";
        public static string deviceName => Environment.MachineName;
        public static DeviceType deviceType => DeviceType.Desktop;
        public static string operatingSystem => RuntimeInformation.OSDescription;
        public static int processorCount => Environment.ProcessorCount;
        public static string graphicsDeviceName => "Null Device";
        public static string graphicsDeviceVendor => "Unity Technologies";
        public static int graphicsDeviceVendorID => 0;
        public static string graphicsDeviceVersion => "NULL 1.0 [1.0]";
        public static int graphicsMemorySize => 0;
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));

        public static string processorType
        {
            get
            {
                try
                {
                    string sLine = File.ReadLines("/proc/cpuinfo").FirstOrDefault(l => l.StartsWith("model name"));
                    if (sLine != null) return sLine.Substring(sLine.IndexOf(':') + 1).Trim();
                }
                catch (IOException) { }
                return RuntimeInformation.ProcessArchitecture.ToString();
            }
        }
    }

    // Game time comes from the host's steps.
    public static class Time
    {
        private static readonly Stopwatch _theClock = Stopwatch.StartNew();
        private static float _fFixedAccumulator;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float realtimeSinceStartup => (float)_theClock.Elapsed.TotalSeconds;

        internal static void Reset() { time = 0f; deltaTime = 0f; _fFixedAccumulator = 0f; }

        internal static void Advance(float fDelta)
        {
            deltaTime = fDelta;
            time += fDelta;
            _fFixedAccumulator += fDelta;
        }

        internal static bool TakeFixedStep()
        {
            if (_fFixedAccumulator < fixedDeltaTime - 1e-6f) return false;
            _fFixedAccumulator -= fixedDeltaTime;
            return true;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720 here; Unity reports the current game view or window size.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Quote = 39, Alpha0 = 48, Alpha1 = 49, Semicolon = 59,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, KeypadEnter = 271
    }

    // Keys the host presses last for one frame.
    public static class Input
    {
        private static readonly HashSet<KeyCode> _thePressed = new HashSet<KeyCode>();
        internal static void Press(KeyCode theKey) => _thePressed.Add(theKey);
        internal static void EndFrame() => _thePressed.Clear();
        public static bool GetKey(KeyCode key) => _thePressed.Contains(key);
        /// <summary>
        /// GetKeyDown matches GetKey, and both are true only in the frame the host pressed the key;
        /// in Unity GetKeyDown is true just in the first frame and GetKey stays true while the key
        /// is held.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => _thePressed.Contains(key);
        public static bool GetKeyDown(string name) => GetKeyDown(KeyFromName(name));
        public static bool GetKey(string name) => GetKey(KeyFromName(name));

        // Key names as Unity writes them: "q", "return", ";" ...
        private static KeyCode KeyFromName(string name) =>
            name.Length == 1 ? (KeyCode)char.ToLowerInvariant(name[0]) : Enum.TryParse(name, true, out KeyCode theKey) ? theKey : KeyCode.None;
    }

    // file:// and http(s):// downloads through the framework's own File and HttpClient.
    public class WWW : IDisposable
    {
        private static readonly HttpClient _theClient = new HttpClient();
        private readonly Task<byte[]> _theTask;

        public WWW(string url)
        {
            this.url = url;
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                _theTask = Task.Run(() => File.ReadAllBytes(new Uri(url).LocalPath));
            else
                _theTask = _theClient.GetByteArrayAsync(url);
        }

        public string url { get; }
        public bool isDone => _theTask.IsCompleted;
        /// <summary>
        /// Jumps from 0 to 1 on completion; Unity reports fractional progress while downloading.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
        public string error => _theTask.IsFaulted ? _theTask.Exception.GetBaseException().Message : null;
        public byte[] bytes => _theTask.IsCompletedSuccessfully ? _theTask.Result : new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);
        /// <summary>
        /// Dispose does nothing here; in Unity it releases the request and aborts one still
        /// running.
        /// </summary>
        public void Dispose() { }
    }

    // Layer names from the project's tag manager (ProjectSettings/TagManager.asset).
    internal static class TagManager
    {
        internal static readonly string[] theBuiltIns = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };
        internal static string FilePath => Path.GetDirectoryName(Application.dataPath) + "/ProjectSettings/TagManager.asset";

        internal static void EnsureFile()
        {
            if (!File.Exists(FilePath)) Write(theBuiltIns.Concat(Enumerable.Repeat("", 24)).ToArray());
        }

        internal static string[] Read()
        {
            string[] theLayers = new string[32];
            for (int i = 0; i < 32; i++) theLayers[i] = i < theBuiltIns.Length ? theBuiltIns[i] : "";
            if (!File.Exists(FilePath)) return theLayers;
            bool bInLayers = false;
            int n = 0;
            foreach (string sLine in File.ReadAllLines(FilePath))
            {
                if (sLine.Trim() == "layers:") { bInLayers = true; continue; }
                if (!bInLayers) continue;
                if (!sLine.TrimStart().StartsWith("-")) break;
                if (n < 32) theLayers[n++] = sLine.Trim().Substring(1).Trim();
            }
            return theLayers;
        }

        internal static void Write(string[] theLayers)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            StringBuilder sb = new StringBuilder("%YAML 1.1\n%TAG !u! tag:unity3d.com,2011:\n--- !u!78 &1\nTagManager:\n  serializedVersion: 2\n  tags: []\n  layers:\n");
            foreach (string s in theLayers) sb.Append("  - " + s + "\n");
            File.WriteAllText(FilePath, sb.ToString());
        }
    }

    public struct LayerMask
    {
        public int value { get; set; }
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int n) => new LayerMask { value = n };
        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(TagManager.Read(), layerName);

        public static int GetMask(params string[] layerNames)
        {
            int nMask = 0;
            foreach (string s in layerNames)
            {
                int n = NameToLayer(s);
                if (n >= 0) nMask |= 1 << n;
            }
            return nMask;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static Scene GetActiveScene() => new Scene { name = World.LevelName(World.nLoadedLevel), buildIndex = World.nLoadedLevel };
        internal static void RaiseSceneLoaded(Scene theScene, LoadSceneMode theMode) => sceneLoaded?.Invoke(theScene, theMode);
    }
}

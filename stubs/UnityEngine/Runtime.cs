// Stand-in for the Unity 4 engine (UnityEngine.dll): time, input, screen, levels, player prefs,
// the log and the Resources folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time;
        public static float deltaTime;
        public static float timeScale = 1;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720 in this stub whatever the window; Unity reports the current screen
        /// or window size.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
        public static bool lockCursor;
        public static bool showCursor = true;
    }

    public enum KeyCode
    {
        /// <summary>
        /// Only six keys exist in this stub; Unity's KeyCode has a member for every key and for
        /// mouse and joystick buttons.
        /// </summary>
        Escape, P, F1, F2, F3, F5
    }

    public static class Input
    {
        internal static Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static HashSet<string> held = new HashSet<string>();
        internal static HashSet<string> pressed = new HashSet<string>(), released = new HashSet<string>();
        internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static HashSet<string> down = new HashSet<string>(), up = new HashSet<string>();
        static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);

        internal static void BeginFrame()
        {
            down = pressed;
            up = released;
            keysDown = keys;
            pressed = new HashSet<string>();
            released = new HashSet<string>();
            keys = new HashSet<KeyCode>();
        }

        public static float GetAxis(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0; }
        /// <summary>
        /// Gives the same value as GetAxis here; in Unity, GetAxis is smoothed by the axis settings
        /// and GetAxisRaw is not.
        /// </summary>
        public static float GetAxisRaw(string name) { return GetAxis(name); }
        public static bool GetButton(string name) { return held.Contains(name); }
        public static bool GetButtonDown(string name) { return down.Contains(name); }
        public static bool GetButtonUp(string name) { return up.Contains(name); }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
    }

    public static class Application
    {
        static readonly List<string> levels = new List<string> { "titleMenu", "fightDemo", "thiefGuild" };

        static Application()
        {
            for (int i = 0; i <= 6; i++)
            {
                levels.Add("thiefGuildTutorial00" + i);
            }
        }

        public static int loadedLevel = -1;
        public static string loadedLevelName = string.Empty;
        public static bool isLoadingLevel { get { return Scene.pendingLevel != null; } }
        internal static bool quit;

        public static void LoadLevel(string name)
        {
            if (!levels.Contains(name))
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            Scene.pendingLevel = name;
        }

        public static void LoadLevel(int index)
        {
            if (index < 0 || index >= levels.Count)
            {
                Debug.LogError("Level " + index + " couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            Scene.pendingLevel = levels[index];
        }

        internal static void Load(string name)
        {
            loadedLevel = levels.IndexOf(name);
            loadedLevelName = name;
            Scene.LoadLevel(loadedLevel);
        }

        // places that level's objects beside what is loaded
        public static void LoadLevelAdditive(string name)
        {
            if (!levels.Contains(name))
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            Host.PlaceLevel(name);
        }

        public static void Quit() { quit = true; }

        /// <summary>
        /// Only logs the file name in this stub; Unity saves a PNG image of the screen to that
        /// file.
        /// </summary>
        public static void CaptureScreenshot(string filename) { Debug.Log("CaptureScreenshot " + filename); }
    }

    public static class PlayerPrefs
    {
        const string file = "PlayerPrefs.txt";
        static Dictionary<string, int> ints = Read();

        static Dictionary<string, int> Read()
        {
            Dictionary<string, int> d = new Dictionary<string, int>();
            if (File.Exists(file))
            {
                foreach (string line in File.ReadAllLines(file))
                {
                    string[] kv = line.Split('=');
                    int v;
                    if (kv.Length == 2 && int.TryParse(kv[1], out v))
                    {
                        d[kv[0]] = v;
                    }
                }
            }
            return d;
        }

        public static int GetInt(string key) { int v; return ints.TryGetValue(key, out v) ? v : 0; }
        public static void SetInt(string key, int value) { ints[key] = value; }
        public static void Save() { File.WriteAllLines(file, ints.Select(kv => kv.Key + "=" + kv.Value)); }
        internal static void Reload() { ints = Read(); }
    }

    public static class Debug
    {
        public static void Log(object message) { Host.log(message == null ? "Null" : message.ToString()); }
        public static void LogError(object message) { Host.log("Error: " + message); }
        /// <summary>
        /// Both draw methods have empty bodies in this stub; Unity draws these lines in the
        /// editor's Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }
        // the editor's pause button: nothing to pause outside the editor
        public static void Break() { Log("Debug.Break"); }
    }

    public static class Resources
    {
        static Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            Object asset;
            if (loaded.TryGetValue(path, out asset))
            {
                return asset;
            }
            string baseName = Path.Combine(Host.resourcesPath, path);
            string dir = Path.GetDirectoryName(baseName);
            string file = Directory.Exists(dir)
                ? Directory.GetFiles(dir, Path.GetFileName(baseName) + ".*").FirstOrDefault() : null;
            if (file != null)
            {
                string name = Path.GetFileName(path);
                switch (Path.GetExtension(file))
                {
                    case ".prefab": asset = Host.Parse(File.ReadAllText(file), false); break;
                    case ".xml":
                    case ".txt": asset = new TextAsset { text = File.ReadAllText(file) }; break;
                    // The material gets no shader and the texture no pixels, so only the asset's
                    // name is set; Unity loads the asset's contents.
                    case ".mat": asset = new Material((Shader)null); break;
                    case ".png": asset = new Texture2D(); break;
                    case ".guiskin": asset = new GUISkin(File.ReadAllLines(file).Length); break;
                }
                if (asset != null)
                {
                    asset.name = name;
                }
            }
            loaded[path] = asset;
            return asset;
        }

        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            List<GameObject> all = new List<GameObject>(Scene.objects);
            foreach (Object asset in loaded.Values)
            {
                if (asset is GameObject)
                {
                    all.AddRange(((GameObject)asset).GetComponentsInChildren<Transform>(true).Select(t => t.gameObject));
                }
            }
            List<Object> found = new List<Object>();
            if (type == typeof(GameObject))
            {
                found.AddRange(all.Where(go => !go.destroyed));
            }
            else
            {
                found.AddRange(all.SelectMany(go => go.components).Where(c => type.IsInstanceOfType(c) && !c.destroyed));
                found.AddRange(loaded.Values.Where(a => type.IsInstanceOfType(a)));
            }
            Array result = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++)
            {
                result.SetValue(found[i], i);
            }
            return (Object[])result;
        }
    }
}

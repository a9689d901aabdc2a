// Host side of the engine stand-in: drives frames, resets engine state and plays the player's keys and mouse.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Host
    {
        // One folder per user, the same on every run, as the engine's (made on first use, so not verified here);
        // tests point it at a folder of their own.
        public static string DataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData,
            Environment.SpecialFolderOption.DoNotVerify), "Game");
        public static Vector3 MousePosition;
        internal static event Action Resetting;

        public static void Frame(float dt = 1f / 60f) { PlayerLoop.Frame(dt); }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Ceiling(seconds * 60f - 1e-3); i > 0; i--) Frame();
        }

        // Destroys every object and clears engine state; DataPath stays the same folder, emptied unless keepFiles (a restart).
        public static void Reset(bool keepFiles = false)
        {
            PlayerLoop.Reset();
            Time.Reset();
            Screen.Reset();
            Input.Reset();
            MousePosition = Vector3.zero;
            PlayerPrefs.store.Clear();
            Resources.assets.Clear();
            SceneManagement.SceneManager.Reset();
            Application.targetFrameRate = -1;
            QualitySettings.vSyncCount = 1;
            Cursor.visible = true;
            if (!keepFiles)
                foreach (FileSystemInfo f in Directory.CreateDirectory(DataPath).GetFileSystemInfos())
                {
                    if (f is DirectoryInfo) ((DirectoryInfo)f).Delete(true);
                    else f.Delete();
                }
            if (Resetting != null) Resetting();
        }

        // A GameObject registered here is a prefab asset: out of the scene, never active itself, copied live by Instantiate.
        public static void AddResource(string path, Object asset)
        {
            GameObject go = asset as GameObject;
            if (go != null && !go.asset)
            {
                bool was = go.activeInHierarchy;
                go.asset = true;
                if (was) PlayerLoop.Deactivate(go);
            }
            Resources.assets[path] = asset;
        }

        public static void SetKey(KeyCode key, bool down)
        {
            if (down) Input.keys.Add(key);
            else Input.keys.Remove(key);
        }

        public static void SetMouseButton(int button, bool down)
        {
            if (down) Input.buttons.Add(button);
            else Input.buttons.Remove(button);
        }

        public static void SetAxis(string axisName, float value) { Input.axes[axisName] = value; }

        public static void Click(GameObject go) { Mouse(go, "OnMouseDown", "OnMouseUp", "OnMouseUpAsButton"); }
        public static void Hover(GameObject go) { Mouse(go, "OnMouseEnter", "OnMouseOver"); }
        public static void Leave(GameObject go) { Mouse(go, "OnMouseExit"); }
        public static void Drag(GameObject go, Vector3 screenPosition)
        {
            MousePosition = screenPosition;
            Mouse(go, "OnMouseDrag");
        }

        static void Mouse(GameObject go, params string[] messages)
        {
            if (go == null || !go.activeInHierarchy) return;
            bool hit = false;
            foreach (Component c in go.components) if ((c is Collider2D || c is Collider) && ((Behaviour)c).enabled) hit = true;
            if (!hit) return;
            foreach (string m in messages) go.SendMessage(m);
        }
    }
}

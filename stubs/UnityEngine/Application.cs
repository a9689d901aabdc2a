// Stand-in for UnityEngine's Application, QualitySettings and Cursor: paths under Host.DataPath, settings kept as state.
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string dataPath { get { return Directory.CreateDirectory(Path.Combine(Host.DataPath, "Data")).FullName; } }
        public static string persistentDataPath { get { return Directory.CreateDirectory(Path.Combine(Host.DataPath, "Persistent")).FullName; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate = -1;
        /// <summary>
        /// Quit does nothing in this stub; Unity closes the running player.
        /// </summary>
        public static void Quit() { }
    }

    public static class QualitySettings
    {
        public static int vSyncCount = 1;
    }

    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        public static bool visible = true;
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }
}

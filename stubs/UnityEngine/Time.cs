// Stand-in for UnityEngine's Time: advances only through Host.Frame.
namespace UnityEngine
{
    public static class Time
    {
        static double now;
        static float delta, scale = 1f;
        internal static int frameCount;

        public static float time { get { return (float)now; } }
        public static float deltaTime { get { return delta; } }
        public static float timeScale { get { return scale; } set { scale = value; } }
        internal static double timeAsDouble { get { return now; } }

        internal static void Advance(float dt)
        {
            frameCount++;
            // Unlike Unity, deltaTime here is not capped at Time.maximumDeltaTime.
            delta = dt * scale;
            now += delta;
        }

        internal static void Reset() { now = 0; delta = 0; scale = 1f; frameCount = 0; }
    }
}

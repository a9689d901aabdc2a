// Stand-in for UnityEngine's Resources: Load returns the asset the host registered under the path, else null.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static Object Load(string path) { Object a; return assets.TryGetValue(path, out a) && a != null ? a : null; }
    }
}

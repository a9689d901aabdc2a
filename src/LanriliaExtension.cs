/*
 * Treats two colors as equal when every channel, alpha included, matches under
 * Mathf.Approximately, so tiny float differences are ignored.
 */
using UnityEngine;

public static class LanriliaExtension  {

    public static bool IsColorEqualTo(this Color c1, Color c2)
    {

        return Mathf.Approximately(c1.r, c2.r)
            && Mathf.Approximately(c1.g, c2.g)
            && Mathf.Approximately(c1.b, c2.b)
            && Mathf.Approximately(c1.a, c2.a);
    }
}

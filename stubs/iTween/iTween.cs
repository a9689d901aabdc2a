// Stand-in for iTween: each running tween is an iTween component on its target, stepped by the player loop from start to end.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear, easeInCubic, easeOutCubic, easeInOutCubic, easeInOutSine, easeInOutCirc }
    public enum LoopType { loop, pingPong }

    string kind;
    Hashtable args;
    bool forChild, begun, finished, back;
    Func<object> readStart;
    Func<object, object> makeEnd;
    Action<object> write;
    object start, end;
    float length, elapsed;

    public static Hashtable Hash(params object[] pairs)
    {
        Hashtable h = new Hashtable();
        for (int i = 0; i + 1 < pairs.Length; i += 2) h[pairs[i]] = pairs[i + 1];
        return h;
    }

    public static void MoveTo(GameObject target, Vector3 position, float time) { MoveTo(target, Hash("position", position, "time", time)); }
    public static void MoveBy(GameObject target, Vector3 amount, float time) { MoveBy(target, Hash("amount", amount, "time", time)); }
    public static void ScaleTo(GameObject target, Vector3 scale, float time) { ScaleTo(target, Hash("scale", scale, "time", time)); }
    public static void ColorTo(GameObject target, Color color, float time) { ColorTo(target, Hash("color", color, "time", time)); }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Transform t = target.transform;
        bool local = args.Contains("islocal") && (bool)args["islocal"];
        Action<Vector3> place = p => { if (local) t.localPosition = p; else t.position = p; };
        if (!args.Contains("path"))
        {
            Add(target, "move", args, () => local ? t.localPosition : t.position, s => Pick(args, "position", (Vector3)s), v => place((Vector3)v));
            return;
        }
        // A path tween runs over the distance along its points, so "speed" is kept all the way.
        List<Vector3> points = new List<Vector3>();
        Add(target, "move", args, () =>
        {
            if (!args.Contains("movetopath") || (bool)args["movetopath"]) points.Add(local ? t.localPosition : t.position);
            foreach (Transform p in (Transform[])args["path"]) points.Add(local ? p.localPosition : p.position);
            return 0f;
        }, s => PathLength(points), v => place(PathPoint(points, (float)v)));
    }

    public static void MoveBy(GameObject target, Hashtable args)
    {
        Transform t = target.transform;
        bool world = args.Contains("space") && (Space)args["space"] == Space.World;
        Vector3 moved = Vector3.zero;
        Add(target, "move", args, () => Vector3.zero, s => Pick(args, "amount", Vector3.zero), v =>
        {
            if (world) t.position += (Vector3)v - moved;
            else t.Translate((Vector3)v - moved);
            moved = (Vector3)v;
        });
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Transform t = target.transform;
        Add(target, "scale", args, () => t.localScale, s => Pick(args, "scale", (Vector3)s), v => t.localScale = (Vector3)v);
    }

    // Each angle turns the short way round to its target.
    public static void RotateTo(GameObject target, Hashtable args)
    {
        Transform t = target.transform;
        Add(target, "rotate", args, () => t.rotation.eulerAngles, s =>
        {
            Vector3 a = (Vector3)s, d = Pick(args, "rotation", a) - a;
            return a + new Vector3(Wrap(d.x), Wrap(d.y), Wrap(d.z));
        }, v => t.rotation = Quaternion.Euler((Vector3)v));
    }

    // The amount is in whole turns.
    public static void RotateBy(GameObject target, Hashtable args)
    {
        Transform t = target.transform;
        Space space = args.Contains("space") ? (Space)args["space"] : Space.Self;
        Vector3 turned = Vector3.zero;
        Add(target, "rotate", args, () => Vector3.zero, s => Pick(args, "amount", Vector3.zero) * 360f, v =>
        {
            t.Rotate((Vector3)v - turned, space);
            turned = (Vector3)v;
        });
    }

    // The value goes to "onupdate" each frame, the end value included.
    public static void ValueTo(GameObject target, Hashtable args)
    {
        // Only numbers and Vector3 are tweened here. iTween's ValueTo also takes Color, Vector2
        // and Rect.
        iTween tween = Add(target, "value", args, () => args["from"] is Vector3 ? args["from"] : Num(args["from"]), s => s is Vector3 ? args["to"] : Num(args["to"]), null);
        tween.write = v => tween.Send("onupdate", v);
    }

    // The target and all its children fade; only the target's own tween sends "oncomplete".
    public static void ColorTo(GameObject target, Hashtable args)
    {
        // The "includechildren" key is not read here. iTween leaves the children alone when it is
        // false.
        Each(target, g =>
        {
            iTween tween = Add(g, "color", args, () => GetColor(g), s => args.Contains("color") ? args["color"] : s, v => SetColor(g, (Color)v));
            tween.forChild = g != target;
        });
    }

    // Time 0 sets the colour at once; otherwise the colour goes deltaTime/time of the way there.
    public static void ColorUpdate(GameObject target, Color color, float time)
    {
        Each(target, g => SetColor(g, time > 0f ? Color.Lerp(GetColor(g), color, Time.deltaTime / time) : color));
    }

    public static void Stop(GameObject target) { Stop(target, false); }

    public static void Stop(GameObject target, bool includechildren)
    {
        foreach (iTween tween in target.GetComponentsInChildren<iTween>(true))
            if (includechildren || tween.gameObject == target) tween.End();
    }

    // A newer tween of the same kind replaces the one running on the object.
    static iTween Add(GameObject target, string kind, Hashtable args, Func<object> readStart, Func<object, object> makeEnd, Action<object> write)
    {
        foreach (iTween old in target.GetComponentsInChildren<iTween>(true))
            if (old.gameObject == target && old.kind == kind) old.End();
        iTween tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.args = args;
        tween.readStart = readStart;
        tween.makeEnd = makeEnd;
        tween.write = write;
        return tween;
    }

    /// <summary>
    /// Keys such as "delay", "onstart" and "ignoretimescale" are not read in this stub, and only
    /// ValueTo sends "onupdate". iTween honours those keys and sends "onupdate" each frame for any
    /// tween.
    /// </summary>
    void Update()
    {
        if (finished) return;
        if (!begun)
        {
            begun = true;
            start = readStart();
            end = makeEnd(start);
            length = args.Contains("speed") ? Distance(start, end) / Num(args["speed"]) : args.Contains("time") ? Num(args["time"]) : 1f;
        }
        elapsed += Time.deltaTime;
        if (elapsed + 1e-4f < length)
        {
            float k = Ease(elapsed / length);
            write(Mix(start, end, back ? 1f - k : k));
            return;
        }
        if (!args.Contains("looptype"))
        {
            write(end);
            End();
            Send("oncomplete", args["oncompleteparams"]);
            return;
        }
        elapsed = 0f;
        if ((LoopType)args["looptype"] == LoopType.pingPong) back = !back;
        write(back ? end : start);
    }

    void End()
    {
        finished = true;
        Destroy(this);
    }

    void Send(string key, object value)
    {
        if (forChild || !args.Contains(key)) return;
        GameObject to = args.Contains(key + "target") ? (GameObject)args[key + "target"] : gameObject;
        if (to != null) to.SendMessage((string)args[key], value);
    }

    float Ease(float k)
    {
        // Without "easetype" this stub eases out cubically. iTween's default is easeOutExpo.
        switch (args.Contains("easetype") ? (EaseType)args["easetype"] : EaseType.easeOutCubic)
        {
            case EaseType.easeInCubic: return k * k * k;
            case EaseType.easeOutCubic: return 1f - Cube(1f - k);
            case EaseType.easeInOutCubic: return k < 0.5f ? 4f * k * k * k : 1f - Cube(2f - 2f * k) / 2f;
            case EaseType.easeInOutSine: return (1f - MathF.Cos(MathF.PI * k)) / 2f;
            case EaseType.easeInOutCirc: return k < 0.5f ? (1f - MathF.Sqrt(1f - 4f * k * k)) / 2f : (1f + MathF.Sqrt(1f - (2f - 2f * k) * (2f - 2f * k))) / 2f;
            default: return k;
        }
    }

    static float Cube(float x) { return x * x * x; }

    static float Wrap(float degrees) { return ((degrees % 360f) + 540f) % 360f - 180f; }

    static float Num(object o) { return Convert.ToSingle(o); }

    static object Mix(object a, object b, float k)
    {
        if (a is float) return (float)a + ((float)b - (float)a) * k;
        if (a is Color) return Color.Lerp((Color)a, (Color)b, k);
        return Vector3.LerpUnclamped((Vector3)a, (Vector3)b, k);
    }

    static float Distance(object a, object b) { return a is float ? Math.Abs((float)b - (float)a) : Vector3.Distance((Vector3)a, (Vector3)b); }

    // The vector (or a Transform's position) under `key`, or the base with any of "x", "y", "z" given replaced.
    static Vector3 Pick(Hashtable args, string key, Vector3 v)
    {
        if (args.Contains(key)) return args[key] is Transform ? ((Transform)args[key]).position : (Vector3)args[key];
        if (args.Contains("x")) v.x = Num(args["x"]);
        if (args.Contains("y")) v.y = Num(args["y"]);
        if (args.Contains("z")) v.z = Num(args["z"]);
        return v;
    }

    static float PathLength(List<Vector3> points)
    {
        float sum = 0f;
        for (int i = 1; i < points.Count; i++) sum += Vector3.Distance(points[i - 1], points[i]);
        return sum;
    }

    static Vector3 PathPoint(List<Vector3> points, float along)
    {
        for (int i = 1; i < points.Count; i++)
        {
            float leg = Vector3.Distance(points[i - 1], points[i]);
            if (along <= leg && leg > 0f) return Vector3.LerpUnclamped(points[i - 1], points[i], along / leg);
            along -= leg;
        }
        return points[points.Count - 1];
    }

    static void Each(GameObject g, Action<GameObject> act)
    {
        act(g);
        for (int i = 0; i < g.transform.childCount; i++) Each(g.transform.GetChild(i).gameObject, act);
    }

    // The colour a tint acts on: a renderer's material colour, else a UI graphic's colour.
    static Color GetColor(GameObject g)
    {
        Renderer r = g.GetComponent<Renderer>();
        Graphic ui = g.GetComponent<Graphic>();
        return r != null ? r.material.color : ui != null ? ui.color : Color.white;
    }

    static void SetColor(GameObject g, Color c)
    {
        Renderer r = g.GetComponent<Renderer>();
        Graphic ui = g.GetComponent<Graphic>();
        if (r != null) r.material.color = c;
        else if (ui != null) ui.color = c;
    }
}

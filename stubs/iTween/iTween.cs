// Stand-in for iTween: each tween is a component on its target, run by the player loop over its time or speed; it sets the end value, then sends "oncomplete".
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear, easeInCubic, easeOutCubic, easeInOutCubic, easeInOutSine, easeInOutCirc, easeOutExpo }
    public enum LoopType { none, loop, pingPong }

    static readonly List<iTween> tweens = new List<iTween>();

    public string type, method;
    public Hashtable tweenArguments;
    public bool isRunning;
    bool reverse, disposed, isLocal;
    float time, runningTime, percentage;
    EaseType easeType;
    LoopType loopType;
    Space space;
    Vector3[] vector3s = new Vector3[4];
    Vector3[] path;
    Color[] colors = new Color[2];
    float[] floats = new float[2];

    public static Hashtable Hash(params object[] args)
    {
        if (args.Length % 2 != 0)
        {
            Debug.LogError("Tween Error: Hash requires an even number of arguments!");
            return null;
        }
        Hashtable hash = new Hashtable(args.Length / 2);
        for (int i = 0; i < args.Length; i += 2) hash.Add(args[i], args[i + 1]);
        return hash;
    }

    public static void ColorTo(GameObject target, Color color, float time) { ColorTo(target, Hash("color", color, "time", time)); }

    public static void ColorTo(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        if (!args.Contains("includechildren") || (bool)args["includechildren"])
        {
            for (int i = 0; i < target.transform.childCount; i++)
            {
                Hashtable copy = (Hashtable)args.Clone();
                copy["ischild"] = true;
                ColorTo(target.transform.GetChild(i).gameObject, copy);
            }
        }
        if (!args.Contains("easetype")) args["easetype"] = EaseType.linear;
        Launch(target, args, "color", "to");
    }

    // Moves the colour one frame toward `color` by a smooth damp over 5% of `time`; time 0 sets it at once.
    public static void ColorUpdate(GameObject target, Color color, float time)
    {
        for (int i = 0; i < target.transform.childCount; i++) ColorUpdate(target.transform.GetChild(i).gameObject, color, time);
        Color c;
        if (!GetColor(target, out c)) return;
        if (time > 0f)
        {
            float smooth = time * 0.05f;
            color = new Color(SmoothDamp(c.r, color.r, smooth), SmoothDamp(c.g, color.g, smooth), SmoothDamp(c.b, color.b, smooth), SmoothDamp(c.a, color.a, smooth));
        }
        SetColor(target, color);
    }

    public static void MoveTo(GameObject target, Vector3 position, float time) { MoveTo(target, Hash("position", position, "time", time)); }
    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, CleanArgs(args), "move", "to"); }
    public static void MoveBy(GameObject target, Vector3 amount, float time) { MoveBy(target, Hash("amount", amount, "time", time)); }
    public static void MoveBy(GameObject target, Hashtable args) { Launch(target, CleanArgs(args), "move", "by"); }
    public static void ScaleTo(GameObject target, Vector3 scale, float time) { ScaleTo(target, Hash("scale", scale, "time", time)); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, CleanArgs(args), "scale", "to"); }
    public static void RotateTo(GameObject target, Hashtable args) { Launch(target, CleanArgs(args), "rotate", "to"); }
    public static void RotateBy(GameObject target, Hashtable args) { Launch(target, CleanArgs(args), "rotate", "by"); }
    public static void ValueTo(GameObject target, Hashtable args) { Launch(target, CleanArgs(args), "value", "to"); }

    public static void Stop(GameObject target)
    {
        tweens.RemoveAll(t => t == null);
        foreach (iTween item in tweens.ToArray()) if (item.gameObject == target) item.Dispose();
    }

    public static void Stop(GameObject target, bool includechildren)
    {
        Stop(target);
        if (!includechildren) return;
        for (int i = 0; i < target.transform.childCount; i++) Stop(target.transform.GetChild(i).gameObject, true);
    }

    static Hashtable CleanArgs(Hashtable args)
    {
        Hashtable clean = new Hashtable(args.Count);
        foreach (DictionaryEntry e in args)
            clean[e.Key] = e.Value is int ? (float)(int)e.Value : e.Value is double ? (float)(double)e.Value : e.Value;
        return clean;
    }

    static void Launch(GameObject target, Hashtable args, string type, string method)
    {
        tweens.RemoveAll(t => t == null);
        iTween tween = target.AddComponent<iTween>();
        tween.type = type;
        tween.method = method;
        tween.tweenArguments = args;
        tween.time = args.Contains("time") ? (float)args["time"] : 1f;
        tween.easeType = args.Contains("easetype") ? (EaseType)args["easetype"] : EaseType.easeOutExpo;
        tween.loopType = args.Contains("looptype") ? (LoopType)args["looptype"] : LoopType.none;
        tween.space = args.Contains("space") ? (Space)args["space"] : Space.Self;
        tween.isLocal = args.Contains("islocal") && (bool)args["islocal"];
        tweens.Add(tween);
    }

    void Start()
    {
        if (disposed) return;
        ConflictCheck();
        if (disposed) return;
        GenerateTargets();
        isRunning = true;
    }

    // A newer tween of the same kind replaces a running one, unless their arguments are the same.
    void ConflictCheck()
    {
        if (type == "value") return;
        foreach (iTween item in tweens.ToArray())
        {
            if (item == this || item.gameObject != gameObject || !item.isRunning || item.type != type || item.method != method) continue;
            bool same = item.tweenArguments.Count == tweenArguments.Count;
            foreach (DictionaryEntry e in tweenArguments)
                if (!item.tweenArguments.Contains(e.Key) || !Equals(item.tweenArguments[e.Key], e.Value)) same = false;
            if (same) { Dispose(); return; }
            item.Dispose();
        }
    }

    Vector3 Vector3Arg(string key, Vector3 current)
    {
        if (tweenArguments.Contains(key)) return tweenArguments[key] is Transform ? ((Transform)tweenArguments[key]).position : (Vector3)tweenArguments[key];
        if (tweenArguments.Contains("x")) current.x = (float)tweenArguments["x"];
        if (tweenArguments.Contains("y")) current.y = (float)tweenArguments["y"];
        if (tweenArguments.Contains("z")) current.z = (float)tweenArguments["z"];
        return current;
    }

    void GenerateTargets()
    {
        Transform t = transform;
        switch (type + method)
        {
            case "colorto":
                GetColor(gameObject, out colors[0]);
                colors[1] = tweenArguments.Contains("color") ? (Color)tweenArguments["color"] : colors[0];
                break;
            case "moveto":
                vector3s[0] = isLocal ? t.localPosition : t.position;
                if (tweenArguments.Contains("path"))
                {
                    List<Vector3> points = new List<Vector3>();
                    if (!tweenArguments.Contains("movetopath") || (bool)tweenArguments["movetopath"]) points.Add(vector3s[0]);
                    foreach (Transform p in (Transform[])tweenArguments["path"]) points.Add(isLocal ? p.localPosition : p.position);
                    path = points.ToArray();
                    float length = 0f;
                    for (int i = 1; i < path.Length; i++) length += Vector3.Distance(path[i - 1], path[i]);
                    SetTimeBySpeed(length);
                }
                else
                {
                    vector3s[1] = Vector3Arg("position", vector3s[0]);
                    SetTimeBySpeed(Vector3.Distance(vector3s[0], vector3s[1]));
                }
                break;
            case "moveby":
                vector3s[1] = Vector3Arg("amount", Vector3.zero);
                SetTimeBySpeed(vector3s[1].magnitude);
                break;
            case "scaleto":
                vector3s[0] = t.localScale;
                vector3s[1] = Vector3Arg("scale", vector3s[0]);
                SetTimeBySpeed(Vector3.Distance(vector3s[0], vector3s[1]));
                break;
            case "rotateto":
                vector3s[0] = isLocal ? t.localRotation.eulerAngles : t.rotation.eulerAngles;
                Vector3 to = Vector3Arg("rotation", vector3s[0]);
                vector3s[1] = new Vector3(Clerp(vector3s[0].x, to.x, 1), Clerp(vector3s[0].y, to.y, 1), Clerp(vector3s[0].z, to.z, 1));
                break;
            case "rotateby":
                vector3s[1] = Vector3Arg("amount", Vector3.zero) * 360f;
                break;
            case "valueto":
                if (tweenArguments["from"] is Vector3) { vector3s[0] = (Vector3)tweenArguments["from"]; vector3s[1] = (Vector3)tweenArguments["to"]; }
                else { floats[0] = (float)tweenArguments["from"]; floats[1] = (float)tweenArguments["to"]; }
                break;
        }
    }

    void SetTimeBySpeed(float distance)
    {
        if (tweenArguments.Contains("speed")) time = Math.Abs(distance) / (float)tweenArguments["speed"];
    }

    void Update()
    {
        if (!isRunning || disposed) return;
        if (reverse ? percentage > 0f : percentage < 1f) TweenUpdate();
        else TweenComplete();
    }

    void TweenUpdate()
    {
        object value = Apply();
        CallBack("onupdate", type == "value" ? value : tweenArguments["onupdateparams"]);
        runningTime += Time.deltaTime;
        float p = time > 0f ? runningTime / time : 1f;
        percentage = reverse ? 1f - p : p;
    }

    void TweenComplete()
    {
        isRunning = false;
        percentage = percentage > 0.5f ? 1f : 0f;
        object value = Apply();
        if (type == "value") CallBack("onupdate", value);
        if (loopType == LoopType.none) Dispose();
        else
        {
            if (loopType == LoopType.loop) { percentage = 0f; Apply(); }
            else reverse = !reverse;
            runningTime = 0f;
            isRunning = true;
        }
        CallBack("oncomplete", tweenArguments["oncompleteparams"]);
    }

    object Apply()
    {
        Transform t = transform;
        float p = percentage;
        switch (type + method)
        {
            case "colorto":
                SetColor(gameObject, new Color(Ease(colors[0].r, colors[1].r, p), Ease(colors[0].g, colors[1].g, p), Ease(colors[0].b, colors[1].b, p), Ease(colors[0].a, colors[1].a, p)));
                break;
            case "moveto":
                Vector3 pos = path != null ? PathPoint(Math.Clamp(Ease(0f, 1f, p), 0f, 1f)) : Ease(vector3s[0], vector3s[1], p);
                if (isLocal) t.localPosition = pos;
                else t.position = pos;
                break;
            case "moveby":
                vector3s[2] = Ease(Vector3.zero, vector3s[1], p);
                Vector3 delta = vector3s[2] - vector3s[3];
                t.position += space == Space.World ? delta : t.rotation * delta;
                vector3s[3] = vector3s[2];
                break;
            case "scaleto":
                t.localScale = Ease(vector3s[0], vector3s[1], p);
                break;
            case "rotateto":
                Quaternion rot = Quaternion.Euler(Ease(vector3s[0], vector3s[1], p));
                if (isLocal) t.localRotation = rot;
                else t.rotation = rot;
                break;
            case "rotateby":
                vector3s[2] = Ease(Vector3.zero, vector3s[1], p);
                t.Rotate(vector3s[2] - vector3s[3], space);
                vector3s[3] = vector3s[2];
                break;
            case "valueto":
                if (tweenArguments["from"] is Vector3) return Ease(vector3s[0], vector3s[1], p);
                return Ease(floats[0], floats[1], p);
        }
        return null;
    }

    Vector3 PathPoint(float u)
    {
        if (path.Length == 1) return path[0];
        float f = u * (path.Length - 1);
        int i = Math.Min((int)f, path.Length - 2);
        return Vector3.LerpUnclamped(path[i], path[i + 1], f - i);
    }

    void CallBack(string callbackType, object param)
    {
        if (!tweenArguments.Contains(callbackType) || tweenArguments.Contains("ischild")) return;
        GameObject target = tweenArguments.Contains(callbackType + "target") ? (GameObject)tweenArguments[callbackType + "target"] : gameObject;
        if (target != null) target.SendMessage((string)tweenArguments[callbackType], param);
    }

    void Dispose()
    {
        disposed = true;
        isRunning = false;
        tweens.Remove(this);
        Destroy(this);
    }

    // The colour iTween tints: a renderer's material colour, or a UI graphic's colour.
    static bool GetColor(GameObject target, out Color color)
    {
        Renderer r = target.GetComponent<Renderer>();
        Graphic g = target.GetComponent<Graphic>();
        color = r != null ? r.material.color : g != null ? g.color : Color.white;
        return r != null || g != null;
    }

    static void SetColor(GameObject target, Color color)
    {
        Renderer r = target.GetComponent<Renderer>();
        Graphic g = target.GetComponent<Graphic>();
        if (r != null) r.material.color = color;
        else if (g != null) g.color = color;
    }

    static float SmoothDamp(float current, float target, float smoothTime)
    {
        smoothTime = Math.Max(0.0001f, smoothTime);
        float omega = 2f / smoothTime, x = omega * Time.deltaTime;
        float exp = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
        float change = current - target;
        float output = target + (change + omega * change * Time.deltaTime) * exp;
        if (target - current > 0f == output > target) output = target;
        return output;
    }

    static float Clerp(float start, float end, float value)
    {
        if (end - start < -180f) return start + (360f - start + end) * value;
        if (end - start > 180f) return start - (360f - end + start) * value;
        return start + (end - start) * value;
    }

    Vector3 Ease(Vector3 a, Vector3 b, float p) { return new Vector3(Ease(a.x, b.x, p), Ease(a.y, b.y, p), Ease(a.z, b.z, p)); }

    // The end points are exact; in between, the tween's easing curve.
    float Ease(float start, float end, float v)
    {
        if (v == 0f || v == 1f) return v == 0f ? start : end;
        end -= start;
        switch (easeType)
        {
            case EaseType.easeInCubic: return end * v * v * v + start;
            case EaseType.easeOutCubic: v--; return end * (v * v * v + 1) + start;
            case EaseType.easeInOutCubic:
                v /= 0.5f;
                if (v < 1) return end / 2 * v * v * v + start;
                v -= 2; return end / 2 * (v * v * v + 2) + start;
            case EaseType.easeInOutSine: return -end / 2 * (MathF.Cos(MathF.PI * v) - 1) + start;
            case EaseType.easeInOutCirc:
                v /= 0.5f;
                if (v < 1) return -end / 2 * (MathF.Sqrt(1 - v * v) - 1) + start;
                v -= 2; return end / 2 * (MathF.Sqrt(1 - v * v) + 1) + start;
            case EaseType.easeOutExpo: return end * (-MathF.Pow(2, -10 * v) + 1) + start;
            default: return start + end * Math.Clamp(v, 0f, 1f);
        }
    }
}

// Stand-in for the iTween tweening library (iTween for Unity, Pixelplacement): a working
// replacement. Each tween is an iTween component added to the tweened GameObject; its Update changes
// the value over the engine's time (scaled, or unscaled with "ignoretimescale") and calls the named
// "onstart"/"onupdate"/"oncomplete" methods through GameObject.SendMessage, then the component
// removes itself. Only the calls, keys and ease types that the game uses are written.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeInQuad, easeOutQuad, easeInCubic, easeOutCubic, easeInSine, easeOutSine, easeInOutSine,
        easeOutExpo, easeInOutExpo, easeInBack, easeOutBack, easeOutBounce, linear, spring, punch
    }

    public enum LoopType { none, loop, pingPong }

    // The arguments of every running tween (iTween keeps them in this public list).
    public static List<Hashtable> tweens = new List<Hashtable>();

    static iTween() { UnityEngine.StandIn.Engine.OnReset += () => tweens.Clear(); }

    public float time;

    private Hashtable args;
    private string type, method, tweenName;
    private float delayLeft, delay, runningTime, percentage;
    private EaseType easeType;
    private LoopType loopType;
    private bool useRealTime, isLocal, isRect, reverse, begun, running, disposed;
    private Vector3 fromV, toV, lastV;
    private float[] fromF, toF;
    private Type valueType;
    private List<Func<Color>> colorGetters;
    private List<Action<Color>> colorSetters;
    private Color[] fromC;
    private Color toC;

    // ---- argument tables ----

    public static Hashtable Hash(params object[] args)
    {
        if (args.Length % 2 != 0)
        {
            Debug.LogError("Tween Error: Hash requires an even number of arguments!");
            return null;
        }
        Hashtable table = new Hashtable(args.Length / 2);
        for (int i = 0; i < args.Length; i += 2) table.Add(args[i], args[i + 1]);
        return table;
    }

    // Keys become lower case and whole or double numbers become floats, as iTween does.
    private static Hashtable CleanArgs(Hashtable args)
    {
        Hashtable clean = new Hashtable(args.Count);
        foreach (DictionaryEntry entry in args)
        {
            object value = entry.Value;
            if (value is int || value is double || value is long) value = Convert.ToSingle(value);
            clean[entry.Key.ToString().ToLowerInvariant()] = value;
        }
        return clean;
    }

    private static float GetFloat(Hashtable args, string key, float defaultValue)
    {
        return args.Contains(key) && args[key] != null ? Convert.ToSingle(args[key]) : defaultValue;
    }

    private static bool GetBool(Hashtable args, string key, bool defaultValue)
    {
        return args.Contains(key) && args[key] is bool b ? b : defaultValue;
    }

    private static T GetEnum<T>(Hashtable args, string key, T defaultValue) where T : struct
    {
        if (!args.Contains(key)) return defaultValue;
        object value = args[key];
        if (value is T t) return t;
        if (value is string s && Enum.TryParse(s.Trim(), true, out T parsed)) return parsed;
        return defaultValue;
    }

    // A vector from a Vector3 (or Transform) under vectorKey, else the "x"/"y"/"z" keys applied to
    // the current value.
    private static Vector3 GetVector(Hashtable args, string vectorKey, Vector3 current, Func<Transform, Vector3> fromTransform)
    {
        if (args.Contains(vectorKey))
        {
            object value = args[vectorKey];
            if (value is Vector3 v3) return v3;
            if (value is Vector2 v2) return new Vector3(v2.x, v2.y, current.z);
            if (value is Transform t) return fromTransform(t);
        }
        if (args.Contains("x")) current.x = GetFloat(args, "x", current.x);
        if (args.Contains("y")) current.y = GetFloat(args, "y", current.y);
        if (args.Contains("z")) current.z = GetFloat(args, "z", current.z);
        return current;
    }

    // ---- position helpers ("isrect" moves a RectTransform's anchoredPosition) ----

    private static Vector3 GetPosition(Transform t, bool local, bool rect)
    {
        if (rect && t is RectTransform rt) return new Vector3(rt.anchoredPosition.x, rt.anchoredPosition.y, 0f);
        return local ? t.localPosition : t.position;
    }

    private static void SetPosition(Transform t, bool local, bool rect, Vector3 value)
    {
        if (rect && t is RectTransform rt) rt.anchoredPosition = new Vector2(value.x, value.y);
        else if (local) t.localPosition = value;
        else t.position = value;
    }

    // ---- colour targets: UI Graphic, Renderer material (the engine stand-in has no Light) ----

    private static void ColorTargets(GameObject target, List<Func<Color>> getters, List<Action<Color>> setters)
    {
        Graphic graphic = target.GetComponent<Graphic>();
        if (graphic) { getters.Add(() => graphic.color); setters.Add(c => graphic.color = c); }
        Renderer renderer = target.GetComponent<Renderer>();
        // Only renderer.material is read and set here; iTween's own colour tweens go through every
        // entry of renderer.materials.
        if (renderer) { getters.Add(() => renderer.material.color); setters.Add(c => renderer.material.color = c); }
    }

    private static Color GetColor(Hashtable args, Color current)
    {
        if (args.Contains("color") && args["color"] is Color c) current = c;
        else current.a = GetFloat(args, "a", current.a);
        if (args.Contains("amount")) current.a = GetFloat(args, "amount", current.a);
        else if (args.Contains("alpha")) current.a = GetFloat(args, "alpha", current.a);
        return current;
    }

    // ---- the tween calls ----

    public static void ValueTo(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        if (!args.Contains("onupdate") || !args.Contains("from") || !args.Contains("to"))
        {
            Debug.LogError("iTween Error: ValueTo() requires an 'onupdate' callback function and a 'from' and 'to' property.");
            return;
        }
        object from = args["from"];
        if (!(from is float || from is Vector2 || from is Vector3 || from is Color || from is Rect))
        {
            Debug.LogError("iTween Error: ValueTo() only works with interpolating Vector3s, Vector2s, floats, ints, Rects and Colors!");
            return;
        }
        if (!args.Contains("easetype")) args["easetype"] = EaseType.linear;
        Launch(target, args, "value", "value");
    }

    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        MoveTo(target, Hash("position", position, "time", time));
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, CleanArgs(args), "move", "to");
    }

    public static void MoveFrom(GameObject target, Vector3 position, float time)
    {
        MoveFrom(target, Hash("position", position, "time", time));
    }

    public static void MoveFrom(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        bool local = GetBool(args, "islocal", false), rect = GetBool(args, "isrect", false);
        Vector3 original = GetPosition(target.transform, local, rect);
        Vector3 from = GetVector(args, "position", original, t => t.position);
        SetPosition(target.transform, local, rect, from);
        args.Remove("x"); args.Remove("y"); args.Remove("z");
        args["position"] = original;
        Launch(target, args, "move", "to");
    }

    public static void ScaleTo(GameObject target, Vector3 scale, float time)
    {
        ScaleTo(target, Hash("scale", scale, "time", time));
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Launch(target, CleanArgs(args), "scale", "to");
    }

    public static void ScaleFrom(GameObject target, Vector3 scale, float time)
    {
        ScaleFrom(target, Hash("scale", scale, "time", time));
    }

    public static void ScaleFrom(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        Vector3 original = target.transform.localScale;
        target.transform.localScale = GetVector(args, "scale", original, t => t.localScale);
        args.Remove("x"); args.Remove("y"); args.Remove("z");
        args["scale"] = original;
        Launch(target, args, "scale", "to");
    }

    public static void RotateTo(GameObject target, Hashtable args)
    {
        Launch(target, CleanArgs(args), "rotate", "to");
    }

    public static void RotateAdd(GameObject target, Hashtable args)
    {
        Launch(target, CleanArgs(args), "rotate", "add");
    }

    // Unless "includechildren" is false, each child gets the same tween, marked "ischild" (it calls no callbacks).
    private static void TweenChildren(GameObject target, Hashtable args, Action<GameObject, Hashtable> tween)
    {
        if (!GetBool(args, "includechildren", true)) return;
        foreach (Transform child in target.transform)
        {
            Hashtable childArgs = (Hashtable)args.Clone();
            childArgs["ischild"] = true;
            tween(child.gameObject, childArgs);
        }
    }

    public static void ColorTo(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        TweenChildren(target, args, ColorTo);
        if (!args.Contains("easetype")) args["easetype"] = EaseType.linear;
        Launch(target, args, "color", "to");
    }

    public static void ColorFrom(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        TweenChildren(target, args, ColorFrom);
        if (!args.Contains("easetype")) args["easetype"] = EaseType.linear;
        var getters = new List<Func<Color>>();
        var setters = new List<Action<Color>>();
        ColorTargets(target, getters, setters);
        Color original = getters.Count > 0 ? getters[0]() : new Color();
        Color from = GetColor(args, original);
        foreach (Action<Color> set in setters) set(from);
        args.Remove("amount"); args.Remove("alpha");
        args["color"] = original;
        Launch(target, args, "color", "to");
    }

    public static void FadeFrom(GameObject target, float alpha, float time)
    {
        ColorFrom(target, Hash("alpha", alpha, "time", time));
    }

    public static void PunchScale(GameObject target, Vector3 amount, float time)
    {
        PunchScale(target, Hash("amount", amount, "time", time));
    }

    public static void PunchScale(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        args["easetype"] = EaseType.punch;
        Launch(target, args, "punch", "scale");
    }

    public static void PunchPosition(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        args["easetype"] = EaseType.punch;
        Launch(target, args, "punch", "position");
    }

    public static void ShakeScale(GameObject target, Hashtable args)
    {
        Launch(target, CleanArgs(args), "shake", "scale");
    }

    public static void Stop(GameObject target)
    {
        foreach (iTween item in target.GetComponents<iTween>()) item.Dispose();
    }

    public static void StopByName(GameObject target, string name)
    {
        foreach (iTween item in target.GetComponents<iTween>())
        {
            if (item.tweenName == name) item.Dispose();
        }
    }

    private static void Launch(GameObject target, Hashtable args, string type, string method)
    {
        if (!target) return;
        args["type"] = type;
        args["method"] = method;
        args["target"] = target;
        args["id"] = Guid.NewGuid().ToString();
        tweens.Insert(0, args);
        target.AddComponent<iTween>().Setup(args);
    }

    private void Setup(Hashtable tweenArgs)
    {
        args = tweenArgs;
        type = (string)args["type"];
        method = (string)args["method"];
        tweenName = args["name"] as string;
        time = GetFloat(args, "time", 1f);
        delay = delayLeft = GetFloat(args, "delay", 0f);
        easeType = GetEnum(args, "easetype", EaseType.easeOutExpo);
        loopType = GetEnum(args, "looptype", LoopType.none);
        useRealTime = GetBool(args, "ignoretimescale", false);
        isLocal = GetBool(args, "islocal", false);
        isRect = GetBool(args, "isrect", false);
    }

    // ---- running ----

    private void Update()
    {
        if (disposed || args == null) return;
        float dt = useRealTime ? Time.unscaledDeltaTime : Time.deltaTime;
        if (!running)
        {
            if (time > 0f && delayLeft > 0f)
            {
                delayLeft -= dt;
                if (delayLeft > 0f) return;
            }
            if (!begun)
            {
                Begin();
                if (disposed) return;
            }
            running = true;
            runningTime = 0f;
        }
        else
        {
            runningTime += dt;
        }

        if (time <= 0f) percentage = reverse ? 0f : 1f;
        else percentage = reverse ? 1f - runningTime / time : runningTime / time;

        if (reverse ? percentage <= 0f : percentage >= 1f)
        {
            Complete();
            return;
        }
        Apply();
        CallBack("onupdate");
    }

    private void Begin()
    {
        begun = true;
        CallBack("onstart");
        if (disposed) return;
        ConflictCheck();
        if (disposed) return;
        GenerateTargets();
    }

    // A new tween of the same kind stops the running one, or is dropped itself when identical.
    private void ConflictCheck()
    {
        if (type == "value") return;
        foreach (iTween item in GetComponents<iTween>())
        {
            if (item == this || item.disposed || !item.running || item.type != type || item.method != method) continue;
            if (SameArgs(item.args, args)) { Dispose(); return; }
            item.Dispose();
        }
    }

    private static bool SameArgs(Hashtable a, Hashtable b)
    {
        if (a.Count != b.Count) return false;
        foreach (DictionaryEntry entry in b)
        {
            if ((string)entry.Key == "id") continue;
            if (!a.Contains(entry.Key) || !Equals(a[entry.Key], entry.Value)) return false;
        }
        return true;
    }

    private void GenerateTargets()
    {
        Transform t = transform;
        switch (type)
        {
            case "move":
                fromV = GetPosition(t, isLocal, isRect);
                toV = GetVector(args, "position", fromV, x => x.position);
                break;
            case "scale":
                fromV = t.localScale;
                toV = GetVector(args, "scale", fromV, x => x.localScale);
                break;
            case "rotate":
                if (method == "add")
                {
                    fromV = lastV = Vector3.zero;
                    toV = GetVector(args, "amount", Vector3.zero, x => x.eulerAngles);
                }
                else
                {
                    fromV = isLocal ? t.localEulerAngles : t.eulerAngles;
                    toV = GetVector(args, "rotation", fromV, x => x.eulerAngles);
                    toV = new Vector3(Clerp(fromV.x, toV.x), Clerp(fromV.y, toV.y), Clerp(fromV.z, toV.z));
                }
                break;
            case "punch":
                fromV = method == "scale" ? t.localScale : t.localPosition;
                toV = GetVector(args, "amount", Vector3.zero, x => x.localScale);
                break;
            case "shake":
                fromV = t.localScale;
                toV = GetVector(args, "amount", Vector3.zero, x => x.localScale);
                break;
            case "color":
                colorGetters = new List<Func<Color>>();
                colorSetters = new List<Action<Color>>();
                ColorTargets(gameObject, colorGetters, colorSetters);
                fromC = new Color[colorGetters.Count];
                for (int i = 0; i < fromC.Length; i++) fromC[i] = colorGetters[i]();
                toC = GetColor(args, fromC.Length > 0 ? fromC[0] : new Color());
                break;
            case "value":
                valueType = args["from"].GetType();
                fromF = ToFloats(args["from"]);
                toF = ToFloats(args["to"]);
                break;
        }
    }

    // The end angle that lies on the short way round from start.
    private static float Clerp(float start, float end)
    {
        if (end - start < -180f) return end + 360f;
        if (end - start > 180f) return end - 360f;
        return end;
    }

    private static float[] ToFloats(object value)
    {
        switch (value)
        {
            case float f: return new[] { f };
            case Vector2 v2: return new[] { v2.x, v2.y };
            case Vector3 v3: return new[] { v3.x, v3.y, v3.z };
            case Color c: return new[] { c.r, c.g, c.b, c.a };
            case Rect r: return new[] { r.x, r.y, r.width, r.height };
        }
        return new[] { Convert.ToSingle(value) };
    }

    private object CurrentValue(float e)
    {
        float[] v = new float[fromF.Length];
        for (int i = 0; i < v.Length; i++) v[i] = fromF[i] + (toF[i] - fromF[i]) * e;
        if (valueType == typeof(Vector2)) return new Vector2(v[0], v[1]);
        if (valueType == typeof(Vector3)) return new Vector3(v[0], v[1], v[2]);
        if (valueType == typeof(Color)) return new Color(v[0], v[1], v[2], v[3]);
        if (valueType == typeof(Rect)) return new Rect(v[0], v[1], v[2], v[3]);
        return v[0];
    }

    private static Vector3 Lerp(Vector3 a, Vector3 b, float e)
    {
        return new Vector3(a.x + (b.x - a.x) * e, a.y + (b.y - a.y) * e, a.z + (b.z - a.z) * e);
    }

    private void Apply()
    {
        float e = percentage >= 1f ? 1f : percentage <= 0f ? 0f : Ease(easeType, percentage);
        Transform t = transform;
        switch (type)
        {
            case "move":
                SetPosition(t, isLocal, isRect, Lerp(fromV, toV, e));
                break;
            case "scale":
                t.localScale = Lerp(fromV, toV, e);
                break;
            case "rotate":
                if (method == "add")
                {
                    Vector3 current = Lerp(fromV, toV, e);
                    t.Rotate(current - lastV);
                    lastV = current;
                }
                else if (isLocal) t.localRotation = Quaternion.Euler(Lerp(fromV, toV, e));
                else t.rotation = Quaternion.Euler(Lerp(fromV, toV, e));
                break;
            case "punch":
                Vector3 offset = new Vector3(Punch(toV.x, percentage), Punch(toV.y, percentage), Punch(toV.z, percentage));
                if (method == "scale") t.localScale = fromV + offset;
                else t.localPosition = fromV + offset;
                break;
            case "shake":
                float d = 1f - Mathf.Clamp01(percentage);
                t.localScale = fromV + new Vector3(UnityEngine.Random.Range(-toV.x * d, toV.x * d),
                    UnityEngine.Random.Range(-toV.y * d, toV.y * d), UnityEngine.Random.Range(-toV.z * d, toV.z * d));
                break;
            case "color":
                for (int i = 0; i < colorSetters.Count; i++)
                {
                    Color a = fromC[i];
                    colorSetters[i](new Color(a.r + (toC.r - a.r) * e, a.g + (toC.g - a.g) * e, a.b + (toC.b - a.b) * e, a.a + (toC.a - a.a) * e));
                }
                break;
            case "value":
                args["onupdateparams"] = CurrentValue(e);
                break;
        }
    }

    private void Complete()
    {
        running = false;
        percentage = percentage > 0.5f ? 1f : 0f;
        Apply();
        if (type == "value") CallBack("onupdate");
        if (loopType == LoopType.none) Dispose();
        else
        {
            if (loopType == LoopType.loop) { percentage = 0f; Apply(); }
            else reverse = !reverse;
            delayLeft = delay;
        }
        CallBack("oncomplete");
    }

    private void CallBack(string callbackType)
    {
        if (!args.Contains(callbackType) || args.Contains("ischild")) return;
        string methodName = args[callbackType] as string;
        if (methodName == null)
        {
            Debug.LogError("iTween Error: Callback method references must be passed as a String!");
            Dispose();
            return;
        }
        GameObject target = args[callbackType + "target"] as GameObject;
        if (ReferenceEquals(target, null)) target = gameObject;
        if (!target) return;
        target.SendMessage(methodName, args[callbackType + "params"], SendMessageOptions.DontRequireReceiver);
    }

    private void Dispose()
    {
        if (disposed) return;
        disposed = true;
        running = false;
        tweens.Remove(args);
        Destroy(this);
    }

    private void OnDestroy()
    {
        disposed = true;
        tweens.Remove(args);
    }

    // ---- easing (normalised: 0 at the start, 1 at the end) ----

    private static float Ease(EaseType ease, float p)
    {
        const float s = 1.70158f;
        switch (ease)
        {
            case EaseType.easeInQuad: return p * p;
            case EaseType.easeOutQuad: return -p * (p - 2f);
            case EaseType.easeInCubic: return p * p * p;
            case EaseType.easeOutCubic: { float q = p - 1f; return q * q * q + 1f; }
            case EaseType.easeInSine: return 1f - Mathf.Cos(p * Mathf.PI / 2f);
            case EaseType.easeOutSine: return Mathf.Sin(p * Mathf.PI / 2f);
            case EaseType.easeInOutSine: return -0.5f * (Mathf.Cos(Mathf.PI * p) - 1f);
            case EaseType.easeOutExpo: return 1f - Mathf.Pow(2f, -10f * p);
            case EaseType.easeInOutExpo:
                p *= 2f;
                if (p < 1f) return 0.5f * Mathf.Pow(2f, 10f * (p - 1f));
                return 0.5f * (2f - Mathf.Pow(2f, -10f * (p - 1f)));
            case EaseType.easeInBack: return p * p * ((s + 1f) * p - s);
            case EaseType.easeOutBack: { float q = p - 1f; return q * q * ((s + 1f) * q + s) + 1f; }
            case EaseType.easeOutBounce:
                if (p < 1f / 2.75f) return 7.5625f * p * p;
                if (p < 2f / 2.75f) { p -= 1.5f / 2.75f; return 7.5625f * p * p + 0.75f; }
                if (p < 2.5f / 2.75f) { p -= 2.25f / 2.75f; return 7.5625f * p * p + 0.9375f; }
                p -= 2.625f / 2.75f; return 7.5625f * p * p + 0.984375f;
            case EaseType.spring:
                return (Mathf.Sin(p * Mathf.PI * (0.2f + 2.5f * p * p * p)) * Mathf.Pow(1f - p, 2.2f) + p) * (1f + 1.2f * (1f - p));
            default: return p;
        }
    }

    // iTween's punch curve: a decaying swing that is 0 at both ends.
    private static float Punch(float amplitude, float p)
    {
        if (amplitude == 0f || p <= 0f || p >= 1f) return 0f;
        const float period = 0.3f;
        return amplitude * Mathf.Pow(2f, -10f * p) * Mathf.Sin(p * (2f * Mathf.PI) / period);
    }
}

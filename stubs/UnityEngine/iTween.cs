// Stand-in for the iTween plug-in: each call adds a tween component to the target that, over the frames,
// changes the property it is asked to (MoveTo/MoveBy, ScaleTo, RotateBy, ValueTo with onupdate, PunchScale,
// ShakePosition), with delay, time, ignoretimescale, looptype and easetype (keys are case-blind), then calls
// oncomplete on oncompletetarget by SendMessage. Stop, Pause, Resume and Hash as the scripts call them.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeInQuart, easeOutQuart,
        easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint, easeInSine, easeOutSine, easeInOutSine, easeInExpo,
        easeOutExpo, easeInOutExpo, easeInCirc, easeOutCirc, easeInOutCirc, linear, spring, easeInBounce, easeOutBounce,
        easeInOutBounce, easeInBack, easeOutBack, easeInOutBack, easeInElastic, easeOutElastic, easeInOutElastic, punch
    }
    public enum LoopType { none, loop, pingPong }

    public string type;
    private Hashtable args;
    private float elapsed;
    private bool running, paused, reverse;
    private object from, to;
    private Vector3 origin;

    public static Hashtable Hash(params object[] args)
    {
        var h = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
        return h;
    }

    private static void Launch(GameObject target, Hashtable h, string type)
    {
        var lower = new Hashtable();
        foreach (DictionaryEntry e in h) lower[e.Key.ToString().ToLowerInvariant()] = e.Value;
        var tween = target.AddComponent<iTween>();
        tween.type = type;
        tween.args = lower;
    }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "moveto"); }
    public static void MoveTo(GameObject target, Vector3 position, float time) { MoveTo(target, Hash("position", position, "time", time)); }
    public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, "moveby"); }
    public static void MoveBy(GameObject target, Vector3 amount, float time) { MoveBy(target, Hash("amount", amount, "time", time)); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scaleto"); }
    public static void ScaleTo(GameObject target, Vector3 scale, float time) { ScaleTo(target, Hash("scale", scale, "time", time)); }
    public static void RotateBy(GameObject target, Hashtable args) { Launch(target, args, "rotateby"); }
    public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, "value"); }
    public static void PunchScale(GameObject target, Hashtable args) { Launch(target, args, "punchscale"); }
    public static void PunchScale(GameObject target, Vector3 amount, float time) { PunchScale(target, Hash("amount", amount, "time", time)); }
    public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, args, "shakeposition"); }
    public static void ShakePosition(GameObject target, Vector3 amount, float time) { ShakePosition(target, Hash("amount", amount, "time", time)); }

    public static void Stop(GameObject target) { foreach (iTween t in target.GetComponents<iTween>()) Destroy(t); }
    public static void Stop(GameObject target, string type)
    {
        foreach (iTween t in target.GetComponents<iTween>()) if (t.type.StartsWith(type.ToLowerInvariant()) || t.type.EndsWith(type.ToLowerInvariant())) Destroy(t);
    }
    public static void Pause(GameObject target) { foreach (iTween t in target.GetComponents<iTween>()) t.paused = true; }
    public static void Resume(GameObject target) { foreach (iTween t in target.GetComponents<iTween>()) t.paused = false; }

    private object Arg(string key, object def = null) { return args.ContainsKey(key) ? args[key] : def; }
    private float Float(string key, float def) { object v = Arg(key); return v == null ? def : Convert.ToSingle(v); }
    private bool IsLocal { get { return Convert.ToBoolean(Arg("islocal", false)); } }
    private Vector3 Position { get { return IsLocal ? transform.localPosition : transform.position; } set { if (IsLocal) transform.localPosition = value; else transform.position = value; } }

    private Vector3 WithAxes(Vector3 v, bool add)
    {
        foreach (var (key, i) in new[] { ("x", 0), ("y", 1), ("z", 2) })
        {
            if (!args.ContainsKey(key)) continue;
            float f = Convert.ToSingle(args[key]);
            if (i == 0) v.x = add ? v.x + f : f; else if (i == 1) v.y = add ? v.y + f : f; else v.z = add ? v.z + f : f;
        }
        return v;
    }

    private void Begin()
    {
        running = true;
        switch (type)
        {
            case "moveto":
                from = Position;
                object p = Arg("position");
                to = p is Transform tr ? (IsLocal ? tr.localPosition : tr.position) : p is Vector3 v ? v : WithAxes(Position, false);
                break;
            case "moveby":
                from = Position;
                to = Arg("amount") is Vector3 a ? Position + a : WithAxes(Position, true);
                break;
            case "scaleto":
                from = transform.localScale;
                to = Arg("scale") is Vector3 s ? s : Arg("scale") is Transform st ? st.localScale : WithAxes(transform.localScale, false);
                break;
            case "rotateby":
                from = transform.localEulerAngles;
                to = (Vector3)from + (Arg("amount") is Vector3 r ? r : WithAxes(Vector3.zero, true)) * 360f;
                break;
            case "value":
                from = Arg("from"); to = Arg("to");
                break;
            case "punchscale":
            case "shakeposition":
                origin = type == "punchscale" ? transform.localScale : Position;
                from = Arg("amount") is Vector3 am ? am : WithAxes(Vector3.zero, true);
                break;
        }
        Message("onstart", "onstarttarget", Arg("onstartparams"));
    }

    private object Lerp(object a, object b, float t)
    {
        switch (a)
        {
            case Vector3 v: return Vector3.LerpUnclamped(v, (Vector3)b, t);
            case Vector2 v2: return (Vector2)Vector3.LerpUnclamped(v2, (Vector2)b, t);
            case Color c: Color d = (Color)b; return new Color(c.r + (d.r - c.r) * t, c.g + (d.g - c.g) * t, c.b + (d.b - c.b) * t, c.a + (d.a - c.a) * t);
            case Rect r: Rect q = (Rect)b; return new Rect(r.x + (q.x - r.x) * t, r.y + (q.y - r.y) * t, r.width + (q.width - r.width) * t, r.height + (q.height - r.height) * t);
            default: float fa = Convert.ToSingle(a), fb = Convert.ToSingle(b); return fa + (fb - fa) * t;
        }
    }

    private void Apply(float t)
    {
        float e = Ease(EaseOf(Arg("easetype")), t);
        object a = reverse ? to : from, b = reverse ? from : to;
        switch (type)
        {
            case "moveto": case "moveby": Position = (Vector3)Lerp(a, b, e); break;
            case "scaleto": transform.localScale = (Vector3)Lerp(a, b, e); break;
            case "rotateby": transform.localEulerAngles = (Vector3)Lerp(a, b, e); break;
            case "value": Message("onupdate", "onupdatetarget", Lerp(a, b, e)); break;
            case "punchscale":
                float decay = (1f - t) * Mathf.Sin(t * Mathf.PI * 6f);
                transform.localScale = t >= 1f ? origin : origin + (Vector3)from * decay;
                break;
            case "shakeposition":
                Vector3 amount = (Vector3)from * (1f - t);
                Position = t >= 1f ? origin : origin + new Vector3(UnityEngine.Random.Range(-amount.x, amount.x), UnityEngine.Random.Range(-amount.y, amount.y), UnityEngine.Random.Range(-amount.z, amount.z));
                break;
        }
    }

    private void Message(string key, string targetKey, object value)
    {
        object callback = Arg(key);
        if (callback == null) return;
        GameObject target = Arg(targetKey) as GameObject ?? gameObject;
        if (callback is string name) target.SendMessage(name, value, SendMessageOptions.DontRequireReceiver);
        else if (callback is Action<object> act) act(value);
    }

    void Update()
    {
        if (paused) return;
        bool ignore = Convert.ToBoolean(Arg("ignoretimescale", false));
        elapsed += ignore ? Time.unscaledDeltaTime : Time.deltaTime;
        float delay = Float("delay", 0f);
        if (elapsed < delay) return;
        if (!running) Begin();
        float time = Float("time", Arg("speed") != null ? 1f : 1f);
        float t = time <= 0f ? 1f : Mathf.Clamp01((elapsed - delay) / time);
        Apply(t);
        if (t < 1f) return;
        LoopType loop = LoopOf(Arg("looptype"));
        if (loop == LoopType.none)
        {
            Destroy(this);
            Message("oncomplete", "oncompletetarget", Arg("oncompleteparams"));
            return;
        }
        elapsed = delay;
        if (loop == LoopType.pingPong) reverse = !reverse;
    }

    private static LoopType LoopOf(object v) { return v is LoopType l ? l : v is string s && Enum.TryParse(s, true, out LoopType p) ? p : LoopType.none; }
    private static EaseType EaseOf(object v) { return v is EaseType l ? l : v is string s && Enum.TryParse(s, true, out EaseType p) ? p : EaseType.easeOutExpo; }

    // The usual easing curves over t in [0, 1].
    private static float Ease(EaseType e, float t)
    {
        string n = e.ToString();
        Func<float, float> curve;
        if (n.EndsWith("Quad")) curve = x => x * x;
        else if (n.EndsWith("Cubic")) curve = x => x * x * x;
        else if (n.EndsWith("Quart")) curve = x => x * x * x * x;
        else if (n.EndsWith("Quint")) curve = x => x * x * x * x * x;
        else if (n.EndsWith("Sine")) curve = x => 1f - Mathf.Cos(x * Mathf.PI / 2f);
        else if (n.EndsWith("Expo")) curve = x => x <= 0f ? 0f : Mathf.Pow(2f, 10f * (x - 1f));
        else if (n.EndsWith("Circ")) curve = x => 1f - Mathf.Sqrt(1f - x * x);
        else if (n.EndsWith("Back")) curve = x => x * x * (2.70158f * x - 1.70158f);
        else if (n.EndsWith("Bounce")) curve = x => 1f - Bounce(1f - x);
        else if (n.EndsWith("Elastic")) curve = x => x <= 0f || x >= 1f ? x : -Mathf.Pow(2f, 10f * (x - 1f)) * Mathf.Sin((x - 1.075f) * 2f * Mathf.PI / 0.3f);
        else if (e == EaseType.spring) return Mathf.Sin(t * Mathf.PI * (0.2f + 2.5f * t * t * t)) * Mathf.Pow(1f - t, 2.2f) + t;
        else return t;
        if (n.StartsWith("easeInOut")) return t < 0.5f ? curve(t * 2f) / 2f : 1f - curve((1f - t) * 2f) / 2f;
        if (n.StartsWith("easeOut")) return 1f - curve(1f - t);
        return curve(t);
    }

    private static float Bounce(float x)
    {
        if (x < 1f / 2.75f) return 7.5625f * x * x;
        if (x < 2f / 2.75f) { x -= 1.5f / 2.75f; return 7.5625f * x * x + 0.75f; }
        if (x < 2.5f / 2.75f) { x -= 2.25f / 2.75f; return 7.5625f * x * x + 0.9375f; }
        x -= 2.625f / 2.75f; return 7.5625f * x * x + 0.984375f;
    }
}

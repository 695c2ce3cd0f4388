// Stands in for iTween (the tweening library): a component on the tweened object while the tween runs, linear on the frame clock.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    Hashtable args;
    string type;
    Vector3[] points;
    float time, delay, elapsed;
    bool running;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable h = new Hashtable();
        // An odd count silently drops the last key here, while iTween logs an error and returns
        // null.
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
        return h;
    }

    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scale", false); }
    public static void ScaleFrom(GameObject target, Hashtable args) { Launch(target, args, "scale", true); }
    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move", false); }
    public static void MoveFrom(GameObject target, Hashtable args) { Launch(target, args, "move", true); }
    public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, "rotate", false); }
    public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, args, "shake", false); }

    // One frame's step toward x, y, z (those given), covering a frame's share of "time".
    public static void MoveUpdate(GameObject target, Hashtable args)
    {
        Hashtable h = Lower(args);
        Vector3 p = target.transform.position;
        Vector3 to = new Vector3(Num(h, "x", p.x), Num(h, "y", p.y), Num(h, "z", p.z));
        // A straight Lerp step each frame, while iTween eases each axis toward the target with
        // Mathf.SmoothDamp.
        target.transform.position = Vector3.Lerp(p, to, Time.deltaTime / Num(h, "time", 1f));
    }

    static Hashtable Lower(Hashtable args)
    {
        Hashtable h = new Hashtable();
        foreach (DictionaryEntry e in args) h[e.Key.ToString().ToLowerInvariant()] = e.Value;
        return h;
    }

    static float Num(Hashtable h, string key, float value) { return h.ContainsKey(key) ? Convert.ToSingle(h[key]) : value; }

    static void Launch(GameObject target, Hashtable args, string type, bool from)
    {
        iTween t = target.AddComponent<iTween>();
        t.args = Lower(args);
        t.type = type;
        t.time = Num(t.args, "time", 1f);
        t.delay = Num(t.args, "delay", 0f);
        if (from)
        {
            t.points = new[] { t.Goal(), t.Get() };
            t.Set(t.points[0]);
        }
    }

    Vector3 Goal()
    {
        // Only these keys are read, so a tween given by x, y or z alone, which iTween accepts,
        // throws here.
        object v = args[type == "scale" ? "scale" : type == "rotate" ? "rotation" : type == "shake" ? "amount" : "position"];
        return v is Transform ? ((Transform)v).position : (Vector3)v;
    }

    Vector3 Get()
    {
        if (type == "scale") return transform.localScale;
        // Local angles are read and written, while iTween rotates world angles unless islocal is
        // set.
        if (type == "rotate") return transform.localRotation.eulerAngles;
        return transform.position;
    }

    void Set(Vector3 v)
    {
        if (type == "scale") transform.localScale = v;
        else if (type == "rotate") transform.localRotation = Quaternion.Euler(v);
        else transform.position = v;
    }

    // After the delay: a newer tween of the same kind replaces a running one; "To" tweens start from the current value.
    void Begin()
    {
        running = true;
        foreach (Component c in gameObject.components.ToArray())
            if (c is iTween o && o != this && o.running && o.type == type) Destroy(o);
        if (points != null) return;
        Vector3 now = Get();
        Vector3[] path = args["path"] as Vector3[];
        if (type == "move" && path != null)
        {
            points = new Vector3[path.Length + 1];
            points[0] = now;
            path.CopyTo(points, 1);
        }
        else points = type == "shake" ? new[] { now } : new[] { now, Goal() };
    }

    void Update()
    {
        if (args == null) { Destroy(this); return; }    // a copy made by Instantiate while the original ran
        elapsed += Time.deltaTime;
        if (elapsed < delay) return;
        if (!running) Begin();
        float t = time > 0 ? Mathf.Clamp01((elapsed - delay) / time) : 1f;
        if (type != "shake") Set(At(t));
        else if (t < 1) Set(points[0] + Vector3.Scale(Goal(), new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f))) * (1 - t));
        else Set(points[0]);
        if (t < 1) return;
        Destroy(this);
        if (args.ContainsKey("oncomplete"))
            (args["oncompletetarget"] as GameObject ?? gameObject).SendMessage((string)args["oncomplete"], args["oncompleteparams"]);
    }

    // Along the points, straight from one to the next.
    Vector3 At(float t)
    {
        int n = points.Length - 1;
        float f = t * n;
        int i = Math.Min((int)f, n - 1);
        return Vector3.Lerp(points[i], points[i + 1], f - i);
    }
}

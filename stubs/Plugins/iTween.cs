// Replacement for the iTween plug-in, with the members that the app's scripts call. A tween is a component
// on the moved object, updated by the frame loop, linear in time.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear }
    public enum LoopType { none, loop }

    Hashtable args;
    bool rotate;
    Vector3 from;
    float elapsed;

    public static Hashtable Hash(params object[] args)
    {
        var hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i]] = args[i + 1];
        return hash;
    }

    public static void MoveTo(GameObject target, Hashtable args) => Launch(target, args, false);

    public static void RotateTo(GameObject target, Hashtable args) => Launch(target, args, true);

    public static void Stop(GameObject target)
    {
        iTween tween;
        while ((tween = target.GetComponent<iTween>()) != null) Destroy(tween);
    }

    static void Launch(GameObject target, Hashtable args, bool rotate)
    {
        var tween = target.AddComponent<iTween>();
        tween.args = args;
        tween.rotate = rotate;
        var q = target.transform.rotation;
        // Moves run in localPosition, where iTween's MoveTo works in world space unless islocal is
        // set. A rotation keeps only the z angle, dropping x and y, where RotateTo turns all three
        // axes.
        tween.from = rotate ? new Vector3(0, 0, (float)(2 * System.Math.Atan2(q.z, q.w) * 180 / System.Math.PI))
            : target.transform.localPosition;
    }

    float Arg(string key, float start) => args.ContainsKey(key) ? System.Convert.ToSingle(args[key]) : start;

    void Update()
    {
        float time = Arg("time", 1);
        elapsed += Time.deltaTime;
        float t = time > 0 ? System.Math.Min(1, elapsed / time) : 1;
        if (rotate)
            transform.rotation = Quaternion.Euler(0, 0, from.z + (Arg("z", from.z) - from.z) * t);
        else
            transform.localPosition = new Vector3(from.x + (Arg("x", from.x) - from.x) * t,
                from.y + (Arg("y", from.y) - from.y) * t, from.z + (Arg("z", from.z) - from.z) * t);
        if (t < 1) return;
        if (args["loopType"] is LoopType loop && loop == LoopType.loop)
        {
            elapsed = 0;
            return;
        }
        Destroy(this);
        if (args["oncomplete"] is string method)
        {
            var target = args["oncompletetarget"] as GameObject ?? gameObject;
            foreach (var b in target.GetComponents<MonoBehaviour>()) Engine.SendMessage(b, method);
        }
    }
}

// Stand-in for the iTween tweening library: iTween.Hash, MoveTo, ScaleTo, Stop, PutOnPath and
// PointOnPath as src calls them. MoveTo and ScaleTo really run over time, in an iTween component
// on the target advanced by Time.deltaTime, and send "oncomplete" to "oncompletetarget" at the end.
// The motion is linear whatever "easetype" says.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { easeInOutSine }

    public enum CCJHFPFJICJ { CEKOPFNMDNK }

    Vector3[] path;
    Vector3 fromScale;
    Vector3 toScale;
    bool scaling;
    float time;
    float passed;
    GameObject completeTarget;
    string completeMessage;

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
            table[args[i]] = args[i + 1];
        return table;
    }

    /// <summary>Moves along "path" (world positions) over "time" seconds.</summary>
    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, args).path = (Vector3[])args["path"];
    }

    /// <summary>Scales the local scale to "scale" over "time" seconds.</summary>
    public static void ScaleTo(GameObject target, Hashtable args)
    {
        iTween tween = Launch(target, args);
        tween.scaling = true;
        tween.fromScale = target.transform.localScale;
        tween.toScale = (Vector3)args["scale"];
    }

    static iTween Launch(GameObject target, Hashtable args)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.time = args.ContainsKey("time") ? System.Convert.ToSingle(args["time"]) : 1f;
        tween.completeTarget = args["oncompletetarget"] as GameObject ?? target;
        tween.completeMessage = args["oncomplete"] as string;
        return tween;
    }

    /// <summary>Stops and removes every iTween on the object.</summary>
    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
            Destroy(tween);
    }

    /// <summary>Puts the object's world position at the given fraction along the path.</summary>
    public static void PutOnPath(GameObject target, Vector3[] path, float percent)
    {
        target.transform.position = PointOnPath(path, percent);
    }

    /// <summary>The point at the given fraction (0 to 1) along a smooth curve through the points.</summary>
    public static Vector3 PointOnPath(Vector3[] path, float percent)
    {
        if (path.Length == 1) return path[0];
        int sections = path.Length - 1;
        float at = Mathf.Clamp01(percent) * sections;
        int i = Mathf.Min(Mathf.FloorToInt(at), sections - 1);
        float u = at - i;
        Vector3 p0 = path[Mathf.Max(i - 1, 0)], p1 = path[i], p2 = path[i + 1], p3 = path[Mathf.Min(i + 2, sections)];
        // Catmull-Rom segment from p1 to p2.
        return 0.5f * ((2f * p1) + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (u * u)
            + (3f * p1 - p0 - 3f * p2 + p3) * (u * u * u));
    }

    void Update()
    {
        if (path == null && !scaling) return;
        passed += Time.deltaTime;
        float t = time > 0f ? Mathf.Clamp01(passed / time) : 1f;
        if (scaling)
            transform.localScale = Vector3.Lerp(fromScale, toScale, t);
        else
            transform.position = PointOnPath(path, t);
        if (t < 1f) return;
        Destroy(this);
        if (completeMessage != null && completeTarget != null)
            completeTarget.SendMessage(completeMessage);
    }
}

/// <summary>A named path of nodes set in a scene; GetPath finds it by name among the active ones.</summary>
public class iTweenPath : MonoBehaviour
{
    public string pathName = string.Empty;
    public Vector3[] nodes = new Vector3[0];

    /// <summary>The nodes of the active path of that name, or null when there is none.</summary>
    public static Vector3[] GetPath(string requestedName)
    {
        foreach (iTweenPath path in FindObjectsOfType(typeof(iTweenPath)))
            if (path.pathName == requestedName) return (Vector3[])path.nodes.Clone();
        return null;
    }
}

// Stand-in for the iTween tweening asset: only ValueTo, eased over scaled time, reporting each
// step and the end by message to the target objects.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// One running ValueTo tween, kept as a component on the object it was started on.
/// </summary>
public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        linear,
        easeOutQuad
    }

    Hashtable args;
    float elapsed;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable();
        for (int i = 0; i < args.Length; i += 2)
            table[args[i]] = args[i + 1];
        return table;
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        target.AddComponent<iTween>().args = args;
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        float from = Convert.ToSingle(args["from"]), to = Convert.ToSingle(args["to"]), time = Convert.ToSingle(args["time"]);
        float t = Math.Min(elapsed / time, 1);
        if ((EaseType)args["easetype"] == EaseType.easeOutQuad)
            t = t * (2 - t);
        Engine.Send((GameObject)args["onupdatetarget"], (string)args["onupdate"], t >= 1 ? to : from + (to - from) * t);
        if (elapsed >= time)
        {
            Destroy(this);
            Engine.Send(gameObject, (string)args["oncomplete"]);
        }
    }
}

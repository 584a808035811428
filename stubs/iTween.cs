// Replacement of the iTween plug-in: own code, only the members the scripts call (ScaleTo, MoveTo,
// Stop, Hash, Defaults), handed on to the LeanTween replacement's frame-driven tweens.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween
{
    public static class Defaults
    {
        /// <summary>
        /// The default easing here is easeOutCubic; iTween's own default is easeOutExpo.
        /// </summary>
        public static LeanTweenType easeType = LeanTweenType.easeOutCubic;
    }

    static readonly List<KeyValuePair<GameObject, LTDescr>> s_listTween = new List<KeyValuePair<GameObject, LTDescr>>();

    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    /// <summary>
    /// Missing keys give 0, including time, which iTween itself defaults to one second.
    /// </summary>
    static float Get(Hashtable args, string strKey) { return args.ContainsKey(strKey) ? System.Convert.ToSingle(args[strKey]) : 0f; }

    static void Start(GameObject target, Hashtable args, LTDescr d)
    {
        d.setDelay(Get(args, "delay")).setEase(args.ContainsKey("easeType") ? (LeanTweenType)args["easeType"] : Defaults.easeType);
        s_listTween.RemoveAll(p => LeanTween.description(p.Value.id) == null);
        s_listTween.Add(new KeyValuePair<GameObject, LTDescr>(target, d));
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Start(target, args, LeanTween.scale(target, (Vector3)args["scale"], Get(args, "time")));
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Start(target, args, LeanTween.move(target, (Vector3)args["position"], Get(args, "time")));
    }

    public static void Stop(GameObject target)
    {
        foreach (KeyValuePair<GameObject, LTDescr> p in s_listTween) if (p.Key == target) p.Value.cancel();
        s_listTween.RemoveAll(p => p.Key == target);
    }
}

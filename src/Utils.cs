using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public static class Utils
{
    /// <summary>
    /// Each frame passes curve.Evaluate(elapsed / time) to callback until time has passed; the last
    /// call always passes curve.Evaluate(1).
    /// </summary>
    public static IEnumerator AnimationCoroutine(AnimationCurve curve, float time, Action<float> callback)
    {
        float start = Time.time;
        while (Time.time - start < time)
        {
            callback(curve.Evaluate((Time.time - start) / time));
            yield return null;
        }
        callback(curve.Evaluate(1));
    }

    /// <summary>
    /// Every descendant that has no children of its own.
    /// </summary>
    public static List<Transform> GetAllSubChildren(this Transform t)
    {
        List<Transform> leaves = new List<Transform>();
        for (int i = 0; i < t.childCount; i++)
        {
            Transform child = t.GetChild(i);
            if (child.childCount == 0)
                leaves.Add(child);
            else
                leaves.AddRange(child.GetAllSubChildren());
        }
        return leaves;
    }
}

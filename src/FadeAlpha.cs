/*
 * Sets an alpha on a reflected color from one of two curves over time; FadeIn and FadeOut are
 * private, so they are reached by name.
 */
using UnityEngine;

public class FadeAlpha : MonoBehaviour
{
    public CCReflectColor output;
    public AnimationCurve fadeIn;
    public AnimationCurve fadeOut;
    public float time;

    void FadeIn()
    {
        StartCoroutine(Utils.AnimationCoroutine(fadeIn, time, UpdateColor));
    }

    void FadeOut()
    {
        StartCoroutine(Utils.AnimationCoroutine(fadeOut, time, UpdateColor));
    }

    void UpdateColor(float f)
    {
        // The other color channels are kept and only alpha changes.
        Color c = (Color)output.GetValue();
        c.a = f;
        output.SetValue(c);
    }
}

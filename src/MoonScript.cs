/*
 * Drives a moon and its ring child: both fade in on enable and out on Hide using one curve, Fill
 * slides the texture offset, and Fail tints it red.
 */
using UnityEngine;

public class MoonScript : MonoBehaviour
{
    Material mat, ring;
    float val;
    bool hiding;
    public AnimationCurve fade;

    void OnEnable()
    {
        ring = transform.GetChild(0).GetComponent<Renderer>().material;
        Debug.Log(ring);
        mat = GetComponent<Renderer>().material;
        Fill(0);
        SetAlpha(0);
        StartCoroutine(Utils.AnimationCoroutine(fade, 3, SetAlpha));

    }

    public void Hide()
    {
        hiding = true;
        StartCoroutine(Utils.AnimationCoroutine(fade, 3, SetAlpha));
    }

    public void SetAlpha(float a)
    {
        // Inverting the value lets the same curve produce the opposite fade.
        if (hiding) a = 1 - a;
        Color c = mat.color;
        c.a = a;
        ring.color = mat.color = c;
    }

    public void Fill(float f)
    {
        // Zero or less eases val down by 60% per call (1, then 0.4, then 0.16); positive values
        // apply at once.
        if (f <= 0)
        {
            val = Mathf.Lerp(val, f, 0.6f);
        }
        else
        {
            val = f;
        }
        f = val;
        // Each call moves the colour 6% toward white, so a Fail tint fades back over repeated
        // calls.
        mat.color = Color.Lerp(mat.color, Color.white, 0.06f);
        ring.SetColor("_Color", mat.color);

        // The offset runs from 0.15 at f≤0 to 0.5 at f≥1; f = 0.5 gives 0.325.
        mat.SetVector("_MainTex_ST", new Vector4(1, 1, Mathf.Lerp(0.15f, 0.5f, Mathf.Clamp(f, 0, 1)), 0));
    }

    public void Fail()
    {
        mat.color = Color.red;
        ring.SetColor("_Color", mat.color);
    }
}

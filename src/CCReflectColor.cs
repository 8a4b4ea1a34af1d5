using UnityEngine;
using System.Reflection;

/// <summary>
/// Points at a colour field or property of another component, such as "color" of a TextMesh.
/// </summary>
public class CCReflectColor : MonoBehaviour
{
    public Component target;
    public string member = "color";

    public object GetValue()
    {
        PropertyInfo p = target.GetType().GetProperty(member);
        return p != null ? p.GetValue(target) : target.GetType().GetField(member).GetValue(target);
    }

    public void SetValue(object value)
    {
        PropertyInfo p = target.GetType().GetProperty(member);
        if (p != null)
            p.SetValue(target, value);
        else
            target.GetType().GetField(member).SetValue(target, value);
    }
}

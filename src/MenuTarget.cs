/*
 * One node in the menu camera graph: camera spot, look point, neighbours per input, and the events
 * and move time used on arrival.
 */
using UnityEngine;

public class MenuTarget : MonoBehaviour
{
    public Transform postion;
    public Transform lookAt;

    public MenuTarget leftTarget;
    public MenuTarget rightTarget;
	public MenuTarget selectTarget;

    public string enterEvent;
	public string leftEvent;
	public string rightEvent;
	public string selectEvent;
    /// <summary>
    /// Negative means the controller's animationTime is used.
    /// </summary>
    public float customTime=-1;

    // Use this for initialization
    void Start()
    {
        // Without a lookAt, the camera aims at this object itself.
        if (lookAt == null)
        {
            lookAt = transform;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}

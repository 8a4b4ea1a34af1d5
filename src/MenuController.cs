/*
 * Moves a camera between linked menu targets in response to three named messenger inputs. Each
 * input first broadcasts the current target's matching event, then, if that target links onward,
 * remembers the old target and animates to the new one. The animation blends position and look
 * point between the two and broadcasts the new target's enterEvent when it ends. Start snaps to
 * the first target without animating.
 */
using UnityEngine;

public class MenuController : MonoBehaviour
{
    public Camera cam;
    public MenuTarget target;
    MenuTarget oldTarget;

    public string leftInput;
    public string rightInput;
	public string selectInput;

    public AnimationCurve animation;
    public float animationTime = 0.5f;

    void Start()
    {
        cam.transform.position = target.postion.position;
        cam.transform.LookAt(target.lookAt.transform.position);
        Messenger.Broadcast(target.enterEvent);
    }

    void Reposition()
    {
        // A negative customTime falls back to animationTime: the default -1 gives 0.5s, while 2
        // gives a two-second move.
        float t = animationTime;

        if (target.customTime >= 0)
        {
            t = target.customTime;
        }

        // A move that is still animating is stopped, so only one coroutine drives the camera.
        StopAllCoroutines();
        StartCoroutine(Utils.AnimationCoroutine(animation, t, MoveCallback));
    }

    void OnEnable()
    {
        Messenger.AddListener(leftInput, MoveLeft);
        Messenger.AddListener(rightInput, MoveRight);
		Messenger.AddListener(selectInput, Select);
    }

    void OnDestroy()
    {
        Messenger.RemoveListener(leftInput, MoveLeft);
        Messenger.RemoveListener(rightInput, MoveRight);
		Messenger.RemoveListener(selectInput, Select);
    }

    void MoveLeft()
    {
		// The event is broadcast even when there is no left target to move to.
		Messenger.Broadcast (target.leftEvent);
        if (target.leftTarget != null)
        {
            oldTarget = target;
            target = target.leftTarget;
            Reposition();
        }
    }

    void MoveRight()
    {
		Messenger.Broadcast (target.rightEvent);
        if (target.rightTarget != null)
        {
            oldTarget = target;
            target = target.rightTarget;
            Reposition();
        }
    }

	void Select()
	{
		Messenger.Broadcast (target.selectEvent);
        if (target.selectTarget != null)
        {
            oldTarget = target;
            target = target.selectTarget;
            Reposition();
        }
	}

    void MoveCallback(float f)
    {
        // oldTarget is always assigned before Reposition runs, so it is set here; at f = 0.5 the
        // camera sits midway.
        cam.transform.position = Vector3.Lerp(oldTarget.postion.position, target.postion.position, f);
        cam.transform.LookAt(Vector3.Lerp(oldTarget.lookAt.transform.position, target.lookAt.transform.position, f));
        // Exact equality: enterEvent fires only if the callback receives exactly 1.
        if (f == 1)
        {
            Messenger.Broadcast(target.enterEvent);
        }
    }
}

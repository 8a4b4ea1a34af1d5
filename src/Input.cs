/*
 * Turns pairs of key presses into Messenger events. Each frame InputController calls Check on
 * every DoubleInput, which broadcasts that pair's event when both of its keys land within the
 * buffer. The controller then broadcasts anyEvent, stamps that pair's time, and broadcasts
 * allEvent when every pair has fired within inputBuffer of now. A lone left or right press
 * schedules Move after the buffer, and a completed pair cancels it, so leftEvent or rightEvent
 * follows only presses that no pair claims in time.
 */
using UnityEngine;

/// <summary>
/// Fires eventName when a press of one key follows a press of the other within buffer seconds. A
/// firstPressed of 0 means no press is pending.
/// </summary>
[System.Serializable]
public class DoubleInput {
    public KeyCode leftKey;
    public KeyCode rightKey;
    public string eventName;
    float firstPressed;
    bool firstLeft;

    [HideInInspector] public bool leftPressed;
    [HideInInspector] public bool rightPressed;
    [HideInInspector] public float buffer = 0.1f;

    public bool Check() {
        leftPressed = rightPressed = false;
        if (Input.GetKeyDown(leftKey)) {
            leftPressed = true;
            // A second press of the same key becomes the new first press; only the partner fires.
            if (firstPressed == 0 || firstLeft)
                firstPressed = Time.time;
            else {
                // With buffer 0.1 and a first press at 5.00, a partner press at 5.08 passes (5.00
                // > 4.98) and fires, while one at 5.15 fails and becomes the new first press.
                if (firstPressed > Time.time - buffer) {
                    Fire();
                    return true;
                }
                else
                    firstPressed = Time.time;
            }
            firstLeft = true;
        }
        // When both keys go down in the same frame, the left branch records the first press and
        // this branch completes the pair at once.
        if (Input.GetKeyDown(rightKey)) {
            rightPressed = true;
            if (firstPressed == 0 || !firstLeft)
                firstPressed = Time.time;
            else {
                if (firstPressed > Time.time - buffer) {
                    Fire();
                    return true;
                }
                else
                    firstPressed = Time.time;
            }
            firstLeft = false;
        }
        return false;
    }

    void Fire() {
        firstPressed = 0;
        Messenger.Broadcast(eventName);
    }
}

public class InputController : MonoBehaviour {
    float[] lastPress;

    public DoubleInput[] inputs;

    public string anyEvent;
    public string leftEvent;
    public string rightEvent;
    public string allEvent;

    public float inputBuffer = 0.1f;

    bool leftPressed;

    void OnEnable() {
        lastPress = new float[inputs.Length];
        int i = 0;
        foreach (DoubleInput inp in inputs) {
            inp.buffer = inputBuffer;
            // The -100 stamp keeps a pair that has never fired from counting as recent, so
            // allEvent waits until every pair has fired.
            lastPress[i] = -100;
            i++;
        }
    }

    void Update() {
        for (int i=0; i<inputs.Length; i++) {
            DoubleInput inp = inputs[i];

            if (inp.Check()) {
                Messenger.Broadcast(anyEvent);
                lastPress[i] = Time.time;

                bool fired = true;
                for (int j=0; j<lastPress.Length; j++) {
                    if (lastPress[j] < Time.time - inputBuffer) {
                        fired = false;
                        break;
                    }
                }

                if (fired) Messenger.Broadcast(allEvent);

                CancelInvoke("Move");
            }
            else if (inp.leftPressed) {
                leftPressed = true;
                Invoke("Move", inp.buffer);
            }
            else if (inp.rightPressed) {
                leftPressed = false;
                Invoke("Move", inp.buffer);
            }
        }
    }

    void Move() {
        CancelInvoke("Move");
        if (leftPressed)
            Messenger.Broadcast(leftEvent);
        else
            Messenger.Broadcast(rightEvent);
    }
}

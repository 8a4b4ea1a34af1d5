/*
 * Runs a four-lane rhythm game. Hit times are built from the note patterns when the "all" event
 * starts play, and the song starts at the same moment. Each frame the controller advances its own
 * clock, fills the lane indicators, and judges the front note of each lane. Input arrives as
 * Messenger events, and the event's position in events picks the lane. A press scores only inside
 * the window around that lane's front note, and a note that leaves the window unhit broadcasts
 * failEvent. The clock ignores time spent unfocused and follows timeScale.
 */
using System;
using System.Linq;

using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class NoteController : MonoBehaviour {
    public bool autoplay;

    public float bpm = 120f;
    public AudioClip mainSong;
    public AudioClip[] samples;

    public List<NotePattern> patterns = new List<NotePattern>();

    public string successEvent = "beat";
    public string failEvent = "fail";
    public string startGameEvent = "startGame";
    public List<string> events;

    /// <summary>
    /// Absolute hit times for lanes 0 to 3 on the same clock as time, appended in ascending order,
    /// so only the front entry ever needs checking.
    /// </summary>
    List<float> time1, time2, time3, time4;
    List<AudioSource> sources = new List<AudioSource>();
    AudioSource mainSource;

    public int length = 16;
    public float beatThreshold = 0.2f;
    public int initialDelayBeats = 8;

    public MoonScript[] rightHand;
    public MoonScript[] leftHand;

    public GameObject sourceHolder;

    private float time;
    private float noteTime;
    private float startBeatThreshold;
    private float startTime;
    public static float deltaTime = 0;
    private float realTime;
    private float pausedTime;
    private float lastPausedTime;

    /// <summary>
    /// canTrigger marks a lane whose front note is inside the window, and hasTrigger marks it as
    /// already hit so a second press scores nothing; both clear when the note leaves.
    /// </summary>
    private bool[] canTrigger;
    private bool[] hasTrigger;
    private bool started;

    public int hitBeats;
    public int totalBeats;
    public static float score;

    void OnEnable() {
        Messenger.Broadcast("awake");

        mainSource = sourceHolder.AddComponent<AudioSource>();
        mainSource.clip = mainSong;

        canTrigger = new bool[4];
        hasTrigger = new bool[4];
        for (int i=0; i<4; i++) {
            canTrigger[i] = false;
            hasTrigger[i] = false;
        }

        time1 = new List<float>();
        time2 = new List<float>();
        time3 = new List<float>();
        time4 = new List<float>();

        if (autoplay)
            beatThreshold = 0.03f;

        // Keeps the unscaled window, because Update rescales beatThreshold by timeScale every
        // frame.
        startBeatThreshold = beatThreshold;
        lastPausedTime = Time.realtimeSinceStartup;
        hitBeats = 0;
        score = 0;

        foreach (string s in events)
            Messenger.AddListener(s, OnInput);
        Messenger.AddListener("all", StartGame);
    }

    void OnDisable() {
        foreach (string s in events)
            Messenger.RemoveListener(s, OnInput);
    }

    void OnDestroy() {
        Messenger.Cleanup();
    }

    /// <summary>
    /// Losing focus records the moment, and regaining it adds the time away to pausedTime, so time
    /// spent unfocused never advances the song clock.
    /// </summary>
    void OnApplicationFocus(bool hasFocus) {
        if (!hasFocus)
            lastPausedTime = Time.realtimeSinceStartup;
        else
            pausedTime += Time.realtimeSinceStartup - lastPausedTime;
    }

    void StartGame() {
        if (started)
            return;

        Messenger.RemoveListener("all");
        Messenger.Broadcast(startGameEvent);
        started = true;
        // Uses the same origin as Update's now, so note times and the running clock can be
        // compared directly.
        time = startTime = Time.realtimeSinceStartup - pausedTime;
        noteTime = 60f / bpm;

        int loop = initialDelayBeats;
        foreach (NotePattern p in patterns) {
            for (int i=0; i<p.loops; i++) {
                AddPattern(p, loop);
                // With initialDelayBeats 8 and length 16, a pattern looping twice starts at steps
                // 8 and 24; at 120 bpm each step is 0.5 s, so those loops begin 4 s and 12 s in.
                loop += length;
            }
        }

        hitBeats = 0;
        totalBeats = time1.Count + time2.Count + time3.Count + time4.Count;

        mainSource.Play();
    }

    void AddPattern(NotePattern p, int loop) {
        for (int i=0; i<length; i++) {
            if (p.IsNote(i, 0))
                time1.Add((i+loop)*noteTime + startTime);

            if (p.IsNote(i, 1))
                time2.Add((i+loop)*noteTime + startTime);

            if (p.IsNote(i, 2))
                time3.Add((i+loop)*noteTime + startTime);
            
            if (p.IsNote(i, 3))
                time4.Add((i+loop)*noteTime + startTime);
        }
    }

    void Update() {
        float now = Time.realtimeSinceStartup - pausedTime;
        // Published statically so other scripts can read a frame step that skips unfocused time
        // and is scaled by timeScale.
        deltaTime = (now - realTime) * Time.timeScale;
        realTime = now;

        if (!started)
            return;

        beatThreshold = startBeatThreshold * Time.timeScale;
        score = (float)hitBeats / totalBeats;

        time += deltaTime;
        DisplayNote(time1, 0);
        DisplayNote(time2, 1);
        DisplayNote(time3, 2);
        DisplayNote(time4, 3);

        if (time1.Count == 0 && time2.Count == 0 && time3.Count == 0 && time4.Count == 0) {
            started = false;
            foreach(MoonScript sc in rightHand)
                sc.Hide();
            foreach(MoonScript sc in leftHand)
                sc.Hide();
        }
    }

    void DisplayNote(List<float> data, int index) {
        if (data.Count != 0) {
            // The fill climbs from 0 at 2/3 s before the note to 1 at the note, then folds back
            // down. For example, 0.4 s early gives 0.4, and 0.2 s late gives 1.3, which folds to
            // 0.7.
            float val = 1f - (data[0] - time) * 1.5f;
            val = Mathf.Max(val, 0f);
            if (val > 1)
                val = 1 - (val-1);

            rightHand[index].Fill(val);
            leftHand[index].Fill(val);

            if (time > data[0]  + beatThreshold) {
                if (!hasTrigger[index]) {
                    Messenger.Broadcast(failEvent);
                    rightHand[index].Fail();
                    leftHand[index].Fail();
                }

                data.RemoveAt(0);
                Debug.Log(hitBeats + "  " + totalBeats + "   -   " + score);

                canTrigger[index] = hasTrigger[index] = false;
            }
            else if (time > data[0] - beatThreshold) {
                canTrigger[index] = true;
                // Autoplay hits the note on the first frame it enters the window and also
                // broadcasts "n1" to "n4" for the lane.
                if (autoplay && !hasTrigger[index]) {
                    hasTrigger[index] = true;
                    Messenger.Broadcast(successEvent);
                    hitBeats++;

                    Messenger.Broadcast("n" + (index+1));

                    PlaySample(samples[index]);
                }
            }
        }
        else {
            rightHand[index].Fill(0);
            leftHand[index].Fill(0);
        }
    }

    void OnInput() {
        // Messenger.lastCalled names the event being handled, so the order of events must match
        // the lanes and samples.
        int index = events.IndexOf(Messenger.lastCalled);

        if (started && canTrigger[index] && !hasTrigger[index]) {
            hasTrigger[index] = true;
            Messenger.Broadcast(successEvent);
            hitBeats++;
        }
        PlaySample(samples[index]);
    }

    void PlaySample(AudioClip sample) {
        // Sources rotate through the list with the least recently started one at the front. If
        // that one is still playing, or the list is empty, a new source is added. Otherwise it is
        // reused and moved to the back.
        if (sources.Count == 0 || sources[0].isPlaying) {
            AudioSource s = sourceHolder.AddComponent<AudioSource>();
            s.clip = sample;
            s.Play();
            sources.Add(s);
        }
        else {
            sources[0].clip = sample;
            sources[0].Play();
            AudioSource s = sources[0];
            sources.RemoveAt(0);
            sources.Add(s);
        }
    }

    void ClearSources() {
        for (int i=sources.Count-1; i>=0; i--) {
            if (!sources[i].isPlaying)
                sources.RemoveAt(i);
        }
    }
}

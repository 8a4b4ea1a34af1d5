using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

/// <summary>
/// Plays the engine's part: builds the two scenes from the game's classes, runs the frames on the
/// stand-in's clock and feeds the keys read from standard input, one line each: a time in seconds
/// and the names of the keys that go down then. A line with a time alone lets the clock run to it.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Engine.Start(Scenes.Menu, Scenes.Level);
        string line;
        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                continue;
            float time = float.Parse(words[0], CultureInfo.InvariantCulture);
            KeyCode[] keys = words.Skip(1).Select(Enum.Parse<KeyCode>).ToArray();
            Play(time, keys);
            Console.WriteLine(Status());
        }
        if (Engine.quit)
            Console.WriteLine("Quit");
    }

    /// <summary>
    /// Lets the clock run to time; keys, if any, go down in the frame that ends there.
    /// </summary>
    public static void Play(float time, params KeyCode[] keys)
    {
        while (!Engine.quit && Time.time + Engine.step / 2 < time - (keys.Length > 0 ? Engine.step : 0))
            Engine.Frame();
        if (keys.Length > 0 && !Engine.quit)
            Engine.Frame(keys);
    }

    static string Status()
    {
        Vector3 p = Camera.main.transform.position;
        string s = string.Format(CultureInfo.InvariantCulture, "{0:0.00}s scene {1} camera ({2:0.0}, {3:0.0}, {4:0.0})", Time.time, Engine.loadedLevel, p.x, p.y, p.z);
        NoteController notes = UnityEngine.Object.FindObjectOfType<NoteController>();
        EnableManager forest = UnityEngine.Object.FindObjectOfType<EnableManager>();
        if (notes != null)
            s += " hits " + notes.hitBeats + "/" + notes.totalBeats + " score " + Mathf.Floor(NoteController.score * 100f) + "%"
                + " trees on " + (forest == null ? 0 : forest.forest.GetAllSubChildren().Count(t => t.gameObject.activeSelf));
        EndScreen end = UnityEngine.Object.FindObjectOfType<EndScreen>();
        for (int i = 0; end != null && i < end.transform.childCount; i++)
        {
            TextMesh text = end.transform.GetChild(i).GetComponent<TextMesh>();
            if (text.color.a > 0)
                s += " | " + text.text;
        }
        return s;
    }
}

/// <summary>
/// The scenes, set up the way the scene files would set them: 0 is the menu, 1 the level.
/// </summary>
public static class Scenes
{
    public static void Menu()
    {
        Camera cam = new GameObject("Camera").AddComponent<Camera>();
        new GameObject("Save").AddComponent<Save>();
        AddInput();

        MenuTarget play = AddTarget("Play", -2, "play");
        MenuTarget exit = AddTarget("Exit", 2, "exit");
        play.rightTarget = exit;
        exit.leftTarget = play;

        MenuController menu = new GameObject("Menu").AddComponent<MenuController>();
        menu.cam = cam;
        menu.target = play;
        menu.leftInput = "left";
        menu.rightInput = "right";
        menu.selectInput = "any";
        menu.animation = Curve(0, 1);

        new GameObject("Exit game").AddComponent<EventExitGame>().eventName = "exit";
        EventLoadLevel load = new GameObject("Start level").AddComponent<EventLoadLevel>();
        load.eventName = "play";
        load.levelIndex = 1;
    }

    public static void Level()
    {
        Camera cam = new GameObject("Camera").AddComponent<Camera>();
        cam.transform.position = new Vector3(0, 1, 0);
        Walk walk = cam.gameObject.AddComponent<Walk>();
        new GameObject("Save").AddComponent<Save>();
        AddInput();

        NoteController notes = new GameObject("Notes").AddComponent<NoteController>();
        notes.events = new List<string> { "lane1", "lane2", "lane3", "lane4" };
        notes.bpm = 120;
        notes.patterns.Add(new NotePattern { loops = 1, lanes = new[] { "x.......x.......", "..x.......x.....", "....x.......x...", "......x.......x." } });
        notes.mainSong = new AudioClip { name = "Night walk", length = 12 };
        notes.samples = Enumerable.Range(1, 4).Select(i => new AudioClip { name = "Chime " + i, length = 0.5f }).ToArray();
        notes.sourceHolder = new GameObject("Audio");
        notes.rightHand = AddMoons("Right", 1, cam.transform);
        notes.leftHand = AddMoons("Left", -1, cam.transform);

        GameObject forest = new GameObject("Forest");
        AddTreeLine(forest.transform, -3);
        AddTreeLine(forest.transform, 3);
        EnableManager enabler = forest.AddComponent<EnableManager>();
        enabler.forest = forest.transform;
        enabler.tracker = cam.transform;
        enabler.maxDistance = 20;

        GameObject stones = new GameObject("Stones");
        for (int i = 0; i < 3; i++)
        {
            Transform stone = new GameObject("Stone " + i).transform;
            stone.parent = stones.transform;
            stone.position = new Vector3(1, 0, 4 + 4 * i);
        }
        stones.AddComponent<ObjectDestroyer>();

        GameObject text = new GameObject("Text");
        CCReflectColor color = text.AddComponent<CCReflectColor>();
        color.target = text.AddComponent<TextMesh>();
        FadeAlpha fade = text.AddComponent<FadeAlpha>();
        fade.output = color;
        fade.fadeIn = Curve(0, 1);
        fade.fadeOut = Curve(1, 0);
        fade.time = 1;
        GameObject end = new GameObject("End screen");
        end.AddComponent<EndScreen>().textPrefab = text;
        end.SetActive(false);
        walk.endScreen = end;
        walk.song = notes.sourceHolder;
    }

    static void AddInput()
    {
        InputController input = new GameObject("Input").AddComponent<InputController>();
        input.inputs = new[] {
            Pair(KeyCode.F, KeyCode.J, "lane1"), Pair(KeyCode.D, KeyCode.K, "lane2"),
            Pair(KeyCode.S, KeyCode.L, "lane3"), Pair(KeyCode.A, KeyCode.Semicolon, "lane4") };
        input.anyEvent = "any";
        input.leftEvent = "left";
        input.rightEvent = "right";
        input.allEvent = "all";
    }

    static DoubleInput Pair(KeyCode left, KeyCode right, string eventName)
    {
        return new DoubleInput { leftKey = left, rightKey = right, eventName = eventName };
    }

    static MenuTarget AddTarget(string name, float x, string selectEvent)
    {
        MenuTarget target = new GameObject(name).AddComponent<MenuTarget>();
        target.transform.position = new Vector3(x, 0, 5);
        target.postion = new GameObject(name + " view").transform;
        target.postion.position = new Vector3(x, 1, 0);
        target.lookAt = target.transform;
        target.enterEvent = "enter " + name;
        target.leftEvent = target.rightEvent = "edge " + name;
        target.selectEvent = selectEvent;
        return target;
    }

    static MoonScript[] AddMoons(string hand, float x, Transform cam)
    {
        MoonScript[] moons = new MoonScript[4];
        for (int i = 0; i < 4; i++)
        {
            GameObject moon = new GameObject(hand + " moon " + (i + 1));
            moon.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "Moon" };
            moon.transform.parent = cam;
            moon.transform.localPosition = new Vector3(x * (i + 1), 2, 4);
            GameObject ring = new GameObject(hand + " ring " + (i + 1));
            ring.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "Ring" };
            ring.transform.parent = moon.transform;
            moons[i] = moon.AddComponent<MoonScript>();
            moons[i].fade = Curve(0, 1);
        }
        return moons;
    }

    /// <summary>
    /// A line of trees placed as the editor's button would place them.
    /// </summary>
    static void AddTreeLine(Transform forest, float x)
    {
        TreeLine line = new GameObject("Trees " + x).AddComponent<TreeLine>();
        line.transform.parent = forest;
        line.transform.position = new Vector3(x, 0, 4);
        line.mat = new Material { name = "Tree" };
        line.mesh = new Mesh { name = "Quad" };
        line.textures = new[] { "Pine", "Oak", "Birch" }.Select(n => new Texture { name = n }).ToList();
        line.repeat = 2;
        line.xCurve = line.yCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
        line.colorGradient = new Gradient { colorKeys = new[] { new GradientColorKey(new Color(0.2f, 0.3f, 0.5f), 0), new GradientColorKey(new Color(0.1f, 0.5f, 0.3f), 1) } };
        line.PlaceTrees();
    }

    static AnimationCurve Curve(float from, float to)
    {
        return new AnimationCurve(new Keyframe(0, from), new Keyframe(1, to));
    }
}

/// <summary>
/// Does what the level's animation and timeline would: walks the camera forward at a steady speed,
/// and switches the end screen on once the song is over.
/// </summary>
public class Walk : MonoBehaviour
{
    public float speed = 2;
    public GameObject endScreen;
    public GameObject song;
    bool playing;

    void Update()
    {
        Vector3 p = transform.position;
        transform.position = new Vector3(p.x, p.y, p.z + speed * Time.deltaTime);
        if (song.GetComponent<AudioSource>().isPlaying)
            playing = true;
        else if (playing)
        {
            playing = false;
            endScreen.SetActive(true);
        }
    }
}

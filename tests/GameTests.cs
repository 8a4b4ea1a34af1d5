/*
 * Drives the example's menu and level headlessly: timed key presses go in through Program.Play and
 * Engine.Frame, and the tests check broadcast message names, camera position, scores, saved data
 * and scene objects. Each test gets a fresh constructor run that deletes the temporary prefs file,
 * points PLAYERPREFS at it and boots the menu. Later resets go through Boot, which clears Save.i
 * first so that the save is read again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using static UnityEngine.KeyCode;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the example's scenes through the stand-in's player loop. The level's song starts at 2 s,
/// so lane 1's notes come at 6 and 10 s, lane 2's at 7 and 11 s, and the song is over at 14 s.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Every key the tests press, in the pairs they are pressed in (F/J, D/K, S/L, A/Semicolon);
    /// pressing all of them at once is what gives the "all" event.
    /// </summary>
    static readonly KeyCode[] All = { F, J, D, K, S, L, A, Semicolon };
    /// <summary>
    /// Message names in the order they arrive; xUnit builds a new instance per test, so this starts
    /// empty each time.
    /// </summary>
    readonly List<string> heard = new List<string>();

    public GameTests()
    {
        string prefs = Path.Combine(Path.GetTempPath(), "night-forest-tests.txt");
        // Deleting the file first means each test starts with no saved prefs.
        File.Delete(prefs);
        Environment.SetEnvironmentVariable("PLAYERPREFS", prefs);
        Boot();
    }

    static void Boot()
    {
        Save.i = null;
        // Loaded level 1 is the level and 0 is the menu, as the level-loading and return-to-menu
        // checks expect.
        Engine.Start(Scenes.Menu, Scenes.Level);
    }

    void Listen(params string[] names)
    {
        foreach (string name in names)
            Messenger.AddListener(name, () => heard.Add(name));
    }

    static NoteController StartSong()
    {
        // F+J at 1 s selects Play and loads the level; all keys at 2 s start the song, which sets
        // the note times listed above.
        Program.Play(1, F, J);
        Program.Play(2, All);
        return UnityEngine.Object.FindObjectOfType<NoteController>();
    }

    static List<TextMesh> EndTexts()
    {
        Transform end = UnityEngine.Object.FindObjectOfType<EndScreen>().transform;
        // The end screen's texts in child order; index 1 holds the highscore line.
        return Enumerable.Range(0, end.childCount).Select(i => end.GetChild(i).GetComponent<TextMesh>()).ToList();
    }

    [Fact]
    public void PairsGiveTheirEventAndAnyAndSingleKeysMoveAfterTheBuffer()
    {
        Listen("lane2", "any", "left", "right", "all");
        // D then K 60 ms apart count as one pair, giving "lane2" and "any" and no single-key move.
        Program.Play(1, D);
        Program.Play(1.06f, K);
        Assert.Equal(new[] { "lane2", "any" }, heard);
        heard.Clear();
        Program.Play(2, K);
        // 80 ms after a lone K nothing has fired yet, but by 200 ms it has moved "right", so the
        // buffer ends between the two.
        Program.Play(2.08f);
        Assert.Empty(heard);
        Program.Play(2.2f);
        Assert.Equal(new[] { "right" }, heard);
        Program.Play(2.5f, D);
        Program.Play(2.56f, K);
        // Clearing here drops the events of the D/K pair pressed just before.
        heard.Clear();
        Program.Play(3, All);
        // Each of the four pairs gives "any", with D/K also giving "lane2" before its "any", and
        // the eight keys together then give "all".
        Assert.Equal(new[] { "any", "lane2", "any", "any", "any", "all" }, heard);
    }

    [Fact]
    public void RightMovesTheMenuCameraOverTheAnimationAndAnEmptySideOnlyBroadcasts()
    {
        Listen("enter Exit", "edge Exit");
        Program.Play(1, J);
        // Midway through the camera animation x lies between the two sides and no enter message
        // has been sent.
        Program.Play(1.36f);
        Assert.InRange(Camera.main.transform.position.x, -1.5f, 1.5f);
        Assert.Empty(heard);
        Program.Play(1.7f);
        Assert.Equal(2, Camera.main.transform.position.x, 3);
        Assert.Equal(new[] { "enter Exit" }, heard);
        Program.Play(2, J);
        // A second right press moves nothing further: it only broadcasts "edge Exit", and the
        // camera stays at x = 2.
        Program.Play(3);
        Assert.Equal(new[] { "enter Exit", "edge Exit" }, heard);
        Assert.Equal(2, Camera.main.transform.position.x, 3);
    }

    [Fact]
    public void SelectingPlayLoadsTheLevelAndSelectingExitQuits()
    {
        Program.Play(1, F, J);
        Assert.Equal(1, Engine.loadedLevel);
        Boot();
        Program.Play(1, J);
        // After J moves the menu onto Exit, the S/L pair selects it.
        Program.Play(2, S, L);
        Assert.True(Engine.quit);
    }

    [Fact]
    public void HitsInTheWindowCountAndPassedNotesFailAndTurnTheirMoonsRed()
    {
        Listen("startGame", "beat", "fail");
        NoteController notes = StartSong();
        // Pressing at 5.7 s is 0.3 s early and scores nothing, while 6.15 s is 0.15 s late and
        // still counts as the beat.
        Program.Play(5.7f, F, J);
        Program.Play(6.15f, F, J);
        // By 7.24 s lane 2's 7 s note has passed unpressed, so it fails.
        Program.Play(7.24f);
        Assert.Equal(new[] { "startGame", "beat", "fail" }, heard);
        // The missed note's moon has turned red, while the hit one stays white.
        Assert.True(notes.rightHand[1].GetComponent<Renderer>().material.color.g < 0.2f);
        Assert.Equal(1, notes.leftHand[0].GetComponent<Renderer>().material.color.g);
        Program.Play(14);
        Assert.Equal(1 / 8f, NoteController.score);
    }

    [Fact]
    public void AutoplayHitsEveryNote()
    {
        Program.Play(1, F, J);
        // Autoplay is switched on after the level loads but before the song starts at 2 s.
        UnityEngine.Object.FindObjectOfType<NoteController>().autoplay = true;
        Program.Play(2, All);
        Program.Play(14);
        Assert.Equal(1, NoteController.score);
    }

    [Fact]
    public void TimeWithoutFocusDoesNotMoveTheSongClock()
    {
        NoteController notes = StartSong();
        Engine.Focus(false);
        for (int i = 0; i < 200; i++)
            Engine.Frame();
        Engine.Focus(true);
        Program.Play(6, F, J);
        Assert.Equal(1, notes.hitBeats);
    }

    [Fact]
    public void EndScreenShowsANewHighscoreSavesFadesInAndReturnsToTheMenu()
    {
        StartSong();
        Program.Play(6, F, J);
        Program.Play(14.5f);
        // Half a second after the song ends, the highscore line is still fully transparent while
        // fading in.
        Assert.Equal(0, EndTexts()[1].color.a);
        Program.Play(16);
        // A score of 0.125 is shown as 12%.
        Assert.Equal(new[] { "Score: 12%", "New highscore!" }, EndTexts().Select(t => t.text));
        Assert.All(EndTexts(), t => Assert.Equal(1, t.color.a));
        // The new score takes the top slot and the second slot stays 0.
        Assert.Equal(new[] { 0.125f, 0 }, Save.i.highscore[0]);
        Assert.Equal(1, Save.i.walks[0]);
        Assert.Equal(1, Save.i.notesPressed);
        Program.Play(17, All);
        Program.Play(18.6f);
        // The key press at 17 s starts the fade-out, and by 19.1 s the menu is loaded again.
        Assert.All(EndTexts(), t => Assert.Equal(0, t.color.a));
        Program.Play(19.1f);
        Assert.Equal(0, Engine.loadedLevel);
    }

    [Fact]
    public void EndScreenShowsTheOldHighscoreOnATieAndInsertsTheScoreAfterIt()
    {
        // Scores and names are stored separated by "|" with a trailing separator; Boot is called
        // again because the constructor booted before these were set.
        PlayerPrefs.SetString("highscores0", "0.5|0.125|");
        PlayerPrefs.SetString("highscoreNames0", "AAA|BBB|");
        Boot();
        StartSong();
        Program.Play(6, F, J);
        Program.Play(7, D, K);
        Program.Play(10, F, J);
        Program.Play(11, D, K);
        Program.Play(16);
        // Hitting all four notes scores 0.5, which ties AAA's score, so the old highscore is still
        // shown.
        Assert.Equal("Highscore: 50% - AAA", EndTexts()[1].text);
        // On the tie the new score goes in after the equal one, under the name NUL.
        Assert.Equal(new[] { "AAA", "NUL", "BBB" }, Save.i.highscoreName[0]);
    }

    [Fact]
    public void WhatSaveGameWroteIsReadBackAfterARestart()
    {
        Save.i.walks[1] = 3;
        Save.i.notesPressed = 7;
        Save.AddHighscore(0.5f, "BOB", 2);
        Save.SaveGame();
        Boot();
        // Boot cleared Save.i, so these values can only have come back from the prefs that
        // SaveGame wrote.
        Assert.Equal(new[] { 0, 3, 0 }, Save.i.walks);
        Assert.Equal(7, Save.i.notesPressed);
        Assert.Equal(0.5f, Save.GetTopHighscore(2));
        Assert.Equal("BOB", Save.GetTopHighscoreName(2));
    }

    [Fact]
    public void TreeLinePlacesSortedTexturesAlongItsLengthColouredFromTheGradient()
    {
        Program.Play(1, F, J);
        TreeLine line = UnityEngine.Object.FindObjectOfType<TreeLine>();
        line.repeat = 1.5f;
        line.PlaceTrees();
        Assert.Equal(5, line.transform.childCount);
        // With repeat set to 1.5 five trees are placed, their textures cycling Birch, Oak, Pine.
        Assert.Equal(new[] { "Birch", "Oak", "Pine", "Birch", "Oak" }, line.treeMaterials.Select(m => m.mainTexture.name));
        // Trees are a fifth of 48 apart, so the fourth (index 3) sits at 28.8.
        Assert.Equal(48 * 3 / 5f, line.trees[3].transform.localPosition.z, 4);
        // Each tree's colour is sampled at its index over five, so index 3 gets the gradient's
        // value at 0.6.
        Assert.Equal(line.colorGradient.Evaluate(0.6f), line.treeMaterials[3].color);
    }

    [Fact]
    public void ForestLeavesAreSwitchedOnAheadAndDestroyedWithTheirWrappersOncePassed()
    {
        Transform tracker = null, forest = null, leaf = null, stones = null;
        Engine.Start(() =>
        {
            tracker = new GameObject("Tracker").transform;
            forest = new GameObject("Forest").transform;
            Add(Add(forest, 0), 1);
            Add(forest, 5);
            Add(forest, -1);
            leaf = Add(forest, 30);
            EnableManager enabler = new GameObject("Enabler").AddComponent<EnableManager>();
            enabler.forest = forest;
            enabler.tracker = tracker;
            // Leaves within 10 of the tracker are switched on, so the one at z = 30 stays off.
            enabler.maxDistance = 10;
            stones = new GameObject("Stones").transform;
            Add(stones, 1);
            Add(stones, 3);
            stones.gameObject.AddComponent<ObjectDestroyer>().destroyGuide = tracker;
        });
        Engine.Frame();
        Assert.Equal(new[] { true, true, false }, forest.GetAllSubChildren().Select(t => t.gameObject.activeSelf));
        tracker.position = new Vector3(0, 0, 4);
        // With the tracker at z = 4, the leaves at 0 and -1 are behind it and are destroyed.
        Engine.Frame();
        Assert.Equal(2, forest.childCount);
        Assert.Equal(1, stones.childCount);
        Engine.Frame();
        // Both stones are behind the tracker, yet only one goes per frame.
        Assert.Equal(0, stones.childCount);
        Engine.Frame();
        // Once its stones are gone, the destroyer itself is removed on the next frame.
        Assert.Null(UnityEngine.Object.FindObjectOfType<ObjectDestroyer>());
        // At 26 from the tracker, the leaf at z = 30 is still beyond maxDistance.
        Assert.False(leaf.gameObject.activeSelf);
    }

    /// <summary>
    /// Places a new object at world z under parent and returns it, so calls can be nested to build
    /// a leaf inside a wrapper.
    /// </summary>
    static Transform Add(Transform parent, float z)
    {
        Transform t = new GameObject("Leaf").transform;
        t.parent = parent;
        t.position = new Vector3(0, 0, z);
        return t;
    }

    [Fact]
    public void NotePatternHasNotesOnlyAtAnXAndRestsPastItsEnd()
    {
        NotePattern pattern = new NotePattern { lanes = new[] { "x.x" } };
        // Only an 'x' is a note, and beat 3 lies past the end of the three-character pattern, so
        // it is a rest.
        Assert.Equal(new[] { true, false, true, false }, Enumerable.Range(0, 4).Select(beat => pattern.IsNote(beat, 0)));
    }
}

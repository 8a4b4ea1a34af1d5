using System;

/// <summary>
/// One string a lane, one character a beat: 'x' is a note and any other character a rest. A beat
/// past the end of a lane's string is a rest.
/// </summary>
[Serializable]
public class NotePattern
{
    public int loops = 1;
    public string[] lanes;

    public bool IsNote(int beat, int lane)
    {
        return beat < lanes[lane].Length && lanes[lane][beat] == 'x';
    }
}

/*
 * Drives the note editor scene with simulated fingers and button clicks, then checks the editor's
 * notes, markers, piano sounds, play bar, scroll, zoom, undo/redo and saving. Open resets the
 * player and the static touch state, builds the editor view from its prefab JSON and returns the
 * line singleton. Cell turns a grid row and column into a screen pixel from the view area, frame
 * size and current scroll. Fingers, Stroke and Tap feed those pixels through Input one frame per
 * touch phase. Notes flattens the key list into "row,col" pairs so assertions compare plain
 * strings.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The note editor, run in this process as the example builds its scene (the NoteEditor view),
/// with fingers put on the screen through the engine stand-in's Input.
/// </summary>
[Collection("UnityPlayer")]
public class EditorTests
{
    static JwNoteLine Open()
    {
        UnityPlayer.Reset();
        // Zoom and scroll live in static fields, so they are set back here; otherwise a pinch or
        // drag from an earlier test would shift every Cell position in this one.
        JwNoteViewTouch.zoomPinch = 1f;
        JwNoteViewTouch.scroll_deltaPosition = Vector3.zero;
        string view = Path.Combine(GameServer.Root, "Assets", "Scenes", "NoteEditor", "UI Root.prefab.json");
        Object.Instantiate(Assets.LoadPrefab("UI Root", File.ReadAllText(view)));
        // A few frames are run before the singleton is read, so the line returned is the one the
        // loaded view set up.
        UnityPlayer.RunFrames(3);
        return JwNoteLine.Instance;
    }

    /// <summary>The screen pixel at the middle of a cell, where the view shows it now.</summary>
    static Vector2 Cell(JwNoteLine line, int row, int col)
    {
        Rect area = line.GetViewArea();
        Vector2 size = line.GetFrameManager().GetFrameSize();
        Vector3 scroll = JwNoteViewTouch.sum_scroll_Delta;
        // Rows grow downward, so the row offset is subtracted from the area's top edge, while
        // columns add to its left edge. Scroll is taken off both axes, and half the screen is
        // added to move from centre-origin view coordinates to screen pixels. With area.x -360, a
        // 45-wide frame, no scroll and a 720-wide screen, column 0 lands at pixel 22.5.
        return new Vector2(area.x + (col + 0.5f) * size.x - scroll.x + Screen.width / 2f, area.y - (row + 0.5f) * size.y - scroll.y + Screen.height / 2f);
    }

    static void Fingers(TouchPhase phase, params Vector2[] at)
    {
        // Each finger id is its index in the array, so the same index keeps the same finger from
        // one phase to the next.
        Input.SetTouches(at.Select((p, i) => new Touch { fingerId = i, phase = phase, position = p }).ToArray());
        UnityPlayer.Step();
    }

    static void Stroke(Vector2[] from, Vector2[] to, int steps = 10)
    {
        Fingers(TouchPhase.Began, from);
        // Finger i moves from from[i] to to[i] in equal fractions s/steps and reaches its target
        // on the last Moved frame. With steps 0, as in Tap, no Moved frame is sent at all.
        for (int s = 1; s <= steps; s++) Fingers(TouchPhase.Moved, from.Select((f, i) => Vector2.Lerp(f, to[i], (float)s / steps)).ToArray());
        Fingers(TouchPhase.Ended, to);
        // The touches are cleared and one more frame is stepped, so the next gesture starts with
        // no finger down.
        Input.SetTouches();
        UnityPlayer.Step();
    }

    static void Tap(JwNoteLine line, int row, int col) { Stroke(new[] { Cell(line, row, col) }, new[] { Cell(line, row, col) }, 0); }

    /// <summary>
    /// The button's onClick is called directly rather than touched, then a frame is stepped so the
    /// editor reacts.
    /// </summary>
    static void Click(string button) { GameObject.Find(button).GetComponent<Button>().onClick.Invoke(); UnityPlayer.Step(); }

    static string Notes(JwNoteLine line) { return string.Join(" ", line.GetKeyList().Select(k => k.RowId + "," + k.ColId)); }

    /// <summary>
    /// First throws if no AudioSource on the piano has a clip of that name.
    /// </summary>
    static AudioSource Key(string name) { return GameObject.Find("Piano").GetComponents<AudioSource>().First(a => a.clip.name == name); }

    [Fact]
    public void TapOnAnEmptyCellAddsANoteThatSoundsAndTapAgainRemovesIt()
    {
        JwNoteLine line = Open();
        int top = line.GetInstrumentManager().GetMiddleId();

        Tap(line, top + 1, 3);

        Assert.Equal((top + 1) + ",3", Notes(line));
        Assert.NotNull(GameObject.Find("Marker " + (top + 1) + ",3"));
        // The tapped cell makes the matching piano clip play.
        Assert.True(Key("0D#").isPlaying);

        Tap(line, top + 1, 3);

        Assert.Equal("", Notes(line));
        Assert.Null(GameObject.Find("Marker " + (top + 1) + ",3"));
        // Removing a note clears its frame as well as its marker.
        Assert.Null(line.GetFrameManager().GetFrame(top + 1, 3));
    }

    [Fact]
    public void UndoAndRedoGoThroughCommandManagerInOrderAndANewEditClearsRedo()
    {
        JwNoteLine line = Open();
        Tap(line, 41, 1);
        Tap(line, 42, 2);
        Tap(line, 43, 3);

        Click("UndoButton");
        Assert.Equal("41,1 42,2", Notes(line));
        Click("UndoButton");
        Assert.Equal("41,1", Notes(line));
        Click("RedoButton");
        Assert.Equal("41,1 42,2", Notes(line));

        // A fresh edit after an undo drops the redo entry for 43,3, so the Redo click that follows
        // changes nothing.
        Tap(line, 44, 4);
        Click("RedoButton");
        Assert.Equal("41,1 42,2 44,4", Notes(line));
    }

    [Fact]
    public void PlayMovesTheBarColumnByColumnSoundingTheNotesItCrossesAndStopEndsIt()
    {
        JwNoteLine line = Open();
        Tap(line, 41, 2);
        Transform bar = GameObject.Find("PlayBar").transform;
        float start = bar.localPosition.x, width = line.GetFrameManager().GetFrameSize().x;
        UnityPlayer.RunSeconds(1.5f);

        Click("PlayButton");
        var columns = new System.Collections.Generic.List<float>();
        bool sounded = false;
        for (int i = 0; i < 150; i++)
        {
            UnityPlayer.Step();
            // Each sample is the bar's offset in frame widths, rounded to three places. The
            // Distinct check below then needs exactly the whole numbers 0 to 10 in that order, so
            // the bar may only jump by whole columns.
            columns.Add((float)System.Math.Round((bar.localPosition.x - start) / width, 3));
            // Column 2 holds the note tapped at 41,2, so its key must be playing while the bar is
            // there.
            sounded |= columns[i] == 2 && Key("0D").isPlaying;
        }

        Assert.Equal(Enumerable.Range(0, 11).Select(c => (float)c), columns.Distinct());
        Assert.True(sounded);

        Click("PlayButton");
        UnityPlayer.RunFrames(30);
        // A second Play click stops playback and puts the bar back where it started.
        Assert.Equal(start, bar.localPosition.x);
    }

    [Fact]
    public void DragScrollsTheGridWithinItsLimits()
    {
        JwNoteLine line = Open();
        Vector3 before = JwNoteViewTouch.sum_scroll_Delta;

        // The drag runs left and up, which raises scroll x and lowers scroll y. Time is run on
        // after the release before the scroll is read.
        Stroke(new[] { new Vector2(600, 300) }, new[] { new Vector2(100, 1100) });
        UnityPlayer.RunSeconds(2f);

        Vector3 after = JwNoteViewTouch.sum_scroll_Delta;
        Assert.True(after.x > before.x && after.y < before.y);
        Assert.Equal(0, Notes(line).Length);

        Stroke(new[] { new Vector2(100, 1100) }, new[] { new Vector2(700, 100) });
        Stroke(new[] { new Vector2(100, 1100) }, new[] { new Vector2(700, 100) });
        UnityPlayer.RunSeconds(2f);
        // Two drags to the right and down push x past its limit, and it stops at 0.
        Assert.Equal(0f, JwNoteViewTouch.sum_scroll_Delta.x);
    }

    [Fact]
    public void PinchInZoomsTheGridOutAndPinchOutZoomsItBackIn()
    {
        JwNoteLine line = Open();
        Tap(line, 41, 10);
        Transform marker = GameObject.Find("Marker 41,10").transform;
        float width = marker.localScale.x, x = marker.localPosition.x;
        Vector2 centre = Cell(line, 43, 8);

        // The fingers start 300 pixels apart and end 270 apart, a pinch in. This lowers the zoom
        // below 1, scales the marker by that zoom and moves it left.
        Stroke(new[] { centre - new Vector2(150, 0), centre + new Vector2(150, 0) }, new[] { centre - new Vector2(135, 0), centre + new Vector2(135, 0) });

        float zoom = JwNoteViewTouch.zoomPinch;
        Assert.InRange(zoom, 0.01f, 0.99f);
        Assert.Equal(width * zoom, marker.localScale.x, 3);
        Assert.True(marker.localPosition.x < x);

        Stroke(new[] { centre - new Vector2(135, 0), centre + new Vector2(135, 0) }, new[] { centre - new Vector2(150, 0), centre + new Vector2(150, 0) });
        // The reverse stroke brings the zoom back to 1.
        Assert.Equal(1f, JwNoteViewTouch.zoomPinch, 3);
    }

    [Fact]
    public void SaveWritesTheNotesAsJsonToAFileNamedByTheDate()
    {
        JwNoteLine line = Open();
        Tap(line, 41, 1);
        Tap(line, 44, 5);
        string folder = Path.Combine(Application.persistentDataPath, "SaveNote");
        // Files already present are noted, so the saved file is found by set difference; Single
        // fails unless exactly one file is new.
        var old = Directory.Exists(folder) ? Directory.GetFiles(folder) : new string[0];

        Click("SaveButton");

        string file = Directory.GetFiles(folder).Except(old).Single();
        string json = File.ReadAllText(file);
        File.Delete(file);
        Assert.Matches(@"^20\d{12}\.txt$", Path.GetFileName(file));
        // A byte order mark, if written, is trimmed before the JSON text is compared.
        Assert.Equal("[{\"row\":41,\"col\":1,\"value\":60},{\"row\":44,\"col\":5,\"value\":60}]", json.Trim().TrimStart('\uFEFF'));
    }

    [Fact]
    public void ASaveThatCannotWriteItsFileSaysSo()
    {
        JwNoteLine line = Open();
        Tap(line, 41, 1);
        string data = System.Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
        string dir = Directory.CreateTempSubdirectory("editor").FullName;
        // A plain file takes the SaveNote folder's name, so the save cannot create its folder
        // there.
        File.WriteAllText(Path.Combine(dir, "SaveNote"), "a file where the folder goes");
        // The test relies on the persistent data path following this variable. The finally block
        // restores it and deletes the folder even when the assertion fails.
        System.Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dir);
        try { Assert.False(line.SaveAllNoteLocal()); }
        finally { System.Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", data); Directory.Delete(dir, true); }
    }

    [Fact]
    public void ScrollingToAColumnAndRowPutsThatCellAtTheTopLeft()
    {
        JwNoteLine line = Open();
        Rect area = line.GetViewArea();

        line.ScrollToPositionIdx(3, 41);
        UnityPlayer.Step();

        Vector3 scroll = JwNoteViewTouch.sum_scroll_Delta;
        // The probes sit one pixel inside the view's top-left corner, so they read the cell now
        // shown there.
        Assert.Equal(3, line.GetFrameManager().GetColSimple(area.x + 1, scroll.x));
        Assert.Equal(41, line.GetFrameManager().GetRowSimple(area.y - 1, scroll.y));
    }

    [Fact]
    public void ACellIsFoundFromAPositionWithTheScrollAddedAndItsFrameIsTheUnscrolledCell()
    {
        var frames = new FrameManager();
        frames.SetViewArea(new Rect(-360, 540, 720, -1080));
        frames.SetFrameSize(new Vector2(45, 180));

        // Each row is 180 high and is counted down from the top edge at 540. Thus 539 is row 0 and
        // 360, exactly one frame down, is row 1.
        Assert.Equal(0, frames.GetRowSimple(539, 0));
        Assert.Equal(0, frames.GetColSimple(-359, 0));
        Assert.Equal(1, frames.GetRowSimple(360, 0));
        Assert.Equal(1, frames.GetColSimple(-315, 0));
        // Scroll -540 adds three rows. From 539, 1 + 540 = 541 pixels down falls in row index 3.
        // In the same way, column scroll 90 moves -359 to 91 pixels from the left edge, which is
        // column 2.
        Assert.Equal(3, frames.GetRowSimple(539, -540));
        Assert.Equal(2, frames.GetColSimple(-359, 90));

        frames.AddFrame(3, 2);
        // Row 3, column 2 gives x = -360 + 2·45 = -270 and y = 540 - 3·180 = 0, with the negative
        // height of the view area.
        Assert.Equal(new Rect(-270, 0, 45, -180), frames.GetFrame(3, 2).frameRect);
        // Arguments are row then column, so the transposed cell was never added.
        Assert.Null(frames.GetFrame(2, 3));
    }

    [Fact]
    public void ScrollStopsAtTheLeftEdgeAtTheFirstRowAndWhereTheLastSixRowsShow()
    {
        JwNoteLine line = Open();
        float h = line.GetFrameManager().GetFrameSize().y;

        JwNoteViewTouch.sum_scroll_Delta = new Vector3(-50, 100);
        UnityPlayer.Step();
        // Negative x and positive y are both clamped to zero.
        Assert.Equal(Vector3.zero, JwNoteViewTouch.sum_scroll_Delta);

        JwNoteViewTouch.sum_scroll_Delta = new Vector3(5000, -100000);
        UnityPlayer.Step();
        // x at 5000 is kept as it is, while y is stopped at -82 frame heights.
        Assert.Equal(new Vector3(5000, -82 * h), JwNoteViewTouch.sum_scroll_Delta);
    }

    [Fact]
    public void UndoTurnsARemovalBackIntoTheNoteAndStopsWhenNothingIsLeft()
    {
        JwNoteLine line = Open();
        Tap(line, 41, 1);
        Tap(line, 41, 1);

        // The two taps added and then removed the note, so one undo brings it back. Of the next
        // two undos, the first removes the add and the second finds no history left.
        Click("UndoButton");
        Assert.Equal("41,1", Notes(line));
        Click("UndoButton");
        Click("UndoButton");
        Assert.Equal("", Notes(line));
        Click("RedoButton");
        Assert.Equal("41,1", Notes(line));
        // Redo replays the add and then the removal; the third redo has nothing left to replay.
        Click("RedoButton");
        Click("RedoButton");
        Assert.Equal("", Notes(line));
    }

    [Fact]
    public void AColumnHoldsTenNotesAtMostAndARefusedNoteIsNotUndone()
    {
        JwNoteLine line = Open();
        // Eleven notes are tried in column 0, but only ten are kept, so row 40 is refused.
        for (int row = 30; row <= 40; row++) line.AddKey(true, row, 0);

        Assert.Equal(10, line.GetKeyList().Count);
        Assert.Null(line.GetFrameManager().GetFrame(40, 0));
        Click("UndoButton");
        // Undo removes row 39, so the refused row 40 left no command behind.
        Assert.Null(line.GetFrameManager().GetFrame(39, 0));
    }

    [Fact]
    public void PianoKeysAreNamedByBmsOctaveAndNoteEachWithItsSoundAndUnknownNamesHaveNoRow()
    {
        Open();
        InstrumentManager piano = InstrumentManager.Instance;

        Assert.Equal("-4A", piano.GetBMSId(0));
        Assert.Equal("0C", piano.GetBMSId(39));
        Assert.Equal("4C", piano.GetBMSId(87));
        Assert.Equal(40, piano.GetRowId("0C#"));
        Assert.Equal(40, piano.GetRowId("3C#", false));
        // The flat spelling, an octave past the last key and an unknown letter all give -1.
        Assert.Equal(-1, piano.GetRowId("0Db"));
        Assert.Equal(-1, piano.GetRowId("4C#"));
        Assert.Equal(-1, piano.GetRowId("xC"));
        Assert.All(GameObject.Find("Piano").GetComponents<AudioSource>(), a => Assert.NotNull(a.clip));
    }
}

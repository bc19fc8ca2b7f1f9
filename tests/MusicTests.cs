/*
 * Tests the chart and score code in process. BmsParserLoader loads BMS charts, from assets or a
 * temporary file, into a parser whose tempo, bar time and sorted objects are checked, and
 * InGameManager then groups those objects into bars. Other tests check the parser's channel
 * mapping and base-36 ids, Frac, the writer's BPM header and the name converters, the MusicXML
 * copy to the device, and copying and ordering of MusicXml.Domain objects. Private reads
 * non-public fields by reflection, and Load resets UnityPlayer so each chart loads on a fresh
 * engine.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Mid2BMS;
using MusicXml.Domain;
using UnityEngine;
using Xunit;

/// <summary>Music files: BMS charts and MusicXML scores (in process, on the engine stand-in).</summary>
[Collection("UnityPlayer")]
public class MusicTests
{
    static T Private<T>(object target, string field)
    {
        // A misspelled field name gives null from GetField and fails here; T must match the
        // field's type for the unboxing cast.
        return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
    }

    static BmsParserLoader Load(string chart)
    {
        UnityPlayer.Reset();
        var loader = new GameObject("Chart").AddComponent<BmsParserLoader>();
        bool called = false;
        // LoadFile must call back before it returns, since the flag is checked right after the
        // call.
        loader.LoadFile(chart, () => called = true);
        Assert.True(called);
        return loader;
    }

    /// <summary>A chart written to a temporary file, loaded by its path without the extension.</summary>
    static BMSParser LoadText(string text)
    {
        // A fresh folder per call keeps charts apart; it is deleted in the finally, after the
        // parser has already read the chart.
        string dir = Path.Combine(Path.GetTempPath(), "music-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "chart.bms"), text);
        try { return Load(Path.Combine(dir, "chart")).GetBMSParser(); }
        finally { Directory.Delete(dir, true); }
    }

    [Fact]
    public void LoadingTheSampleChartGivesItsTempoBarTimeAndSortedObjects()
    {
        var loader = Load("Bms/sample");

        Frac bpm = loader.GetFracBPM();
        Assert.Equal((1L, 2L), (bpm.n, bpm.d));
        Assert.Equal(2.0, Private<double>(loader, "barTime"));
        var objects = loader.Getm_listBmo().Select(o => (o.bar, o.ch, o.wav, o.t.n, o.t.d)).ToList();
        // Objects come sorted by bar and then position: the two objects at bar 1 position 0
        // precede those at 1/2 and 3/4.
        Assert.Equal(new[] { (1, 11, 1, 0L, 1L), (1, 12, 10, 0L, 1L), (1, 11, 2, 1L, 2L), (1, 11, 1, 3L, 4L), (2, 11, 2, 1L, 2L) }, objects);
        Assert.Equal(2, loader.GetBMSParser().LastBarIdx);
        Assert.Equal("g4.wav", loader.GetBMSParser().GetWaveFileName(10));
        Assert.Equal("#000\t12/16\t#WAV01", loader.Getm_listBmo()[3].ToString());
    }

    [Fact]
    public void InGameManagerPutsTheChartsObjectsIntoTheirBars()
    {
        var loader = Load("Bms/sample");
        var host = new GameObject("InGameManager");
        host.SetActive(false);
        var manager = host.AddComponent<InGameManager>();
        // The host stays inactive, and AddBmoToBar works from the two private fields set here by
        // reflection.
        typeof(InGameManager).GetField("m_parserLoader", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(manager, loader);
        typeof(InGameManager).GetField("m_listBmo", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(manager, loader.Getm_listBmo());

        manager.AddBmoToBar();

        var bars = Private<List<BMSBarObject>>(manager, "m_listBmBar");
        // Bars run from 0 to the last bar index 2, so bar 0 exists with no objects; a channel a
        // bar lacks gives null, not an empty list.
        Assert.Equal(new[] { 0, 1, 2 }, bars.Select(b => b.barIdx));
        Assert.Empty(bars[0].GetAllListOfChannelBMO());
        Assert.Equal(new[] { 1, 2, 1 }, bars[1].GetListOfBMO(11).Select(o => o.wav));
        Assert.Equal(10, Assert.Single(bars[1].GetListOfBMO(12)).wav);
        Assert.Null(bars[2].GetListOfBMO(12));
    }

    [Fact]
    public void LoadingAgainUsesTheParserAlreadyOnTheObject()
    {
        var loader = Load("Bms/sample");
        var parser = loader.GetBMSParser();

        // A second load reuses the same BMSParser component and replaces its objects: the count
        // stays 5 instead of growing to 10.
        loader.LoadFile("Bms/sample", () => { });

        Assert.Same(parser, loader.GetBMSParser());
        Assert.Single(loader.GetComponents<BMSParser>());
        Assert.Equal(5, loader.Getm_listBmo().Count);
    }

    [Fact]
    public void AChartWithoutBpmRunsAt130AndBadLinesAreSkipped()
    {
        // With no #BPM the tempo is 130. "#WAVZZ" has no file name, the odd-length, bad-character,
        // bad-channel and non-number bar-length lines are dropped, and 00 pairs make no object.
        // Channel 03's "78" reads as hexadecimal, 120, while channel 11's "01" is base 36. No
        // later bar survives, so the last bar index stays 0.
        var parser = LoadText("#WAV01 a.wav\n#WAVZZ\n#00011:0100\n#00111:010\n#00211:01G?\n#0031X:01\n#00402:abc\n#00003:7800\n");

        Assert.Equal(130, parser.BPM);
        Assert.Equal(new[] { (11, 1), (3, 120) }, parser.Getm_listBmo().Select(o => (o.ch, o.wav)));
        Assert.Equal(0, parser.LastBarIdx);
        Assert.Equal(string.Empty, parser.GetWaveFileName(1295));
        Assert.Equal(string.Empty, parser.GetWaveFileName(2));
    }

    [Fact]
    public void ABarLengthLineGivesNoObjectsButCountsAsABar()
    {
        // The bar-length line at bar 5 adds no object yet raises the last bar index to 5; the one
        // note is the last of eight pairs, at 7/8.
        var parser = LoadText("#BPM 150.5\n#00502:0.5\n#00111:0000000000000001\n");

        Assert.Equal(150.5, parser.BPM);
        Assert.Equal(5, parser.LastBarIdx);
        var only = Assert.Single(parser.Getm_listBmo());
        Assert.Equal((7L, 8L), (only.t.n, only.t.d));
        Assert.Equal((14L, 16L), (only.Numerator, only.Denominator));
    }

    [Fact]
    public void ChannelsMapToTheirObjectTypesAndIdsToBase36()
    {
        Assert.Equal(BMSObjectType.Bgm, new BMSObject(0, 1, 1, 0).Type);
        Assert.Equal(BMSObjectType.Bpm, BMSParser.BMSChannelToObjectType(3));
        Assert.Equal(BMSObjectType.Note, BMSParser.BMSChannelToObjectType(29));
        Assert.Equal(BMSObjectType.InvisibleNote, BMSParser.BMSChannelToObjectType(31));
        Assert.Equal(BMSObjectType.LongNote, BMSParser.BMSChannelToObjectType(51));
        Assert.Equal(BMSObjectType.Unknown, BMSParser.BMSChannelToObjectType(20));
        Assert.Equal(BMSObjectType.Unknown, BMSParser.BMSChannelToObjectType(70));
        // Ids are two base-36 digits: 35 → "0Z", 36 → "10", and 1295 = 35 × 36 + 35 → "ZZ".
        Assert.Equal(new[] { "01", "0Z", "10", "ZZ" }, new[] { 1, 35, 36, 1295 }.Select(BMSParser.IntToHex36Upper));
    }

    [Fact]
    public void FractionsReduceCompareAndScale()
    {
        // The sign moves to the numerator and the fraction is reduced: 2/-4 becomes -1/2.
        var half = new Frac(2, -4);
        Assert.Equal((-1L, 2L), (half.n, half.d));
        Assert.True(new Frac(1, 3).CompareTo(new Frac(2, 5)) < 0);
        Assert.Equal(0, new Frac(3, 6).CompareTo(new Frac(1, 2)));
        Assert.Equal(3.0, new Frac(3, 4) * 4.0);
        Frac zero = 0;
        Assert.Equal(0.0, (double)zero);
        // Objects at bar 0 and bar 7 compare equal here, so this comparison looks only at the
        // positions 1/2 and 2/4.
        Assert.Equal(0, new BMSObject(0, 11, 1, new Frac(1, 2)).CompareTo(new BMSObject(7, 12, 2, new Frac(2, 4))));
    }

    [Fact]
    public void TheWriterClampsTheBpmHeaderAndNamesConvertToJasoAndEnglish()
    {
        var writer = new BMSWriter();
        var headers = Private<Dictionary<string, string>>(writer, "headerList_dic");
        // The BPM header is clamped into 0..1000: 1500 is stored as "1000" and -5 as "0".
        writer.AddBPMValue(1500);
        Assert.Equal("1000", headers["#BPM"]);
        writer.AddBPMValue(-5);
        Assert.Equal("0", headers["#BPM"]);

        // Syllables split into their jamo and other characters stay as they are; conjoining jamo
        // (U+1100 block) convert as well.
        Assert.Equal("ㄱㅏㄱㄱㅏa", BmsParserLoader.hangulToJaso("각가a"));
        Assert.Equal("gagkㅤ", BmsParserLoader.convertToEnglishforSingleChar("ㄱㅏㄱㄳㅤ"));
        Assert.Equal("gak", BmsParserLoader.convertToEngSingleCharAscii("\u1100\u1161\u11A8"));
    }

    [Fact]
    public void LoadXmlCopiesTheScoreToTheDeviceThenCallsBack()
    {
        UnityPlayer.Reset();
        string file = Path.Combine(Application.persistentDataPath, "MusicXml", "sample.xml");
        // The file is deleted first, so the callback's File.Exists proves LoadXml wrote it before
        // calling back.
        if (File.Exists(file)) File.Delete(file);
        var helper = new GameObject("Xml").AddComponent<MusicXmlLoaderHelper>();
        bool written = false;

        helper.LoadXml("sample", () => written = File.Exists(file));

        Assert.True(written);
        Assert.Equal(File.ReadAllText(Path.Combine(Assets.Root, "Resources", "MusicXml", "sample.xml")), File.ReadAllText(file));
    }

    [Fact]
    public void CopyScoreMakesAnIndependentDeepCopy()
    {
        var origin = new Score { MovementTitle = "Sample", Identification = new Identification { Composer = "me" } };
        var measure = new Measure { Number = 1 };
        measure.MeasureNotes.Add(new Note { Measure = 1, Pitch = new Pitch { Step = 'C', Octave = 4 } });
        // The same Note is reachable both from MeasureNotes and from the measure element, so the
        // copy must keep that one shared object.
        measure.MeasureElements.Add(new MeasureElement { Type = MeasureElementType.Note, Element = measure.MeasureNotes[0] });
        origin.Parts.Add(new Part { Id = "P1", Measures = { measure } });
        origin.Repeats.Add(new Repeat { repeatEndingList = { new EndingRepeat(1, 2, 3) } });
        var asset = ScriptableObject.CreateInstance<ScoreObject>();

        asset.CopyScore(origin);
        // Changing the origin after copying must not reach the copy: octave, composer and repeat
        // endings stay as copied.
        origin.Parts[0].Measures[0].MeasureNotes[0].Pitch.Octave = 5;
        origin.Identification.Composer = "other";
        origin.Repeats[0].repeatEndingList.Clear();

        var copy = asset.score;
        var note = copy.Parts[0].Measures[0].MeasureNotes[0];
        Assert.Equal(4, note.Pitch.Octave);
        Assert.Same(note, copy.Parts[0].Measures[0].MeasureElements[0].Element);
        Assert.Equal("me", copy.Identification.Composer);
        Assert.Equal(3, copy.Repeats[0].repeatEndingList[0].EndMeasure);
        Assert.Equal("Sample", copy.MovementTitle);
    }

    [Fact]
    public void NotesOrderByMeasurePositionThenDurationAndPitchesNameTheirBmsKey()
    {
        var notes = new List<Note>
        {
            new Note { Measure = 2, Xpos = 0, Duration = 1 },
            new Note { Measure = 1, Xpos = 5, Duration = 1 },
            new Note { Measure = 1, Xpos = 0, Duration = 4 },
            new Note { Measure = 1, Xpos = 0, Duration = 2 },
        };
        // Sorting is by measure, then x position, then duration, all ascending.
        notes.Sort();
        Assert.Equal(new[] { (1, 0f, 2), (1, 0f, 4), (1, 5f, 1), (2, 0f, 1) }, notes.Select(n => (n.Measure, n.Xpos, n.Duration)));

        Assert.Equal("0C", new Pitch { Step = 'C', Octave = 4 }.BMSPitch);
        Assert.Equal("-1B", new Pitch { Step = 'C', Octave = 4, Alter = -1 }.BMSPitch);
        Assert.Equal("2C", new Pitch { Step = 'B', Octave = 5, Alter = 1 }.BMSPitch);
        // A step outside the note names has no BMS key, so BMSPitch is null.
        Assert.Null(new Pitch { Step = 'H', Octave = 4 }.BMSPitch);
    }

    [Fact]
    public void CopyingARepeatAppendsItsEndingsAsNewObjects()
    {
        var origin = new Repeat { StartMeasure = 3, EndMeasure = 8, repeatEndingList = { new EndingRepeat(1, 6, 7), new EndingRepeat(2, 8, 8) } };
        var copy = new Repeat { repeatEndingList = { new EndingRepeat() } };

        // Copy takes the start and end measures but appends the origin's endings after the
        // existing one, (1, 1, 1), instead of replacing it, and makes new ending objects.
        copy.Copy(origin);

        Assert.Equal((3, 8), (copy.StartMeasure, copy.EndMeasure));
        Assert.Equal(new[] { (1, 1, 1), (1, 6, 7), (2, 8, 8) }, copy.repeatEndingList.Select(e => (e.Idx, e.StartMeasure, e.EndMeasure)));
        Assert.NotSame(origin.repeatEndingList[0], copy.repeatEndingList[1]);
    }
}

/*
 * Converts MusicXML-style pitch data (octave, step letter, semitone alter) into piano note
 * strings. It also maps 88-key row ids and note names onto a shared twelve-name chromatic list.
 * Row 0 lines up with A through Idx_start.
 */
using UnityEngine;

public class PianoUtil
{
    public const int Idx_start = 9;
    public const int Idx_maxCount = 88;

    static public string ConvertMxlToPiano(int octave, string step, int alter)
    {
        if (noteName_normal.IndexOf(step.ToUpper()) > -1)
        {
            int stepIndex = noteName_normal.IndexOf(step.ToUpper());
            // Alter shifts within the chromatic list; results past either end wrap and move the
            // octave, for example octave 4, "c", alter -1 gives index 11 "B" and returns "3B".
            if (stepIndex + alter >= 0 && stepIndex + alter < noteName_normal.Count)
            {
                // The octave number comes first and the note name second, as in "4C#".
                return octave + noteName_normal[stepIndex + alter];
            }
            else if (stepIndex + alter < 0)
            {
                int noteIndex = noteName_normal.Count + (stepIndex + alter);
                octave--;
                return octave + noteName_normal[noteIndex];
            }
            else if (stepIndex + alter >= noteName_normal.Count)
            {
                int noteIndex = (stepIndex + alter) - noteName_normal.Count;
                octave++;
                return octave + noteName_normal[noteIndex];
            }
        }
        // Null means the step letter is not one of the listed names, for example a flat spelling
        // such as "Db".
        return null;
    }

    static public System.Collections.Generic.List<string> noteName_normal = new System.Collections.Generic.List<string> { "C", "C#", "D", "D#", "E", "F", "F#", "G", "G#", "A", "A#", "B" };

    public static string GetMusicNoteName(int rowId)
    {
        if (rowId < Idx_maxCount)
        {
            // Adding 9 aligns row 0 with "A"; for example row 3 gives (3+9)%12 = 0, "C".
            int noteIndex = (rowId + Idx_start) % noteName_normal.Count;
            return noteName_normal[noteIndex];
        }
        return null;
    }

    public static int NoteNameToIndex(string noteName)
    {
        if (string.IsNullOrEmpty(noteName))
            return -1;

        for (int i = 0; i < noteName_normal.Count; i++)
        {
            // Comparison ignores case, so "c#" matches "C#".
            if (noteName_normal[i].ToLower() == noteName.ToLower())
                return i;
        }

        return -1;
    }
}

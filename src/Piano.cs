using UnityEngine;

/// <summary>
/// The piano: 88 keys from A0 (row 0) up, each with its own source so that keys sound together.
/// A key's BMS id is its octave counted from C4 as 0, then its note name ("0C" is middle C, "-4A"
/// the lowest key); its sound is the clip Sound/Piano/ of that name.
/// </summary>
public class Piano : InstrumentBase
{
    private const string SoundPath = "Sound/Piano/";

    private const int BmsOctaveOffset = 4;

    private AudioSource[] m_keys;

    public override void InitInstrument()
    {
        maxKey = PianoUtil.Idx_maxCount;
        if (m_keys != null)
        {
            return;
        }
        m_keys = new AudioSource[maxKey];
        for (int i = 0; i < maxKey; i++)
        {
            m_keys[i] = gameObject.AddComponent<AudioSource>();
            m_keys[i].playOnAwake = false;
            m_keys[i].clip = Resources.Load<AudioClip>(SoundPath + GetBMSId(i));
        }
    }

    /// <summary>
    /// A row outside the keys (-1 for a name no key has) sounds nothing.
    /// </summary>
    public override void PlayKey(int ikey)
    {
        if (ikey >= 0 && ikey < maxKey)
        {
            m_keys[ikey].Play();
        }
    }

    public override void PlayKeyIngame(int ikey)
    {
        PlayKey(ikey);
    }

    public override string GetBMSId(int row)
    {
        int octave = (row + PianoUtil.Idx_start) / PianoUtil.noteName_normal.Count - BmsOctaveOffset;
        return octave + PianoUtil.GetMusicNoteName(row);
    }

    /// <summary>
    /// The row of a BMS id, as "0C#" gives 40; without useOctave the note is taken in octave 0.
    /// -1 when no key has that name.
    /// </summary>
    public override int GetRowId(string strId, bool useOctave = true)
    {
        if (string.IsNullOrEmpty(strId))
        {
            return -1;
        }
        int nameLength = strId.EndsWith("#") ? 2 : 1;
        int note = PianoUtil.NoteNameToIndex(strId.Substring(System.Math.Max(0, strId.Length - nameLength)));
        int octave = 0;
        if (note < 0 || (useOctave && !int.TryParse(strId.Substring(0, strId.Length - nameLength), out octave)))
        {
            return -1;
        }
        int row = (octave + BmsOctaveOffset) * PianoUtil.noteName_normal.Count + note - PianoUtil.Idx_start;
        return row >= 0 && row < maxKey ? row : -1;
    }

    /// <summary>
    /// The top row of the view that has the middle of the keyboard in its centre.
    /// </summary>
    public override int GetMiddleId()
    {
        return maxKey / 2 - JwNoteLine.i_viewableRows / 2;
    }
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One block of the tower: the notes that start together (in every part), its start Level in
/// ticks (240 a quarter note), its length in units of the song's shortest note, its colour and
/// type. A block is data until BlockMgr connects a model to it; its colour counts as set once the
/// model has its material.
/// </summary>
public class Block : MonoBehaviour
{
    public float Level;
    public int Index;
    public int Measure;
    public int MeasureSeq;
    public int PosMeasure;
    public float Length;
    public float CurLength;
    public int TopPitch;
    public BLOCK_TYPE Type = BLOCK_TYPE.BLOCK;
    public BLOCK_COLOR Color = BLOCK_COLOR.BLOCK_NONE;
    public BLOCK_GLOW_EFFECT_TYPE Glow = BLOCK_GLOW_EFFECT_TYPE.NONE;
    public BlockOutline outLineObject;
    public bool IsConnected;

    private bool colorSet = false;
    private Dictionary<int, List<string>> pitchDic = new Dictionary<int, List<string>>();

    public bool IsColorSetting()
    {
        return colorSet;
    }

    public Dictionary<int, List<string>> GetPitchDic()
    {
        return pitchDic;
    }

    public void AddPitch(int part, string pitch)
    {
        if (!pitchDic.ContainsKey(part))
        {
            pitchDic.Add(part, new List<string>());
        }
        pitchDic[part].Add(pitch);
    }

    public void CopyFrom(Block other)
    {
        Measure = other.Measure;
        MeasureSeq = other.MeasureSeq;
        PosMeasure = other.PosMeasure;
        Length = CurLength = other.Length;
        TopPitch = other.TopPitch;
        Type = other.Type;
        Color = other.Color;
        foreach (var part in other.pitchDic)
        {
            pitchDic[part.Key] = new List<string>(part.Value);
        }
    }

    /// <summary>
    /// Puts the colour's material on the model's renderers; the block is named after its colour.
    /// </summary>
    public void SetColor(BLOCK_COLOR color, Material material)
    {
        Color = color;
        name = color.ToString().Replace("BLOCK_", string.Empty);
        if (!IsConnected)
        {
            return;
        }
        foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
        {
            r.material = material;
        }
        colorSet = true;
    }
}

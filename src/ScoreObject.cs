/*
 * ScriptableObject that holds a Score, creating an empty one on enable if none exists. CopyScore
 * replaces it with a deep copy.
 */
using MusicXml.Domain;
using UnityEngine;

[System.Serializable]
public class ScoreObject : ScriptableObject
{
    public Score score;

    public void OnEnable()
    {
        if (score == null)
            score = new Score();
    }

    public void CopyScore(Score origin)
    {
        score = UnityQuickSheet.Cloner.DeepCopy<Score>(origin);
    }
}

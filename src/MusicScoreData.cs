/// <summary>
/// One song of the song table (Data/MusicScoreTable): its score asset (MusicScore/FILENAME), the
/// title's localization key, tempo, the level it needs, the accuracy beat length, the number of
/// blocks played (0 for all), a fixed stage time in seconds (0 to take it from the measures) and
/// the clear rewards.
/// </summary>
[System.Serializable]
public class MusicScoreData
{
    public int ID;
    public string FILENAME;
    public string TITLE;
    public string CREDIT;
    public int BPM;
    public int DIFFICULT;
    public int BEAT_LENGTH;
    public int BEAT_COUNT;
    public float CUSTOM_TIME;
    public int EXP;
    public int GOLD;
}

using UnityEngine;
/// 악기 관장

public abstract class InstrumentBase : MonoBehaviour {

    /// <summary>
    /// Set by subclasses; read through InstrumentManager.GetKeyMaxLength.
    /// </summary>
    protected int maxKey;
    public int MaxKey { get{ return maxKey; } }
    // 악기 초기화
    public abstract void InitInstrument();
    // 데모로 연주
    public abstract void PlayKey(int ikey);
    // 인게임에서 연주
    public abstract void PlayKeyIngame(int ikey);
    // BMS 번호 가져옴
    public abstract string GetBMSId(int row);
    // row Id 값 가져옴
    public abstract int GetRowId(string strId, bool useOctave = true);

    // 중간 값 가져옴
    public abstract int GetMiddleId();
}

/*
 * Routes playback, note-id lookups and UI visibility to the first entry of the m_curIntrument
 * array, and reports -1 or an empty string when that array is empty. The component is found
 * through a lazily cached scene lookup. Start initialises every instrument and marks the manager
 * ready through bInit. In-game playback is skipped entirely when the "music_on" preference is
 * stored as 0.
 */
using UnityEngine;

// 전체 악기 관장
public enum InstrumentStyle
{
    Piano,
    Xylophone,
    Drum,
    Guitar
}


public class InstrumentManager : MonoBehaviour {
    private static InstrumentManager _instance;
    public static InstrumentManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // The first get searches the scene and caches the result; if nothing is found the
                // property returns null and searches again on the next access.
                _instance = (InstrumentManager)FindObjectOfType(typeof(InstrumentManager));
                if (_instance == null && Application.isPlaying)
                {
                }
            }
            return _instance;
        }

        set
        {
            // Any assigned value is ignored; assigning only clears the cache so the next get
            // repeats the scene search.
            _instance = null;
        }
    }

    bool m_bInit = false;
    public bool bInit { get { return m_bInit; } }
    InstrumentStyle m_instrumentStyle;
    public InstrumentBase[] m_curIntrument;
    
    void Start()
    {
        ChangeInstrument(InstrumentStyle.Piano);
        // Set after ChangeInstrument so bInit turns true only once the instruments have been
        // initialised.
        m_bInit = true;
    }
   

    // 악기 교체
    public void ChangeInstrument(InstrumentStyle instrumentStyle)
    {
        m_instrumentStyle = instrumentStyle;
        // Every entry is initialised, not just index 0, even though the other methods only ever
        // use index 0.
        for (int i = 0; i < m_curIntrument.Length; i++)
        {
            m_curIntrument[i].InitInstrument();
        }

        // Recentres the note line on the instrument's middle row after a change, if a note line
        // exists.
        if (JwNoteLine.Instance != null)
            JwNoteLine.Instance.ScrollToPositionIdx(0, GetMiddleId());
    }
    // 키 연주
    public void PlayKey(int ikey)
    {
        if (m_curIntrument.Length > 0)
        {
            m_curIntrument[0].PlayKey(ikey);
        }
    }
    // 키 연주
    public void PlayKey(string strkey)
    {
        if (m_curIntrument.Length > 0)
        {
            // A name that does not resolve gives -1, so nothing is played for unknown keys.
            if (GetRowId(strkey) == -1)
                return; 

            m_curIntrument[0].PlayKey(GetRowId(strkey));
        }  
    }
    // 게임에서 연주 이거 쓰셈
    public void PlayKeyIngame(string strkey , bool useOctave = true, int instIdx = 0 , int partIdx = 0)
    {
        // A missing preference counts as on, so sound plays by default until "music_on" is saved
        // as 0.
        int musicOn = 1;
        if (PlayerPrefs.HasKey("music_on"))
        {
            musicOn = PlayerPrefs.GetInt("music_on");
        }
        if (musicOn == 0) return;

        m_curIntrument[0].PlayKeyIngame(GetRowId(strkey, useOctave));
    }

    public string GetBMSId(int ikey)
    {
        if (m_curIntrument.Length > 0)
        {
            return m_curIntrument[0].GetBMSId(ikey);
        }
        return string.Empty;
    }

    public int GetRowId(string strId, bool useOctave = true)
    {
        if (m_curIntrument.Length > 0)
        {
            return m_curIntrument[0].GetRowId(strId, useOctave);
        }
        return -1;
    }

    // 중간값 가져오기
    public int GetMiddleId()
    {
        if (m_curIntrument.Length > 0)
        {
            return m_curIntrument[0].GetMiddleId();
        }
        return -1;
    }
    // 현재 악기 UI 보이기
    public void ShowCurInst()
    {  
       if(m_curIntrument.Length > 0)
        { 
            // Expects the first instrument to carry a PianoUI component, whatever the selected
            // style.
            m_curIntrument[0].GetComponent<PianoUI>().ShowUI();
        }
    }

    // 현재 악기 UI 감추기
    public void HideCurInst()
    {
        if (m_curIntrument.Length > 0)
        {
            m_curIntrument[0].GetComponent<PianoUI>().HideUI();
        }
    }

    public int GetKeyMaxLength()
    {
        if (m_curIntrument.Length > 0)
        {
            return m_curIntrument[0].MaxKey;
        }
        return -1;
    }
}

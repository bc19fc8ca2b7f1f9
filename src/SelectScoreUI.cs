using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The music select list: one item a song of the song table, made from the item template on
/// first show, each named after its score file. It keeps the song chosen for play, which the
/// stage, its window and its results read.
/// </summary>
public class SelectScoreUI : ShowUI
{
    private static SelectScoreUI s_instance;

    public Transform m_listRoot;
    public SelectScoreItem m_itemTemplate;

    private MusicScoreData curScore = null;
    private List<SelectScoreItem> items = new List<SelectScoreItem>();

    public static SelectScoreUI instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = InstantiateUI<SelectScoreUI>("SelectScoreUI");
                s_instance.Hide();
            }
            return s_instance;
        }
    }

    public override void Show()
    {
        gameObject.SetActive(true);
        if (items.Count > 0)
            return;
        foreach (MusicScoreData data in MonoSingleton<MusicScoreMgr>.instance.dataArray)
        {
            SelectScoreItem item = Instantiate(m_itemTemplate, m_listRoot);
            item.name = data.FILENAME;
            item.gameObject.SetActive(true);
            item.SetUI(data);
            items.Add(item);
        }
    }

    public override void Hide()
    {
        gameObject.SetActive(false);
    }

    public MusicScoreData GetCurScore()
    {
        return curScore;
    }

    public void SetCurScore(MusicScoreData data)
    {
        curScore = data;
    }

    public SelectScoreItem GetScoreUIItemByFileName(string fileName)
    {
        return items.Find(item => item.name == fileName);
    }
}

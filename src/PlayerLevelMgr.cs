/// <summary>
/// Converts cumulative experience into a player level using a LevelExp table loaded from Resources
/// when the instance is built. AddExp reads level and experience from PlayerInfo, raises the level
/// past every threshold the new total exceeds, and writes both back. The other methods turn the
/// same table into progress ratios and display text.
/// </summary>
public class PlayerLevelMgr : SingletonTemplate<PlayerLevelMgr>
{
    private LevelExp levelData;
    public PlayerLevelMgr()
    {
        LoadData();
    }
    void LoadData()
    {
        levelData = UnityEngine.Resources.Load<LevelExp>("Data/LevelExp");
    }
    /// <summary>
    /// One call can raise several levels. Example: level 1 with a total of 110 after adding, and
    /// thresholds of 100 then 250, gives level 2. A total exactly equal to a threshold does not
    /// level up.
    /// </summary>
    public void AddExp(long exp)
    {
        bool isSuccessLevelUpCalc = false;
        long playerExp = PlayerInfo.Instance.GetPlayerExp();
        playerExp = exp + playerExp;
        int playerLevel = PlayerInfo.Instance.GetPlayerLevel();
        while (!isSuccessLevelUpCalc)
        {
            long nextLvExp = NextLevelStartExp(playerLevel);
            // The last level has no next level (0): the count stops there.
            if (nextLvExp != 0 && nextLvExp < playerExp)
                playerLevel++;
            else
                isSuccessLevelUpCalc = true;
        }
        PlayerInfo.Instance.SetPlayerLv(playerLevel);
        PlayerInfo.Instance.SetPlayerExp(playerExp);
    }
    /// <summary>
    /// Level n reads row n-1, and only while the table has more than n rows, so the last row's
    /// level returns 0.
    /// </summary>
    public long LevelStartExp(int ilevel)
    {
        if (levelData != null && levelData.dataArray.Length > ilevel)
        {
            return levelData.dataArray[ilevel - 1].LVEXP;
        }
        return 0;
    }
    public long NextLevelStartExp(int ilevel)
    {
        if (levelData != null && levelData.dataArray.Length > ilevel)
        {
            return levelData.dataArray[ilevel - 1].NEXTLVEXP;
        }
        return 0;
    }

    /// <summary>
    /// Returns the fraction of the current level's span: start 100, next 250 and exp 175 give
    /// 75/150 = 0.5.
    /// </summary>
    public float GetPercentageExp(int curLv, long curExp)
    {
        if (levelData != null && levelData.dataArray.Length > curLv)
        {
            long curLvStartExp = LevelStartExp(curLv);
            long nxtLvStartExp = NextLevelStartExp(curLv);
            long curTotalExp = nxtLvStartExp - curLvStartExp;
            long curGetExp = curExp - curLvStartExp;
            if (curTotalExp < 0)
            {
                return 0;
            }

            return (float)curGetExp / curTotalExp;
        }
        return 0;
    }
    public string GetExpStr(int curLv, long curExp)
    {
        if (levelData != null && levelData.dataArray.Length > curLv)
        {
            long curLvStartExp = LevelStartExp(curLv);
            long nxtLvStartExp = NextLevelStartExp(curLv);
            long curTotalExp = nxtLvStartExp - curLvStartExp;
            long curGetExp = curExp - curLvStartExp;
            if (curTotalExp < 0)
            {
                return string.Empty;
            }
            string retStr1 = string.Format("{0:n0}", curGetExp);
            string retStr2 = string.Format("{0:n0}", curTotalExp);

            return retStr1 + " / " + retStr2;
        }
        return string.Empty;
    }
}

/*
 * Holds the player's account state in the shared Instance. That state covers identity, level and
 * experience, currencies, hearts, tutorial and achievement bit sets, profile data and friends,
 * plus gameplay counters for broken blocks, hit accuracy and combos. Server data enters through
 * SetUserInfoJson, which copies known keys into fields and then calls SaveLocal. SaveLocal writes
 * the fields back into the UserJsonRoot dictionary and stores it as JSON under the PlayerPrefs key
 * "saveData", which LoadLocal reads back. Mutators such as SetTutoFinish and AddReward change a
 * field, call SaveLocal, then call REQ_UPDATE_USER, which posts UserJsonRoot and feeds the reply's
 * "result" object back into SetUserInfoJson.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class PlayerInfo : SingletonTemplate<PlayerInfo>
{
    public PlayerInfo()
    {
    }

    public const int PLAYER_HEART_MAX = 15;
    /// <summary>
    /// Starts true, so a new instance counts as a guest until is_guest is read from a server reply
    /// or the local save.
    /// </summary>
    public bool bGuest = true;
    //----------------------------------------localSave
    private ulong uuid; //고유번호
    //Game Base
    private int win = 0;
    private int multi_game = 0;
    /// <summary>
    /// This is the total across all levels, not the amount within the current level; PlayerLevelMgr
    /// compares it against absolute thresholds.
    /// </summary>
    private long playerExp = 0; //경험치
    private int heart = 0;
    DateTime lastHeartUpdateTime;
    private long diamond = 0; //유료 화폐
    private long gold = 0; //무료 화폐

    private ulong brokenBlockCnt = 0;
    private ulong brokenBlackBlockCnt = 0;
    private ulong brokenWhiteBlockCnt = 0;

    private ulong goodCnt = 0;
    private ulong greatCnt = 0;
    private ulong perfectCnt = 0;
    private ulong allComboCnt = 0;
    private ulong continueComboCnt = 0; //연속으로 친 콤보 1->2->3

    private bool IsFirstPlay = false;

    private string clientVer = "0.0.1";
    /// <summary>
    /// One dictionary serves as both the payload REQ_UPDATE_USER posts and the object serialized to
    /// PlayerPrefs. SetUserInfoJson replaces it with the reply object itself, so keys that
    /// SaveLocal never writes, such as social_name or gender, stay in it and still reach the local
    /// save.
    /// </summary>
    public Dictionary<string, object> UserJsonRoot = new Dictionary<string, object>();

    //SERVER SIDE SAVE DATA
    //TutorialInfo
    int completeAllTutorial = 0;
    /// <summary>
    /// This field and completeAllTutorial are bit sets: each TUTORIAL_INDEX or ACHIEVE_INDEX value
    /// is OR-ed in and tested with AND, so one int records every finished step.
    /// </summary>
    int completeAchieve = 0;


    private string social_id = string.Empty;
    private string session_id = "guest_session";
    private string userProfileImg = string.Empty;
    private string userProfileName = string.Empty;
    private int guestId = 1;
    /// <summary>
    /// Set from the server's updated_at; CheckDeviceTimeValid measures the device clock against it.
    /// </summary>
    private System.DateTime lastLoginTime;
    private int playerLevel = 1;
    private int gender = 0;
    private int blockId = -1;
    private const int tutoSize = 16;

    public ulong PerfectCnt { get { return perfectCnt; } }
    public ulong GreatCnt { get { return greatCnt; } }
    public ulong GoodCnt { get { return goodCnt; } }
    public ulong BrokenWhiteBlockCnt { get { return brokenWhiteBlockCnt; } }
    public ulong BrokenBlackBlockCnt { get { return brokenBlackBlockCnt; } }
    public string GetProfileImg { get { return userProfileImg; } }
    public void SetProfileImg(string val) { userProfileImg = val; }

    /// <summary>
    /// Falls back to "Guest" for a null or empty name, so a cleared profile still shows a label.
    /// </summary>
    public string GetProfileName { get { return string.IsNullOrEmpty(userProfileName) ? "Guest" : userProfileName; } }
    public void SetProfileName(string val) { userProfileName = val; }

    public void SetGender(int val) { gender = val; }
    public int GetGender { get { return gender; } }
    public ulong BrokenBlockCnt { get { return brokenBlockCnt; } }

    public System.DateTime LastLoginTime { get { return lastLoginTime; } }

    private List<ulong> friendUidList = new List<ulong>();
    private List<FriendData> friendList = new List<FriendData>();

    /// <summary>
    /// These return the live lists rather than copies, so a caller that adds or removes entries
    /// changes this instance's state.
    /// </summary>
    public List<ulong> FriendUidList { get { return friendUidList; } }
    public List<FriendData> FriendList { get { return friendList; } }


    public string SessionId { get { return session_id; } }
    private string firebase_token = string.Empty;
    /// <summary>
    /// Without a uuid key the method returns before reading any field or saving, though
    /// UserJsonRoot has already been replaced by obj. A uuid that fails to parse becomes 0. Absent
    /// keys leave their fields unchanged. The direct (long) and (bool) casts need values boxed as
    /// exactly those types, as MiniJSON produces for whole numbers and booleans; any other boxed
    /// type throws InvalidCastException.
    /// </summary>
    public void SetUserInfoJson(Dictionary<string, object> obj)
    {
        UserJsonRoot = obj;
        if (UserJsonRoot.ContainsKey("uuid") == false)
        {
            return;
        }
        if (ulong.TryParse(UserJsonRoot["uuid"].ToString(), out uuid) == false)
        {
            uuid = 0;
        }
        if (UserJsonRoot.ContainsKey("is_guest") == true)
        {
            bGuest = (bool)UserJsonRoot["is_guest"];
        }
        if (UserJsonRoot.ContainsKey("win") == true)
        {
            win = System.Convert.ToInt32(UserJsonRoot["win"]);
        }
        if (UserJsonRoot.ContainsKey("multi_game") == true)
        {
            multi_game = System.Convert.ToInt32(UserJsonRoot["multi_game"]);
        }
        if (UserJsonRoot.ContainsKey("user_level") == true)
        {
            playerLevel = System.Convert.ToInt32(UserJsonRoot["user_level"]);
        }
        if (UserJsonRoot.ContainsKey("user_exp") == true)
        {
            playerExp = (long)UserJsonRoot["user_exp"];
        }

        if (UserJsonRoot.ContainsKey("social_id") == true)
        {
            social_id = UserJsonRoot["social_id"].ToString();
        }
        if (UserJsonRoot.ContainsKey("social_name") == true)
        {
            userProfileName = UserJsonRoot["social_name"].ToString();
        }
        if (UserJsonRoot.ContainsKey("profile_image") == true)
        {
            userProfileImg = UserJsonRoot["profile_image"].ToString();
        }
        if (UserJsonRoot.ContainsKey("block_id") == true)
        {
            // Going through ToString lets block_id arrive either as a number or as a numeric
            // string.
            blockId = System.Convert.ToInt32(UserJsonRoot["block_id"].ToString());
        }
        if (UserJsonRoot.ContainsKey("cash") == true)
        {
            diamond = (long)UserJsonRoot["cash"];
        }
        if (UserJsonRoot.ContainsKey("gold") == true)
        {
            gold = (long)UserJsonRoot["gold"];
        }
        if (UserJsonRoot.ContainsKey("heart") == true)
        {
            heart = System.Convert.ToInt32((long)UserJsonRoot["heart"]);
        }
        if (UserJsonRoot.ContainsKey("gender") == true)
        {
            gender = System.Convert.ToInt32(UserJsonRoot["gender"]);
        }
        if (UserJsonRoot.ContainsKey("tutoAllComplete") == true)
        {
            completeAllTutorial = System.Convert.ToInt32(UserJsonRoot["tutoAllComplete"]);
        }
        if (UserJsonRoot.ContainsKey("achieveComplete") == true)
        {
            completeAchieve = System.Convert.ToInt32(UserJsonRoot["achieveComplete"]);
        }
        if (UserJsonRoot.ContainsKey("updated_at") == true)
        {
            lastLoginTime = UnityUtil.GetDateTime(UserJsonRoot["updated_at"].ToString());
            HeartUpdate.instance.SetServerTime(lastLoginTime);
        }

        if (UserJsonRoot.ContainsKey("session_id") == true)
        {
            session_id = UserJsonRoot["session_id"].ToString();
        }
        // Saves the merged state; SaveLocal writes the fields back into the dictionary just
        // received and adds client-side keys such as clientVer and guest_id.
        Instance.SaveLocal();
    }
    /// <summary>
    /// Clears only the bits of index. Example: completeAllTutorial 7 (binary 111) with an index of
    /// value 4 leaves 3 (011). Nothing is saved or sent here.
    /// </summary>
    public void TutorialReset(TUTORIAL_INDEX index)
    {
        completeAllTutorial &= ~((int)index);
    }
    /// <summary>
    /// Performs the same bit test as IsTutorialFinish.
    /// </summary>
    public bool IsBeforeTutorialFinish(TUTORIAL_INDEX index)
    {
        return (completeAllTutorial & (int)index) != 0;
    }
    /// <summary>
    /// True when any bit of index is set, so with a multi-bit index a single finished step is
    /// enough.
    /// </summary>
    public bool IsTutorialFinish(TUTORIAL_INDEX index)
    {

        return (completeAllTutorial & (int)index) != 0;

    }
    public bool IsAchieveFinish(ACHIEVE_INDEX index)
    {
        return (completeAchieve & (int)index) != 0;
    }

    public int GetBlockId()
    {
        return blockId;
    }
    /// <summary>
    /// Resets identity, progress, currencies and both bit sets to a fresh guest. Profile name,
    /// image, gender, session id, block id and guestId are left untouched, and nothing is written
    /// to PlayerPrefs.
    /// </summary>
    public void ClearLocalServerData()
    {
        UserJsonRoot = new Dictionary<string, object>();
        social_id = string.Empty;
        uuid = 0;
        bGuest = true;
        playerLevel = 1;
        playerExp = 0;
        heart = 0;
        gold = 0;
        diamond = 0;
        completeAllTutorial = 0;
        completeAchieve = 0;

    }
    public void DestroyObject()
    {
    }
    /// <summary>
    /// Copies the fields into UserJsonRoot and then stores the whole dictionary as JSON, including
    /// any other keys it already holds. Int fields are boxed as long to match the (long) casts used
    /// when reading. Block, accuracy and combo counters are not written.
    /// </summary>
    public void SaveLocal()
    {
        UserJsonRoot["clientVer"] = clientVer;
        UserJsonRoot["is_guest"] = bGuest;
        UserJsonRoot["guest_id"] = guestId;
        UserJsonRoot["uuid"] = uuid;
        UserJsonRoot["user_level"] = (long)playerLevel;
        UserJsonRoot["user_exp"] = playerExp;
        UserJsonRoot["gold"] = gold;
        UserJsonRoot["cash"] = diamond;
        UserJsonRoot["heart"] = (long)heart;
        UserJsonRoot["tutoAllComplete"] = (long)completeAllTutorial;
        UserJsonRoot["achieveComplete"] = (long)completeAchieve;
        string save = MiniJSON.Json.Serialize(UserJsonRoot);
        PlayerPrefs.SetString("saveData", save);
    }
    /// <summary>
    /// True only when the key exists and holds a non-empty string; whether that string parses as
    /// JSON is not checked.
    /// </summary>
    public bool HasLocalData()
    {
        if (PlayerPrefs.HasKey("saveData") == false) return false;
        string jsonStr = PlayerPrefs.GetString("saveData");
        if (string.IsNullOrEmpty(jsonStr)) return false;
        return true;
    }
    /// <summary>
    /// Restores a subset of fields from "saveData". Heart, social_id, session_id and block_id are
    /// not read, and UserJsonRoot is left as it was. A save without a clientVer key counts as
    /// unusable, and every PlayerPrefs key plus the in-memory state is wiped.
    /// </summary>
    public void LoadLocal()
    {
        string jsonStr = PlayerPrefs.GetString("saveData");
        Dictionary<string, object> localRoot = MiniJSON.Json.Deserialize(jsonStr) as Dictionary<string, object>;
        if (localRoot.ContainsKey("clientVer") == true)
        {
            string ver = localRoot["clientVer"].ToString();
            string[] _array = ver.Split('.');
        }
        else
        {
            ClearLocalSave();
            return;
        }
        if (localRoot.ContainsKey("tutoAllComplete"))
        {
            completeAllTutorial = System.Convert.ToInt32(localRoot["tutoAllComplete"]);
        }
        if (localRoot.ContainsKey("achieveComplete"))
        {
            completeAchieve = System.Convert.ToInt32(localRoot["achieveComplete"]);
        }
        if (localRoot.ContainsKey("uuid") == true)
        {
            if (ulong.TryParse(localRoot["uuid"].ToString(), out uuid) == false)
            {
                uuid = 0;
            }
        }
        if (localRoot.ContainsKey("is_guest") == true)
        {
            bGuest = (bool)localRoot["is_guest"];
        }
        if (localRoot.ContainsKey("guest_id") == true)
        {
            guestId = System.Convert.ToInt32(localRoot["guest_id"]);
        }
        if (localRoot.ContainsKey("user_level") == true)
        {
            playerLevel = System.Convert.ToInt32(localRoot["user_level"]);
        }
        if (localRoot.ContainsKey("user_exp") == true)
        {
            playerExp = (long)localRoot["user_exp"];
        }
        // A null value under any of these three keys is skipped, and the current field value is
        // kept.
        if (localRoot.ContainsKey("profile_image") == true && localRoot["profile_image"] != null)
        {
            userProfileImg = localRoot["profile_image"].ToString();
        }
        if (localRoot.ContainsKey("social_name") == true && localRoot["social_name"] != null)
        {
            userProfileName = localRoot["social_name"].ToString();
        }
        if (localRoot.ContainsKey("gender") == true && localRoot["gender"] != null)
        {
            gender = System.Convert.ToInt32(localRoot["gender"]);
        }
        if (localRoot.ContainsKey("cash") == true)
        {
            diamond = (long)localRoot["cash"];
        }
        if (localRoot.ContainsKey("gold") == true)
        {
            gold = (long)localRoot["gold"];
        }
    }
    /// <summary>
    /// PlayerPrefs.DeleteAll removes every stored key for the app, not just "saveData".
    /// UserJsonRoot becomes an empty dictionary, so a later SaveLocal writes only the keys that
    /// SaveLocal itself sets.
    /// </summary>
    public void ClearLocalSave()
    {
        PlayerPrefs.DeleteAll();
        Instance.ClearLocalServerData();

        brokenBlockCnt = 0;
        brokenBlackBlockCnt = 0;
        brokenWhiteBlockCnt = 0;

        goodCnt = 0;
        greatCnt = 0;
        perfectCnt = 0;
        allComboCnt = 0;
        continueComboCnt = 0;
    }



    /// <summary>
    /// brokenBlockCnt rises on every call, so colors other than black and white raise only the
    /// total.
    /// </summary>
    public void PlusBrokenBlock(BLOCK_COLOR color)
    {
        if (color == BLOCK_COLOR.BLOCK_BLACK)
        {
            brokenBlackBlockCnt++;
        }
        else if (color == BLOCK_COLOR.BLOCK_WHITE)
        {
            brokenWhiteBlockCnt++;
        }
        brokenBlockCnt++;
    }

    /// <summary>
    /// The counts are cumulative: a GREAT also counts as GOOD, and a PERFECT counts as GREAT and
    /// GOOD. Example: one GOOD and one PERFECT give good 2, great 1, perfect 1. Any other type
    /// changes nothing.
    /// </summary>
    public void PlusScore(SCORE_ACCURACY_TYPE type)
    {
        switch (type)
        {
            case SCORE_ACCURACY_TYPE.GOOD:
                goodCnt++;
                break;
            case SCORE_ACCURACY_TYPE.GREAT:
                goodCnt++;
                greatCnt++;
                break;
            case SCORE_ACCURACY_TYPE.PERFECT:
                goodCnt++;
                greatCnt++;
                perfectCnt++;
                break;
        }
    }

    /// <summary>
    /// Clears the same gameplay counters as ClearLocalSave but leaves account data and PlayerPrefs
    /// alone.
    /// </summary>
    public void ResetPlayerInfo()
    {
        brokenBlockCnt = 0;
        brokenBlackBlockCnt = 0;
        brokenWhiteBlockCnt = 0;

        goodCnt = 0;
        greatCnt = 0;
        perfectCnt = 0;
        allComboCnt = 0;
        continueComboCnt = 0;
    }
    /// <summary>
    /// allComboCnt counts every combo step, while continueComboCnt keeps only the longest streak.
    /// </summary>
    public void PlusCombo()
    {
        allComboCnt++;
    }

    /// <summary>
    /// Keeps the maximum: calls with 5, 3 and then 8 leave 8.
    /// </summary>
    public void SetBestCombo(ulong curCombo)
    {
        if (curCombo > continueComboCnt)
        {
            continueComboCnt = curCombo;
        }
    }

    public void LogOut()
    {
    }


    /// <summary>
    /// The order matters: SaveLocal must run before REQ_UPDATE_USER, because the request posts
    /// UserJsonRoot and only SaveLocal copies field values into it.
    /// </summary>
    public void SetTutoFinish(TUTORIAL_INDEX index)
    {
        completeAllTutorial |= (int)index;
        SaveLocal();
        REQ_UPDATE_USER();
    }
    /// <summary>
    /// Same set, save, then send order as SetTutoFinish.
    /// </summary>
    public void SetAchieveRewardComplete(ACHIEVE_INDEX index)
    {
        completeAchieve |= (int)index;
        SaveLocal();
        REQ_UPDATE_USER();
    }
    /// <summary>
    /// Reward types not listed add nothing but still trigger the save and the send.
    /// </summary>
    public void AddReward(RewardType type, int cnt)
    {
        switch (type)
        {
            case RewardType.CASH:
                AddPlayerDiamond(cnt);
                break;
            case RewardType.GOLD:
                AddPlayerGold(cnt);
                break;
            case RewardType.ENERGY:
                AddPlayerHeart(cnt);
                break;
        }
        SaveLocal();
        REQ_UPDATE_USER();
    }

    /// <summary>
    /// Posts UserJsonRoot as it stands, so field changes that SaveLocal has not yet copied in are
    /// not sent. A reply with a "result" object replaces local state through SetUserInfoJson, which
    /// saves again; a reply without one changes nothing.
    /// </summary>
    public void REQ_UPDATE_USER()
    {
        WebManager.Instance.GAME_REQ_UPDATEUSER(PlayerInfo.Instance.UserJsonRoot, (string result) =>
        {
            Dictionary<string, object> root = MiniJSON.Json.Deserialize(result) as Dictionary<string, object>;
            if (root.ContainsKey("result"))
            {
                Dictionary<string, object> resultObj = root["result"] as Dictionary<string, object>;
                PlayerInfo.Instance.SetUserInfoJson(resultObj);
            }

        });
    }

    // 유저 접속용 UUID
    public ulong GetUuid
    {
        get
        {
            return uuid;
        }
    }
    /// <summary>
    /// Changes only the field; the value reaches the save and the server after the next SaveLocal.
    /// </summary>
    public void SetPlayerUId(ulong val)
    {
        uuid = val;
    }

    public string GetPlayerSocialId
    {
        get
        {
            return social_id;
        }
    }

    public void SetPlayerSocialId(string val)
    {
        social_id = val;
    }

    public long GetPlayerGold()
    {
        return gold;
    }

    /// <summary>
    /// Divides by 1000 per step and attaches the matching suffix, printing two decimals unless they
    /// are "00". Examples: 950 gives "950"; 5000 becomes 5.00 and prints "5K"; 1234567 becomes
    /// 1.234567 and prints "1.23Mil"; -2500 gives "-2.50K". The amount passes through a float, so
    /// very large values lose precision.
    /// </summary>
    public string GetGoldK(long _gold)
    {
        float num = _gold;
        String[] SCALE = new String[] { "", "K", "Mil", "Bil", "T" };
        int scale_idx = 0;

        while (Mathf.Abs(num) >= 1000 && scale_idx < SCALE.Length)
        {
            scale_idx++;
            num /= 1000;
        }
        string final_num = string.Format("{0:0.00}", num);
        if (final_num.EndsWith("00")) final_num = string.Format("{0}", (int)num);
        return final_num + SCALE[scale_idx];
    }

    public long GetPlayerCash()
    {
        return diamond;
    }
    public int GetPlayerHeart()
    {
        return heart;
    }

    public int GetPlayerLevel()
    {
        return playerLevel;
    }

    /// <summary>
    /// Adds to the stored level without consulting the level table; AddExp is the path that derives
    /// the level from experience.
    /// </summary>
    public void AddPlayerLevel(int i)
    {
        playerLevel = playerLevel + i;
    }

    public long GetPlayerExp()
    {
        return playerExp;
    }

    public void SetPlayerGold(long Gold)
    {
        gold = Gold;
    }

    /// <summary>
    /// Like the other Add, Use and Set methods here, this changes memory only; the value persists
    /// after SaveLocal.
    /// </summary>
    public void AddPlayerGold(long addGold)
    {
        gold = gold + addGold;
    }

    public void AddPlayerCash(long addCash)
    {
        diamond = diamond + addCash;
    }
    public void UsePlayerGold(long minusGold)
    {
        gold = gold - minusGold;
    }
    public void AddPlayerDiamond(long addDiamond)
    {
        diamond += addDiamond;
    }
    public void AddPlayerHeart(int addHeart)
    {
        heart += addHeart;
    }
    public void SetPlayerExp(long exp)
    {
        playerExp = exp;
    }

    public void SetPlayerLv(int level)
    {
        playerLevel = level;
    }
    /// <summary>
    /// Scans friendList by UId, not friendUidList, checking entries one by one.
    /// </summary>
    public bool CheckAlreadyFriend(ulong uid)
    {
        for (int i = 0; i < friendList.Count; ++i)
        {
            if (friendList[i].UId == uid)
                return true;
        }
        return false;
    }
    /// <summary>
    /// Returns the first match, or null when no friend has that uid.
    /// </summary>
    public FriendData GetFriendByUid(ulong uid)
    {
        for (int i = 0; i < friendList.Count; ++i)
        {
            if (friendList[i].UId == uid)
                return friendList[i];
        }
        return null;
    }
    /// <summary>
    /// Six acts make a chapter, and an act that is a multiple of six moves to the next chapter only
    /// once it is cleared. Example: act 12 gives 3 if cleared and 2 if not, and act 13 gives 3. The
    /// result is clamped to 1..4 and also sent to QuestManager as the chapter page, so this getter
    /// has a side effect.
    /// </summary>
    public int GetPlayerChapter()
    {
        int curAct = QuestManager.GetInstance().CurQuestAct;
        int chapter = 1;
        if (curAct % 6 == 0)
        {
            if (QuestManager.GetInstance().IsClear(curAct))
                chapter = curAct / 6 + 1;
            else
                chapter = curAct / 6;
        }
        else
        {
            chapter = curAct / 6 + 1;
        }
        if (chapter > 4)
        {
            chapter = 4;
        }
        // An uncleared act 0 yields 0, which this floor lifts to 1.
        if (chapter < 1)
        {
            chapter = 1;
        }

        QuestManager.GetInstance().SetChapterPage(chapter);
        return chapter;
    }

    /// <summary>
    /// Returns false when device UTC time is more than five minutes past lastLoginTime; a device
    /// clock that is behind it still passes. If lastLoginTime was never set it holds
    /// DateTime.MinValue, and the check fails.
    /// </summary>
    public bool CheckDeviceTimeValid()
    {
        DateTime dtNow = System.DateTime.UtcNow;
        TimeSpan dif = dtNow - lastLoginTime;
        if (dif.TotalMinutes > 5)
        {
            return false;
        }

        return true;
    }
}

using System;
using System.Collections.Generic;

using UnityEngine;


/// <summary>
/// Holds one stage's data loaded from JSON. Arrays indexed by difficulty use 0 for normal, 1 for
/// hard and 2 for hell, so every per-difficulty JSON array needs at least three entries when all
/// difficulties are playable.
/// </summary>
public class GameStage
{
    public GameMap m_ownerMap;
    #region member-variables

    // set hp factor for boss
    internal int m_nHardLVOffset = 5;
    internal int m_nHellLVOffset = 10;

    // currently wave data
    private GameWave[] m_Wave;

    // maps condition
    private string m_strMapCondition = string.Empty;
    private string m_strStoryCondition = string.Empty;

    // some thing use in UI
    public string m_strMapName;
    public string m_strStageTextShow;

    public int m_nZoneId;
    public int m_nMapId;
    public int m_nStageId;

    private string m_strMapId;                  // map data
    private string m_strPrefabsName;            // prefabs map name

    private string m_strName;

    private string[] m_strTitle;
    private string[] m_strDesc;
    private string m_strType;
    private string m_strCamUse;

    private ItemDrop[] m_ItemDrop;
    private ItemDrop[] m_ItemDropH;
    private ItemDrop[] m_ItemDropHe;

    // money and exp
    int[] m_nEnergy;
    int m_nNumWave;

    int[] m_nMoneyDrop;
    int[] m_nPlayerExp;

    int[] m_nStageExp;
    bool bExpFromStage;

    // number wait for prepare
    int m_nPrepareCount;
    Action m_AccPrepareDone;

    #endregion

    #region Creator
    /// <summary>
    /// Creator from JsonData
    /// </summary>
    /// <param name="jDat"></param>
    public GameStage(LitJson.JsonData jDat)
    {
        // With no "name" key the constructor returns early and leaves m_Wave and the drop arrays
        // null, so most members would throw on such an object.
        if (!GameUtil.JsonDataContainsKey(jDat, "name"))
            return;

        m_strName = jDat["name"].ToString();

        // the title and description may show in many language
        int nCount = jDat["title"].Count;

        m_strTitle = new string[nCount];
        m_strDesc = new string[nCount];

        // The length of "title" sets both arrays, so "desc" must have at least as many entries as
        // "title" or this throws.
        for (int i = 0; i < m_strTitle.Length; i++)
        {
            m_strTitle[i] = jDat["title"][i].ToString();
            m_strDesc[i] = jDat["desc"][i].ToString();
        }

        m_strMapId = jDat["map_id"].ToString();

        LitJson.JsonData jTemp = jDat["condition"];

        m_strMapCondition = jTemp["map_id"].ToString();
        m_strStoryCondition = jTemp["storie"].ToString();

        m_nEnergy = new int[(jDat["en"].Count)];
        LitJson.JsonData jEn = jDat["en"];
        for (int i = 0; i < m_nEnergy.Length; i++)
        {
            m_nEnergy[i] = int.Parse(jEn[i].ToString());
        }

        // Lowercased because the same name is used as the asset bundle key for loading and
        // unloading.
        m_strPrefabsName = jDat["prefab"].ToString().ToLower();

        // camera
        m_strCamUse = jDat["camera"].ToString();

        // exp for stage drop
        LitJson.JsonData jExpDrop = jDat["drop_players_exp"];

        m_nPlayerExp = new int[jExpDrop.Count];
        for (int i = 0; i < jExpDrop.Count; i++)
        {
            m_nPlayerExp[i] = int.Parse(jExpDrop[i].ToString());
        }

        LitJson.JsonData jStgExp = jDat["drop_stage_exp"];

        m_nStageExp = new int[jStgExp.Count];
        for (int i = 0; i < jStgExp.Count; i++)
        {
            m_nStageExp[i] = int.Parse(jStgExp[i].ToString());
        }

        bExpFromStage = bool.Parse(jDat["use_stage_exp"].ToString());

        // type
        m_strType = jDat["type"].ToString();

        // hell and normal monster level offset
        m_nHardLVOffset = int.Parse(jDat["h_offset"].ToString());
        m_nHellLVOffset = int.Parse(jDat["he_offset"].ToString());

        // wave data
        jTemp = jDat["wave"];

        // If "wave" is not an array, m_Wave stays null and m_nNumWave stays 0, and later wave
        // lookups would fail.
        if (jTemp.IsArray)
        {
            m_nNumWave = jTemp.Count;

            m_Wave = new GameWave[m_nNumWave];

            for (int i = 0; i < m_nNumWave; i++)
            {
                m_Wave[i] = new GameWave();
                m_Wave[i].LoadWave(jTemp[i]);
                // The owner must be set before the hard and hell offsets are read through it in
                // SetDataPlayToGameCharacter and GetExp.
                m_Wave[i].m_gStageOwner = this;
            }
        }

        // drop rate for item

        // normal
        jTemp = jDat["item_drop"];

        m_ItemDrop = new ItemDrop[jTemp.Count];

        for (int i = 0; i < jTemp.Count; i++)
        {
            m_ItemDrop[i] = new ItemDrop(jTemp[i]);
        }

        // hell
        jTemp = jDat["item_drop_h"];

        m_ItemDropH = new ItemDrop[jTemp.Count];

        for (int i = 0; i < jTemp.Count; i++)
        {
            m_ItemDropH[i] = new ItemDrop(jTemp[i]);
        }

        // hellish
        jTemp = jDat["item_drop_he"];

        m_ItemDropHe = new ItemDrop[jTemp.Count];

        for (int i = 0; i < jTemp.Count; i++)
        {
            m_ItemDropHe[i] = new ItemDrop(jTemp[i]);
        }

        // money
        m_nMoneyDrop = new int[(jDat["drop_money"].Count)];

        LitJson.JsonData jMoney = jDat["drop_money"];

        for (int i = 0; i < m_nMoneyDrop.Length; i++)
        {
            m_nMoneyDrop[i] = int.Parse(jMoney[i].ToString());
        }
    }

    #endregion

    #region XML_Data_For_New_Version

    /// <summary>
    /// The title of stage depart for each language, this property get data base on current language of player
    /// </summary>
    public string Title
    {
        get
        {
            // Indexes the title by the language number, so every language index must have a title
            // entry.
            return m_strTitle[OptionSetting.GetCurLanguage()];
        }
    }

    /// <summary>
    /// Camera set
    /// </summary>
    public string CamUse
    {
        get
        {
            return m_strCamUse;
        }
    }

    /// <summary>
    /// Map id
    /// </summary>
    public string MapID
    {
        get
        {
            return m_strMapId;
        }
    }

    /// <summary>
    /// Boss id in current wave
    /// </summary>
    public int BossId
    {
        get
        {
            // Reads the shared current wave index, so it is only valid while CurrentWaveId is
            // within 0..m_nNumWave-1.
            return m_Wave[GamePlay.data.CurrentWaveId].nBossId;
        }
    }

    /// <summary>
    /// The energy used
    /// </summary>
    public int EnergyUSe
    {
        get
        {
            return m_nEnergy[m_ownerMap.m_nCurrentDifficult];
        }
    }

    /// <summary>
    /// Money drop with bonus
    /// </summary>
    public int MONEYDROP
    {
        get
        {
            // The bonus is a percent that is truncated toward zero. For example, with a base of
            // 250 and a bonus of 10, it gives 25, so the result is 275.
            int nBonus = (int)((float)m_nMoneyDrop[m_ownerMap.m_nCurrentDifficult] * SceneBattle.m_fBonusMoney / 100.0f);
            return m_nMoneyDrop[m_ownerMap.m_nCurrentDifficult] + nBonus;
        }
    }

    /// <summary>
    /// The name of prefabs model to load from assetbundle
    /// </summary>
    public string PrefabsName
    {
        get
        {
            return m_strPrefabsName;
        }
    }

    /// <summary>
    /// Check if this map can revive
    /// </summary>
    /// <returns></returns>
    public bool IsCanRevive()
    {
        // No disable list means every map can revive.
        if (GameZone.m_lDisRevive == null)
            return true;

        if (GameZone.m_lDisRevive.Contains(MapID))
            return false;

        return true;
    }

    /// <summary>
    /// Data to check if have some cheater
    /// </summary>
    /// <returns></returns>
    public List<byte> Muskcehc()
    {
        List<byte> lData = new List<byte>();

        string strMsk = string.Empty;

        // Wave blocks are appended in wave order, so changing wave order changes the resulting
        // bytes.
        for (int i = 0; i < m_Wave.Length; i++)
        {
            lData.AddRange(m_Wave[i].Muskcehc());
        }

        return lData;
    }

    /// <summary>
    /// Get data of last boss
    /// </summary>
    /// <returns></returns>
    public GameCharacterData GetLastBoss()
    {
        // Assumes at least one wave. BossData returns null when the last wave has no boss.
        return (m_Wave[m_Wave.Length - 1].BossData());
    }

    /// <summary>
    /// Get boss level of last wave
    /// </summary>
    /// <returns></returns>
    public int GetLastBossLV()
    {
        // Unlike GetLastBoss, this has no boss check, so a last wave without a boss indexes
        // m_MonLV at -1 and throws.
        return (m_Wave[m_Wave.Length - 1].BossLevel());
    }

    /// <summary>
    /// Get different level of current item when game drop
    /// </summary>
    /// <param name="iDat">Current item</param>
    /// <returns></returns>
    public string GetDiffThatItemDroped(GameItemData iDat)
    {
        string strRs = string.Empty;

        GameItemData[] arrItm1 = GetItemsDrop(false, 0);
        GameItemData[] arrItm2 = GetItemsDrop(false, 1);
        GameItemData[] arrItm3 = GetItemsDrop(false, 2);

        // The tags are joined in order n_, h_, he. An item in all three lists gives "n_h_he", and
        // an item in none gives an empty string.
        for (int i = 0; i < arrItm1.Length; i++)
        {
            if (arrItm1[i] != null && arrItm1[i].ID == iDat.ID)
                strRs += "n_";
        }

        for (int i = 0; i < arrItm2.Length; i++)
        {
            if (arrItm2[i] != null && arrItm2[i].ID == iDat.ID)
                strRs += "h_";
        }

        for (int i = 0; i < arrItm3.Length; i++)
        {
            if (arrItm3[i] != null && arrItm3[i].ID == iDat.ID)
                strRs += "he";
        }

        return strRs;
    }

    /// <summary>
    /// Get data of current wave
    /// </summary>
    /// <returns></returns>
    public GameWave GetCurrentWave()
    {
        return m_Wave[GamePlay.data.CurrentWaveId];
    }

    /// <summary>
    /// Get passed star each difficulty
    /// </summary>
    /// <param name="nDiff"></param>
    /// <returns>How may star </returns>
    public int GetStarEachDiff(int nDiff)
    {
        if (!IsPassed())
            return 0;

        int nScore = GamePlay.data.Player.GetPassedMap(m_strMapId).GetScore(nDiff);

        if (nScore == 0)
            return 0;

        // Scores are capped at three stars, and a score of zero returns no stars.
        if (nScore > 3)
            nScore = 3;

        return (nScore);
    }

    #endregion
    //
    #region GamePlay_functioin

    /// <summary>
    /// Get money drop
    /// </summary>
    /// <param name="ndDiff">Current difficultly</param>
    /// <returns></returns>
    internal int GetMoneyDrop(int ndDiff)
    {
        int nBonus = (int)((float)m_nMoneyDrop[ndDiff] * SceneBattle.m_fBonusMoney / 100.0f);
        return m_nMoneyDrop[ndDiff] + nBonus;
    }

    /// <summary>
    /// Get exp drop by player
    /// </summary>
    /// <param name="nDiff"></param>
    /// <returns></returns>
    internal int GetPlayerExp(int nDiff)
    {
        int nBonus = (int)((float)m_nPlayerExp[nDiff] * SceneBattle.m_fBonusExp / 100.0f);
        return m_nPlayerExp[nDiff] + nBonus;
    }

    /// <summary>
    /// Get exp that can return when win 
    /// </summary>
    /// <param name="nDiff"></param>
    /// <param name="bUnderworld">Check if this map is underworld map</param>
    /// <returns></returns>
    internal int GetExp(int nDiff, bool bUnderworld = false)
    {
        int nRs = 0;
        int nBonus = 0;

        // Stage mode uses the fixed per-difficulty table. An underworld map always reads entry 0,
        // whatever the difficulty.
        if (bExpFromStage)
        {
            // if this map is underworld map, exp drop is in m_nStageExp[0]
            if (!bUnderworld) nRs = m_nStageExp[nDiff];
            else nRs = m_nStageExp[0];
        }
        else
        {
            for (int i = 0; i < m_Wave.Length; i++)
            {
                nRs += m_Wave[i].GetExp(nDiff, bUnderworld);
            }
        }

        // The bonus is applied once to the total, not to each wave separately.
        nBonus = (int)((float)nRs * SceneBattle.m_fBonusExp / 100.0f);
        return nRs + nBonus;
    }

    /// <summary>
    /// Check if this map is enable to load
    /// </summary>
    /// <returns></returns>
    public bool IsEnable()
    {
        // A stage with no conditions is always enabled. Otherwise only the map condition is
        // checked.
        if (m_strMapCondition == string.Empty && m_strStoryCondition == string.Empty)
            return true;


        return (GamePlay.data.Player.IsPassedMap(m_strMapCondition));
    }

    /// <summary>
    /// Check if this map is passed
    /// </summary>
    /// <returns></returns>
    public bool IsPassed()
    {
        return (GamePlay.data.Player.IsPassedMap(m_strMapId));
    }

    /// <summary>
    /// Get list of item drop from each difficult map
    /// </summary>
    /// <param name="nDiff"></param>
    /// <returns></returns>
    public GameItemData[] GetItemsDrop(bool bSpecialStage = false, int nDiff = 0)
    {
        int numItmDrop = 0;
        ItemDrop[] iDat = m_ItemDrop;

        numItmDrop = m_ItemDrop.Length;

        // Special stages always use the normal list. A difficulty outside 0..2 also falls back to
        // the normal list.
        if (!bSpecialStage)
        {
            switch (nDiff)
            {
                case 0:
                    numItmDrop = m_ItemDrop.Length;
                    iDat = m_ItemDrop;
                    break;
                case 1:
                    numItmDrop = m_ItemDropH.Length;
                    iDat = m_ItemDropH;
                    break;
                case 2:
                    numItmDrop = m_ItemDropHe.Length;
                    iDat = m_ItemDropHe;
                    break;
            }
        }

        GameItemData[] gCharDat = new GameItemData[numItmDrop];

        for (int i = 0; i < numItmDrop; i++)
        {
            // Entries may be null if the item id is unknown, which GetDiffThatItemDroped allows
            // for.
            gCharDat[i] = iDat[i].GetGameItemData();
        }

        return gCharDat;
    }

    /// <summary>
    /// Get list character  by his data
    /// </summary>
    /// <returns></returns>
    public GameCharacterData[] GetMonType()
    {
        Dictionary<string, GameCharacterData> gCharDat = new Dictionary<string, GameCharacterData>();

        // Duplicates are merged by character name, and the first one seen is kept. This gives one
        // asset bundle per distinct monster.
        for (int nWve = 0; nWve < m_nNumWave; nWve++)
        {
            GameCharacterData[] gLm = m_Wave[nWve].GetGameCharacterData();

            for (int i = 0; i < gLm.Length; i++)
            {
                if (!gCharDat.ContainsKey(gLm[i].Name))
                {
                    gCharDat.Add(gLm[i].Name, gLm[i]);
                }
            }
        }

        int nInd = 0;
        GameCharacterData[] gReCharDat = new GameCharacterData[gCharDat.Count];

        foreach (KeyValuePair<string, GameCharacterData> gDat in gCharDat)
        {
            gReCharDat[nInd] = gDat.Value;
            nInd++;
        }

        return gReCharDat;
    }

    /// <summary>
    /// Get the present of journey
    /// </summary>
    /// <returns></returns>
    public float GetJourneyScale()
    {
        // Progress after finishing the current wave. For example, wave index 1 of 4 gives (1+1)/4
        // = 0.5.
        return (((float)GamePlay.data.CurrentWaveId + 1f) / (float)m_nNumWave);
    }

    /// <summary>
    /// Check if this wave has boss or not
    /// </summary>
    /// <returns></returns>
    public bool IsHaveBoss()
    {
        return m_Wave[GamePlay.data.CurrentWaveId].HaveBoss;
    }

    /// <summary>
    /// CHuyen sang wave tiep theo
    /// </summary>
    public bool NextWave()
    {
        if (!IsLastWave())
        {
            GamePlay.data.CurrentWaveId += 1;
            return true;
        }

        // After the last wave the index wraps back to 0, and false signals that the stage has
        // ended.
        GamePlay.data.CurrentWaveId = 0;
        return false;
    }

    /// <summary>
    /// Check if current wave is the last one or not
    /// </summary>
    /// <returns>If current wave is last wave return true, else return false</returns>
    public bool IsLastWave()
    {
        return (GamePlay.data.CurrentWaveId >= (m_nNumWave - 1));
    }

    /// <summary>
    /// Get the number of wave in this Stage
    /// </summary>
    /// <returns></returns>
    public int GetNumWave()
    {
        return m_Wave.Length;
    }

    /// <summary>
    /// Counts down one completion per distinct monster bundle and calls ac once all of them are
    /// prepared. An empty monster list never calls ac.
    /// </summary>
    public void PrepareMonInCurrentWave(MonoBehaviour mb, Action ac)
    {
        GameCharacterData[] gData = GetMonType();
        // The count and callback are set before any coroutine starts, so a load that finishes at
        // once still sees the full count.
        m_nPrepareCount = gData.Length;
        m_AccPrepareDone = ac;

        for (int i = 0; i < gData.Length; i++)
        {
            mb.StartCoroutine(ABLoader.PrepareAssetBundleFromFileCompress(gData[i].Prefab, LoadDone));
        }
    }

    public void LoadMonInCurrentWave(MonoBehaviour mb, Action<GameObject, int> ac, int nMonId)
    {
        GameCharacterData[] gData = GetCurrentWave().GetGameCharacterData();

        // Ids beyond the wave's monsters are ignored, so callers can probe upward until nothing
        // loads.
        if (nMonId >= gData.Length)
            return;

        mb.StartCoroutine(ABLoader.InstFromAssetBundleAsync(gData[nMonId].Prefab, gData[nMonId].Prefab, ac, nMonId));
    }

    void LoadDone()
    {
        m_nPrepareCount--;

        if (m_nPrepareCount <= 0)
            m_AccPrepareDone();
    }

    /// <summary>
    /// Get monster in current wave
    /// </summary>
    /// <returns></returns>
    public GameCharacter[] GetMonsterInCurrentWave()
    {
        GameWave gW = m_Wave[GamePlay.data.CurrentWaveId];
        return gW.GetGameCharacter();
    }

    public void PrepareModel(MonoBehaviour mb, Action ac)
    {
        mb.StartCoroutine(ABLoader.PrepareAssetBundleFromFileCompress(m_strPrefabsName, ac));
    }

    public void LoadStageModel(MonoBehaviour mb, Action<GameObject, int> acReturn)
    {
        string strPrefab = m_strPrefabsName;

        // Before loading the current wave's model, the previous wave's model bundle is freed so
        // the two are not held in memory together.
        if (GamePlay.data.CurrentWaveId > 0)
        {
            GameWave wave = m_Wave[GamePlay.data.CurrentWaveId - 1];

            if (!wave.PREFAB.Equals(string.Empty))
            {
                ABLoader.Unload(wave.PREFAB);

                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
        }

        // A wave with no prefab of its own reuses the stage's base model.
        if (!GetCurrentWave().PREFAB.Equals(string.Empty))
        {
            strPrefab = GetCurrentWave().PREFAB;
        }

        mb.StartCoroutine(ABLoader.InstFromAssetBundleAsync(strPrefab, strPrefab, acReturn));
    }

    public GameBattleMap GetStageModel()
    {
        GameBattleMap gmBatMap;

        UnityEngine.Object oMap = ABLoader.Load(m_strPrefabsName, m_strPrefabsName, typeof(GameObject));
        GameObject gOBJ = (GameObject)GameObject.Instantiate(oMap);

        gmBatMap = gOBJ.GetComponent<GameBattleMap>();

        return (gmBatMap);
    }

    /// <summary>
    /// Get the number of monster in stage
    /// </summary>
    /// <returns></returns>
    public int GetNumMonsterInStage()
    {
        int nCount = 0;

        for (int i = 0; i < m_Wave.Length; i++)
            nCount += m_Wave[i].NUMMON;

        return nCount;
    }

    /// <summary>
    /// Coroutine that waits each frame until the shared status icon bundle has downloaded and
    /// registered before calling ac. ac is still called if the bundle request is null.
    /// </summary>
    public System.Collections.IEnumerator PrepareAllAssetBundleInStage(Action ac, MonoBehaviour mono)
    {
        #region _#_Load_Status_Icon_Bundle_#_
        // Load status icon bundle
        WWW w3 = ABLoader.PrepareAssetBundleFromFileCompressSync("icon_status");

        if (w3 != null)
        {
            while (!w3.isDone)
                yield return new WaitForEndOfFrame();

            ABLoader.SetAsset("icon_status", w3);
            w3 = null;
        }
        #endregion

        if (ac != null)
            ac();
    }

    /// <summary>
    /// Close
    /// </summary>
    void OnDestroy()
    {
        string strPrefab = m_strPrefabsName;

        for (int i = 0; i < m_Wave.Length; i++)
        {
            if (!GetCurrentWave().PREFAB.Equals(string.Empty))
            {
                strPrefab = m_Wave[i].PREFAB;

                if (ABLoader.IsHaveAsset(strPrefab))
                    ABLoader.Unload(strPrefab, true);
            }
        }

        // Monster bundles are unloaded after the wave models. The status icon bundle, which is
        // shared for the whole stage, is unloaded last.
        GameCharacterData[] gData = GetMonType();

        for (int i = 0; i < gData.Length; i++)
        {
            if (ABLoader.IsHaveAsset(gData[i].Prefab))
            {
                ABLoader.Unload(gData[i].Prefab);
            }
        }

        gData = null;

        if (ABLoader.IsHaveAsset("icon_status"))
        {
            ABLoader.Unload("icon_status", true);
        }

        System.GC.Collect();
        GC.WaitForPendingFinalizers();
    }

    #endregion
}

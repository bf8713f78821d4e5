/*
 * Holds one wave of a stage as read from JSON. LoadWave fills the monster ids, zero-based levels,
 * boss index and optional presentation settings, and the other methods turn that data into
 * character data, ready characters, exp totals and a byte block for integrity checks. Monster data
 * is looked up by id through HeroDataBase on each call rather than stored. Level offsets for
 * difficulty come from the owning stage, so m_gStageOwner must be set before
 * SetDataPlayToGameCharacter or GetExp is called with difficulty 1 or 2 outside the underworld.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class GameWave
{
    internal GameStage m_gStageOwner;

    private string[] m_MonId;
    private int[]    m_MonLV;
    /// <summary>
    /// Index into m_MonId of the boss, or -1 when the wave has none; LoadWave resets it to -1
    /// before reading.
    /// </summary>
    private int      m_nBoss;

    private int      m_numMonster;

    private string   m_strMusic;

    private string   m_strPrefabs = string.Empty;
    private string   m_strCameraSet = string.Empty;
    private string   m_strBossAngrySkill = string.Empty; // if this = string.empty -> boss not use angry power

    private string   m_strBossCinematic = string.Empty; // if not = string.empty -> play cinematic
    /// <summary>
    /// Stays 30 when the JSON has no boss_angry_hp key.
    /// </summary>
    private int      m_BossAngryHP = 30;

    public GameWave()
    { 
    
    }

    public string PREFAB
    {
        get
        {
            return m_strPrefabs;
        }
    }
    
    public string BOSS_ANGRY_SKILL
    {
        get
        {
            return m_strBossAngrySkill;
        }
    }

    public string[] MonID
    {
        get
        {
            return m_MonId;
        }
    }

    public int BOSS_ANGRY_HP
    {
        get
        {
            return m_BossAngryHP;
        }
    }

    public bool HaveBoss
    {
        get
        {
            return (m_nBoss > -1);
        }
    }

    public int nBossId
    {
        get
        {
            return m_nBoss;
        }
    }

    public string BossCinematic
    {
        get
        {
            return m_strBossCinematic;
        }
    }

    public string CameraSet
    {
        get
        {
            return m_strCameraSet;
        }
    }

    public int NUMMON
    {
        get
        {
            return m_numMonster;
        }
    }

    public string MUSIC
    {
        get
        {
            return m_strMusic;
        }
    }

    /// <summary>
    /// Get data of boss in this wave
    /// </summary>
    /// <returns></returns>
    public GameCharacterData BossData()
    {
        if (m_nBoss < 0)
            return null;

        return (HeroDataBase.CharData(MonID[m_nBoss]));
    }

    /// <summary>
    /// Get the level of boss in this wave
    /// </summary>
    /// <returns></returns>
    public int BossLevel()
    {
        // Stored levels are zero-based, so a JSON level of 5 is kept as 4 and reported here as 5.
        return (m_MonLV[m_nBoss] + 1);
    }

    /// <summary>
    /// Get list of character data
    /// </summary>
    /// <returns></returns>
    public GameCharacterData[] GetGameCharacterData()
    {
        GameCharacterData[] gData = new GameCharacterData[m_MonId.Length];

        for (int i = 0; i < m_MonId.Length; i++)
        { 
            gData[i] = (HeroDataBase.CharData(MonID[i]));
        }

        return gData;
    }

    /// <summary>
    /// get monster data in stage
    /// </summary>
    /// <returns></returns>
    public GameCharacter[] GetGameCharacter()
    {
        GameCharacter[] Chars = new GameCharacter[m_MonId.Length];

        for (int i = 0; i < m_MonId.Length; i++)
        {
            GameCharacterData gData = HeroDataBase.CharData(MonID[i]);

            // The character is built at the zero-based level but shown with the one-based level,
            // and every skill is set to level 1.
            Chars[i] = gData.GetGameCharacter(false, m_MonLV[i]);
            Chars[i].CurrentLevel = m_MonLV[i] + 1;
            Chars[i].SetSkill(gData.GetSkill(1, 1, 1, 1, 1));
        }

        return Chars;
    }

    /// <summary>
    /// Set data to game character
    /// </summary>
    /// <param name="gc"></param>
    public void SetDataPlayToGameCharacter(GameCharacter gc, int nID, int nDiff, bool bUnderWorld = false)
    {
        int nLVDiff = 0;

        if (!bUnderWorld)
        {
            if (nDiff == 1)
                nLVDiff = m_gStageOwner.m_nHardLVOffset;

            if (nDiff == 2)
                nLVDiff = m_gStageOwner.m_nHellLVOffset;
        }

        // Example: stored level 4 on difficulty 1 with a hard offset of 5 gives nLv 9, so stats
        // come from level index 9 and the shown level is 10. Difficulty 0, any other value, or the
        // underworld adds nothing.
        int nLv = (m_MonLV[nID] + nLVDiff);
        GameCharacterData gData = HeroDataBase.CharData(MonID[nID]);

        gc.SetCharacterData(gData);
        gc.CurrentLevel = nLv + 1;
        gc.SetStat(gData.GetChStat(nLv));
        gc.SetSkill(gData.GetSkill(1, 1, 1, 1, 1));
    }

    /// <summary>
    /// Get exp to add to player of current map
    /// </summary>
    /// <param name="nDiff"></param>
    /// <returns></returns>
    public int GetExp(int nDiff, bool bUnderWorld = false)
    {
        int nLVDiff = 0;

        if (!bUnderWorld)
        {
            if (nDiff == 1)
                nLVDiff = m_gStageOwner.m_nHardLVOffset;

            if (nDiff == 2)
                nLVDiff = m_gStageOwner.m_nHellLVOffset;
        }

        int nRs = 0;
        for (int i = 0; i < m_MonId.Length; i++)
        {
            GameCharacterData charDat = HeroDataBase.CharData(MonID[i]);
            CharacterStat chStat = charDat.GetStatFromLV(m_MonLV[i] + nLVDiff);


            // Each monster's exp is read from its stats at the offset level and truncated to an
            // int before summing.
            nRs += (int)chStat.EXPDROP;
        }

        return nRs;
    }

    

    /// <summary>
    /// Load item / monster for each wave
    /// </summary>
    /// <param name="js"></param>
    public void LoadWave(LitJson.JsonData js)
    {
        m_nBoss = -1;

        LitJson.JsonData jsTemp = js["mon"];
        m_strPrefabs            = js["prefab"].ToString();
        m_strCameraSet          = js["camera"].ToString();

        if (GameUtil.JsonDataContainsKey(js, "boss_cinematic"))
            m_strBossCinematic = js["boss_cinematic"].ToString();

        if (GameUtil.JsonDataContainsKey(js, "boss_angry_hp"))
            m_BossAngryHP = int.Parse(js["boss_angry_hp"].ToString());

        if (GameUtil.JsonDataContainsKey(js, "boss_angry_skill"))
            m_strBossAngrySkill = js["boss_angry_skill"].ToString();

        m_strMusic              = js["music"].ToString();
        m_numMonster            = 0;

        for (int i = 0; i < jsTemp.Count; i++)
        {
            LitJson.JsonData jsM = jsTemp[i];

            // Only entries whose id contains "mo" are counted, and the arrays below are sized to
            // that count.
            if (jsM["id"].ToString().Contains("mo"))
                m_numMonster += 1;
        }

        m_MonId = new string[m_numMonster];
        m_MonLV = new int[m_numMonster];

        // The first m_numMonster entries of the list are read in order; if more than one is
        // flagged as boss, the last flagged one wins.
        for (int i = 0; i < m_numMonster; i++)
        {
            LitJson.JsonData jsM = jsTemp[i];
            m_MonId[i]           = jsM["id"].ToString();
            m_MonLV[i]           = int.Parse(jsM["level"].ToString()) - 1;

            if (jsM["boss"].ToString().Equals("1"))
            {
                m_nBoss = i;
            }
        }
    }

    /// <summary>
    /// MUSK CEHCKER, PLEASE NEVER DELETE THIS
    /// </summary>
    /// <returns>the block of data to check if user hack make character or item up level </returns>
    public List<byte> Muskcehc()
    {
        List<byte> lData = new List<byte>();

        string strMsk = string.Empty;

        for (int i = 0; i < m_numMonster; i++)
        {
            // The string keeps growing, so each pass appends the whole prefix so far: ids mo1 at
            // stored level 0 and mo2 at stored level 4 give the bytes of "mo10" followed by
            // "mo10mo24".
            strMsk += m_MonId[i] + m_MonLV[i];

            byte[] cMsk = System.Text.Encoding.ASCII.GetBytes(strMsk);

            lData.AddRange(cMsk);
        }

        // The monster count and boss index are appended last through GameUtil.AddByte.
        GameUtil.AddByte(lData, m_numMonster);
        GameUtil.AddByte(lData, m_nBoss);

        return lData;
    }
}

/*
 * Holds the server's per-shop-item double-reward state and the purchase marks made on it. getCB
 * returns one cached callback that takes a success flag and a response string, and it stores an
 * optional follow-up action. CBCheckDoubleDiamond parses the JSON reply and rebuilds the static
 * DoubleDiamondInfo array from data.diamond. It raises the active flag when an entry grants double
 * reward and then runs the follow-up. SetFirstRecharge marks the entries whose PACKETID appears in
 * a purchased product's id. SetFirstRechargeAll marks every entry and clears the flag.
 */
using LitJson;
using UnityEngine;
using System;
using UnityEngine.Purchasing;

public class DoubleDiamondData
{
    public static DoubleDiamondInfo[] m_arrDoubleDiamondInfo;
    public static bool m_bDoubleDiamondActive = false;
    static  Action m_AfterCB;

    static void CBCheckDoubleDiamond(bool access, string result)
    {
        if (access)
        {
            JsonReader jr = new JsonReader(result);
            JsonData jd = JsonMapper.ToObject(jr);
            // Only status "1" is handled; other statuses leave the array and flag as they were.
            if(jd["status"].ToString() == "1")
            {
                JsonData data = jd["data"];
                if (GameUtil.JsonDataContainsKey(data, "diamond"))
                {
                    JsonData diamondData = data["diamond"];
                    // The array is replaced rather than merged, so entries from an earlier reply
                    // are dropped.
                    m_arrDoubleDiamondInfo = new DoubleDiamondInfo[diamondData.Count];
                    for (int i=0; i<diamondData.Count; ++i)
                    {
                        JsonData ddiData = diamondData[i];
                        m_arrDoubleDiamondInfo[i] = new DoubleDiamondInfo();
                        m_arrDoubleDiamondInfo[i].SetJSON(ddiData);
                        if (m_arrDoubleDiamondInfo[i].DOUBLEREWARD == true)
                        {
                            m_bDoubleDiamondActive = true;
                        }
                    }
                }
                else
                {
                    // A successful reply without a diamond key clears the flag but keeps the
                    // previous array.
                    m_bDoubleDiamondActive = false;
                }
            }
            

        }

        // Runs whether or not the request succeeded, so the caller always gets its follow-up.
        if (m_AfterCB != null)
        {
            m_AfterCB();
        }
    }

    static Action<bool, string> acu;    

    public static Action<bool, string> getCB(Action cbAction = null)
    {
        // Each call overwrites the stored action, so while two requests are pending, both replies
        // run the action passed last.
        m_AfterCB = cbAction;
        if (acu == null)
        {
            acu = new Action<bool, string>(CBCheckDoubleDiamond);
        }

        return acu;
    }

    public static void SetFirstRecharge(Product e)
    {
        string sPacketID = e.definition.id;
        if (m_arrDoubleDiamondInfo != null)
        {
            for (int i = 0; i < m_arrDoubleDiamondInfo.Length; ++i)
            {
                // Matching is by substring, so one product id can mark several entries whose
                // PACKETID it contains.
                if (sPacketID.Contains(m_arrDoubleDiamondInfo[i].PACKETID) == true)
                {
                    m_arrDoubleDiamondInfo[i].recharge();
                }
            }
        }
    }

    public static void SetFirstRechargeAll()
    {
        if (m_arrDoubleDiamondInfo != null)
        {
            for (int i = 0; i < m_arrDoubleDiamondInfo.Length; ++i)
            {
                m_arrDoubleDiamondInfo[i].recharge();
            }

            m_bDoubleDiamondActive = false;
        }
    }
}

/// <summary>
/// One shop item's entry from the diamond list, filled by SetJSON and later marked by recharge.
/// </summary>
public class DoubleDiamondInfo
{
    string m_sPacketID = null;
    bool m_bDoubleReward = false;
    bool m_bIsFirstRecharge = false;

    //* Access
    public string PACKETID { get { return m_sPacketID; } }
    public bool DOUBLEREWARD { get { return m_bDoubleReward; } }
    public bool ISFIRSTRECHARGE { get { return m_bIsFirstRecharge; } }

    //* JSon

    public void SetJSON(JsonData jsDat)
    {
        m_sPacketID = jsDat["shop_id"].ToString();
        // The text form of each JSON field is parsed with bool.Parse, which throws unless the text
        // reads true or false.
        m_bDoubleReward = bool.Parse(jsDat["double_reward"].ToString());
        m_bIsFirstRecharge = bool.Parse(jsDat["is_first_recharge"].ToString());
    }

    //* Change data
    
    public void recharge()
    {
        // Only a later SetJSON call can set this back from true.
        m_bIsFirstRecharge = true;
    }
}

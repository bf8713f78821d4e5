/*
 * Parses enhancement range tables from one JSON object into static ObscuredInt arrays and hands
 * out single entries by rank and index. Load must run before any getter. It first fills the chance
 * table through LoadEnhanceChance. It then reads a general min/max pair from "enh_min"/"enh_max",
 * six armor pairs from "enh_min_a_1".."enh_max_a_6", and six accessory pairs from
 * "enh_min_ac_1".."enh_max_ac_6". The four getters map a rank of 0 to 5 onto the matching numbered
 * pair, so rank 0 reads the fields suffixed 1. All state is static, so a second Load replaces
 * every table for all callers.
 */
using UnityEngine;
using LitJson;

using CodeStage.AntiCheat.ObscuredTypes;

public class EnhanceMinMax
{
    /// <summary>
    /// General min/max pair, not tied to a rank. None of the getters here read it, so callers index
    /// it directly.
    /// </summary>
    static internal ObscuredInt[] m_min;
    static internal ObscuredInt[] m_max;

    /// <summary>
    /// Armor ranges per rank, where the field suffix is rank + 1. Each max array is sized from its
    /// min list's count.
    /// </summary>
    static internal ObscuredInt[] m_minArmor1;
    static internal ObscuredInt[] m_maxArmor1;
    static internal ObscuredInt[] m_minArmor2;
    static internal ObscuredInt[] m_maxArmor2;
    static internal ObscuredInt[] m_minArmor3;
    static internal ObscuredInt[] m_maxArmor3;
    static internal ObscuredInt[] m_minArmor4;
    static internal ObscuredInt[] m_maxArmor4;
    static internal ObscuredInt[] m_minArmor5;
    static internal ObscuredInt[] m_maxArmor5;
    static internal ObscuredInt[] m_minArmor6;
    static internal ObscuredInt[] m_maxArmor6;

    /// <summary>
    /// Accessory ranges, laid out like the armor fields and read through GetMinACC/GetMaxACC.
    /// </summary>
    static internal ObscuredInt[] m_minACC1;
    static internal ObscuredInt[] m_maxACC1;
    static internal ObscuredInt[] m_minACC2;
    static internal ObscuredInt[] m_maxACC2;
    static internal ObscuredInt[] m_minACC3;
    static internal ObscuredInt[] m_maxACC3;
    static internal ObscuredInt[] m_minACC4;
    static internal ObscuredInt[] m_maxACC4;
    static internal ObscuredInt[] m_minACC5;
    static internal ObscuredInt[] m_maxACC5;
    static internal ObscuredInt[] m_minACC6;
    static internal ObscuredInt[] m_maxACC6;

    /// <summary>
    /// Chance values, one per entry. When the JSON has no "enh_cha" list, this holds 20 entries of
    /// -1.
    /// </summary>
    static internal ObscuredInt[] m_arrEnhanceChance;

    /// <summary>
    /// The JsonData indexer throws if a required key is absent, and int.Parse throws if an entry is
    /// not an integer string. Tables assigned before the throw keep their new values.
    /// </summary>
    static internal void Load(JsonData js)
    {
        JsonData jsonDataMin = js["enh_min"];
        JsonData jsonDataMax = js["enh_max"];

        // Runs before any other key is read, so the chance table is set even if a later key is
        // missing.
        LoadEnhanceChance(js);

        // Both arrays take the "enh_min" count, while the max loop fills only as many entries as
        // "enh_max" has. With five values in each list, indexes 0..4 form matched min/max pairs.
        m_min = new ObscuredInt[jsonDataMin.Count];
        m_max = new ObscuredInt[jsonDataMin.Count];

        // Each element goes through ToString and int.Parse, so both a JSON number and a numeric
        // string parse.
        for (int i = 0; i < jsonDataMin.Count; i++)
            m_min[i] = int.Parse(jsonDataMin[i].ToString());
        for (int i = 0; i < jsonDataMax.Count; i++)
            m_max[i] = int.Parse(jsonDataMax[i].ToString());

        // i runs 0..5 and builds the key suffix i + 1. For example, i = 2 reads "enh_min_a_3" and
        // "enh_max_a_3" and stores them into m_minArmor3/m_maxArmor3.
        for (int i = 0; i < 6; i++)
        {
            jsonDataMin = js["enh_min_a_" + (i + 1)];
            jsonDataMax = js["enh_max_a_" + (i + 1)];

            // Fresh arrays on each pass, so every rank keeps its own instances rather than sharing
            // one buffer.
            ObscuredInt[] arrMinTemp = new ObscuredInt[jsonDataMin.Count];
            ObscuredInt[] arrMaxTemp = new ObscuredInt[jsonDataMin.Count];

            for (int j = 0; j < jsonDataMin.Count; j++)
                arrMinTemp[j] = int.Parse(jsonDataMin[j].ToString());
            for (int j = 0; j < jsonDataMax.Count; j++)
                arrMaxTemp[j] = int.Parse(jsonDataMax[j].ToString());

            // This if chain routes the finished pair to the fields for this rank, and exactly one
            // branch matches per pass.
            if (i == 0)
            {
                m_minArmor1 = arrMinTemp;
                m_maxArmor1 = arrMaxTemp;
            }
            if (i == 1)
            {
                m_minArmor2 = arrMinTemp;
                m_maxArmor2 = arrMaxTemp;
            }
            if (i == 2)
            {
                m_minArmor3 = arrMinTemp;
                m_maxArmor3 = arrMaxTemp;
            }
            if (i == 3)
            {
                m_minArmor4 = arrMinTemp;
                m_maxArmor4 = arrMaxTemp;
            }
            if (i == 4)
            {
                m_minArmor5 = arrMinTemp;
                m_maxArmor5 = arrMaxTemp;
            }
            if (i == 5)
            {
                m_minArmor6 = arrMinTemp;
                m_maxArmor6 = arrMaxTemp;
            }
        }

        // Same pattern for accessories, with the "_ac_" key prefix.
        for (int i = 0; i < 6; i++)
        {
            jsonDataMin = js["enh_min_ac_" + (i + 1)];
            jsonDataMax = js["enh_max_ac_" + (i + 1)];

            ObscuredInt[] arrMinTemp = new ObscuredInt[jsonDataMin.Count];
            ObscuredInt[] arrMaxTemp = new ObscuredInt[jsonDataMin.Count];

            for (int j = 0; j < jsonDataMin.Count; j++)
                arrMinTemp[j] = int.Parse(jsonDataMin[j].ToString());
            for (int j = 0; j < jsonDataMax.Count; j++)
                arrMaxTemp[j] = int.Parse(jsonDataMax[j].ToString());

            if (i == 0)
            {
                m_minACC1 = arrMinTemp;
                m_maxACC1 = arrMaxTemp;
            }
            if (i == 1)
            {
                m_minACC2 = arrMinTemp;
                m_maxACC2 = arrMaxTemp;
            }
            if (i == 2)
            {
                m_minACC3 = arrMinTemp;
                m_maxACC3 = arrMaxTemp;
            }
            if (i == 3)
            {
                m_minACC4 = arrMinTemp;
                m_maxACC4 = arrMaxTemp;
            }
            if (i == 4)
            {
                m_minACC5 = arrMinTemp;
                m_maxACC5 = arrMaxTemp;
            }
            if (i == 5)
            {
                m_minACC6 = arrMinTemp;
                m_maxACC6 = arrMaxTemp;
            }
        }

    }

    /// <summary>
    /// Reads "enh_cha" only when GameUtil.JsonDataContainsKey reports it present. Otherwise it
    /// creates 20 entries that each hold -1, so indexes 0..19 still resolve.
    /// </summary>
    static internal void LoadEnhanceChance(JsonData js)
    {
        if (GameUtil.JsonDataContainsKey(js, "enh_cha"))
        {
            JsonData jsonData = js["enh_cha"];
            m_arrEnhanceChance = new ObscuredInt[jsonData.Count];
            for (int i = 0; i < jsonData.Count; i++)
            {
                JsonData data = jsonData[i];
                m_arrEnhanceChance[i] = int.Parse(data.ToString());
            }
        }
        else
        {
            m_arrEnhanceChance = new ObscuredInt[20];
            for (int i = 0; i < 20; i++)
            {
                m_arrEnhanceChance[i] = -1;
            }
        }
    }

    /// <summary>
    /// Rank 0..5 selects the armor min table with suffix rank + 1, and any other rank returns -1
    /// without reading a table. nId must lie within that rank's array or the indexing throws. For
    /// example, GetMinArmor(3, 0) returns m_minArmor4[0].
    /// </summary>
    static internal ObscuredInt GetMinArmor(int nRank, int nId)
    {
        if (nRank == 0) return m_minArmor1[nId];
        if (nRank == 1) return m_minArmor2[nId];
        if (nRank == 2) return m_minArmor3[nId];
        if (nRank == 3) return m_minArmor4[nId];
        if (nRank == 4) return m_minArmor5[nId];
        if (nRank == 5) return m_minArmor6[nId];

        return -1;
    }

    /// <summary>
    /// Mirror of GetMinArmor over the armor max tables, with the same rank mapping and -1 fallback.
    /// </summary>
    static internal ObscuredInt GetMaxArmor(int nRank, int nId)
    {
        if (nRank == 0) return m_maxArmor1[nId];
        if (nRank == 1) return m_maxArmor2[nId];
        if (nRank == 2) return m_maxArmor3[nId];
        if (nRank == 3) return m_maxArmor4[nId];
        if (nRank == 4) return m_maxArmor5[nId];
        if (nRank == 5) return m_maxArmor6[nId];

        return -1;
    }
    /// <summary>
    /// Accessory counterpart of GetMinArmor, with the same rank mapping and -1 for ranks outside
    /// 0..5.
    /// </summary>
    static internal ObscuredInt GetMinACC(int nRank, int nId)
    {
        if (nRank == 0) return m_minACC1[nId];
        if (nRank == 1) return m_minACC2[nId];
        if (nRank == 2) return m_minACC3[nId];
        if (nRank == 3) return m_minACC4[nId];
        if (nRank == 4) return m_minACC5[nId];
        if (nRank == 5) return m_minACC6[nId];

        return -1;
    }

    /// <summary>
    /// Accessory counterpart of GetMaxArmor: rank 5 reads m_maxACC6, and rank 6 or -1 returns -1.
    /// </summary>
    static internal ObscuredInt GetMaxACC(int nRank, int nId)
    {
        if (nRank == 0) return m_maxACC1[nId];
        if (nRank == 1) return m_maxACC2[nId];
        if (nRank == 2) return m_maxACC3[nId];
        if (nRank == 3) return m_maxACC4[nId];
        if (nRank == 4) return m_maxACC5[nId];
        if (nRank == 5) return m_maxACC6[nId];

        return -1;
    }
}

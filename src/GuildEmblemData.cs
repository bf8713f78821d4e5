/*
 * Holds one guild emblem id per instance and a shared static list of emblem prefab names loaded
 * from JSON. The static getter looks names up by id and maps ids past the end of the list to entry
 * 0.
 */
using UnityEngine;
using LitJson;

public class GuildEmblemData
{
    int m_nId = 0;

    public int GuildEmblemID
    {
        get { return m_nId; }
        set { m_nId = value; }
    }

    static string[] m_strStaticGuildEmblemPrefabName;

    /// <summary>
    /// Must run before the static getters, since it replaces the list with the "prefab" array's
    /// strings in order.
    /// </summary>
    static internal void LoadGuildEmblemPrefabName(JsonData jsGuildEmblemPrefabName)
    {
        JsonData jsGuildEmblemPrefab = jsGuildEmblemPrefabName["prefab"];
        m_strStaticGuildEmblemPrefabName = new string[jsGuildEmblemPrefab.Count];
        for (int i = 0; i < jsGuildEmblemPrefab.Count; i++)
        {
            m_strStaticGuildEmblemPrefabName[i] = jsGuildEmblemPrefab[i].ToString();
        }
    }

    public void Load(JsonData js)
    {
        m_nId = int.Parse(js.ToString());
    }

    /// <summary>
    /// An id past the last index falls back to 0. For example, with four names, id 7 returns the
    /// first name.
    /// </summary>
    static internal string GetGuildEmblemPrefabName(int nId)
    {
        if (nId > m_strStaticGuildEmblemPrefabName.Length - 1)
            nId = 0;

        return m_strStaticGuildEmblemPrefabName[nId];
    }
    static internal int GetGuildEmblemLength()
    {
        return m_strStaticGuildEmblemPrefabName.Length;
    }
}

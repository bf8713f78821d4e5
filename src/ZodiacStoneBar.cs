/*
 * Draws one zodiac stone entry from a SummonTier array, chosen by index. When its button is
 * released, the entry reports that index and the tier's StoneUse string through a callback set
 * beforehand. SetItem looks up and caches its child components the first time it runs. It also
 * fills the description and count texts, and shows only the stone picture whose child index
 * matches the entry.
 */
using System;
using UnityEngine;

public class ZodiacStoneBar : GameListItem {
    TypogenicText m_TextDesc = null;
    TypogenicText m_TextNum = null;
    SpriteRenderer m_sprItm;
    GameObject m_goZodiacStone = null;
    GameObject m_BonusItm;
    HudInput m_btSelectStone;
    Action<int, string> m_SelectStoneCB;
    int m_nSummonType;
    string strPrefabName = string.Empty;

    // Use this for initialization
    void Start() {
    }
    // Update is called once per frame
    void Update() {
    }
    public override string GetName() {
        return "zodiac_stone_";
    }
    void OnBtSelectStone(GameObject go) {
        if (m_SelectStoneCB != null)
            m_SelectStoneCB(m_nSummonType, strPrefabName);
    }
    internal void SetItem(int nId, SummonTier[] summonTier) {
        // A null m_TextDesc marks the first call, so every lookup and the mouse-up registration
        // happen only once per instance.
        if (m_TextDesc == null) {
            m_TextDesc = transform.Find("dialog/bt_stone/desc").GetComponent<TypogenicText>();
            m_TextNum = transform.Find("dialog/bt_stone/num").GetComponent<TypogenicText>();
            m_sprItm = transform.Find("dialog/bt_stone/img_pic").GetComponent<SpriteRenderer>();
            m_goZodiacStone = transform.Find("dialog/bt_stone/img_pic").gameObject;
            m_btSelectStone = transform.Find("dialog/bt_stone").GetComponent<HudInput>();
            m_btSelectStone.SetMouseUpCallback(OnBtSelectStone);
        }
        m_nSummonType = nId;

        // nId indexes the array directly, so it must be less than summonTier.Length.
        SummonTier sTier = summonTier[m_nSummonType];

        strPrefabName = sTier.StoneUse;

        // Turns literal backslash-n pairs into real line breaks, then uppercases the whole
        // description.
        m_TextDesc.Text = sTier.Desc.Replace("\\n", "\n").ToUpper();

        int nNum = sTier.NumStone;
        m_TextNum.Text = string.Empty;
        // The count appears only for free tiers. For example, NumStone 3 with Social 0 and Diamond
        // 0 shows "x 3", while a Diamond cost of 50 leaves the text empty.
        if (nNum > -1 && sTier.Social == 0 && sTier.Diamond == 0)
            m_TextNum.Text = "x " + nNum;
        // Every child is hidden, then the child at index nId is shown again. If nId is at or
        // beyond childCount, no picture stays visible.
        for (int i = 0; i < m_goZodiacStone.transform.childCount; i++) {
            m_goZodiacStone.transform.GetChild(i).gameObject.SetActive(false);
            if (i == nId)
                m_goZodiacStone.transform.GetChild(i).gameObject.SetActive(true);
        }

    }

    internal void SetClickCallBack(Action<int, string> act) {
        m_SelectStoneCB = act;
    }
}

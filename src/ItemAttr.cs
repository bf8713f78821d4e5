/*
 * Holds a set of integer stat bonuses read from a JSON object, which ItemSlot adds on top of an
 * item's base stats as its enchantment. A field is filled only when its short key is present, so
 * an absent key leaves that field at zero.
 */
using UnityEngine;
using LitJson;

public class ItemAttr
{
    internal int HP;
    internal int ATK;
    internal int DEF;
    internal int MAG;
    internal int ACC;
    internal int EVD;
    internal int SPEED;
    internal int CRIRATE;
    internal int SPIRIT;
    internal int ENCHLV;

    public ItemAttr()
    {
    }

    /// <summary>
    /// Key names differ from field names: "spr" fills SPIRIT, "spd" fills SPEED, "cri" fills
    /// CRIRATE and "elv" fills ENCHLV. Each value goes through ToString and then int.Parse, so a
    /// non-integer value throws FormatException.
    /// </summary>
    public ItemAttr(JsonData jsUse)
    {
        if (GameUtil.JsonDataContainsKey(jsUse, "hp"))
            HP = int.Parse(jsUse["hp"].ToString());
        if (GameUtil.JsonDataContainsKey(jsUse, "atk"))
            ATK = int.Parse(jsUse["atk"].ToString());
        if (GameUtil.JsonDataContainsKey(jsUse, "def"))
            DEF = int.Parse(jsUse["def"].ToString());
        if (GameUtil.JsonDataContainsKey(jsUse, "mag"))
            MAG = int.Parse(jsUse["mag"].ToString());
        if (GameUtil.JsonDataContainsKey(jsUse, "spr"))
            SPIRIT = int.Parse(jsUse["spr"].ToString());
        if (GameUtil.JsonDataContainsKey(jsUse, "acc"))
            ACC = int.Parse(jsUse["acc"].ToString());
        if (GameUtil.JsonDataContainsKey(jsUse, "evd"))
            EVD = int.Parse(jsUse["evd"].ToString());
        if (GameUtil.JsonDataContainsKey(jsUse, "spd"))
            SPEED = int.Parse(jsUse["spd"].ToString());
        if (GameUtil.JsonDataContainsKey(jsUse, "cri"))
            CRIRATE = int.Parse(jsUse["cri"].ToString());
        if (GameUtil.JsonDataContainsKey(jsUse, "elv"))
            ENCHLV = int.Parse(jsUse["elv"].ToString());
    }
}

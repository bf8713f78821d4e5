/*
 * Keeps shared game settings and server-supplied tables in static state. GameOption reads and
 * writes device options through PlayerPrefs and rescales the screen from them. PlayerLevel,
 * RankClassMaxLevel, BlackMarket and CraftNotiManage each create one instance lazily through Get,
 * while UserDetails is built by Init. Each of these must be filled by its Load or Init call before
 * anything reads it, because until then its arrays or instance are null. JSON values are converted
 * with ToString and then int.Parse or double.Parse, so a non-numeric value makes loading throw.
 * The two timer classes turn a seconds count into an absolute time when loaded and compare that
 * time with the clock on each query.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

using LitJson;

using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Static option values that live in memory and only reach PlayerPrefs when SaveOption is called.
/// </summary>
public class GameOption
{
    public static bool SOUND_MUTE
    {
        get;
        set;
    }

    public static bool MUSIC_MUTE
    {
        get;
        set;
    }

    public static bool VIBRATE
    {
        get;
        set;
    }

    public static bool NOTI
    {
        get;
        set;
    }

    public static float SOUND_VOLUME
    {
        get;
        set;
    }

    public static float MUSIC_VOLUME
    {
        get;
        set;
    }

    public static string STRNOTI_ID
    {
        get;
        set;
    }

    /// <summary>
    /// Selects the resolution ratio in ChangeResolution: 0, 1 or 2 pick a table entry, and any
    /// other value keeps the default 0.625.
    /// </summary>
    public static int GF
    {
        get;
        set;
    }

	/// <summary>
	/// The screen size captured on the first ChangeResolution call; -1 means nothing has been
	/// captured yet.
	/// </summary>
	public static int originalScreenWidth = -1;
    public static int originalScreenHeight = -1;
    /// <summary>
    /// Defaults apply when a key is absent: full volume, sound and music unmuted, vibrate off, noti
    /// on and GF 0. Booleans are stored as ints, and only a stored 1 counts as true.
    /// </summary>
    public static void ReadOption()
    {
        SOUND_VOLUME = PlayerPrefs.GetFloat("soundvalue", 1);
        MUSIC_VOLUME = PlayerPrefs.GetFloat("musicvalue", 1);
        STRNOTI_ID = string.Empty;

        int soundMute = PlayerPrefs.GetInt("soundmute", 0);
        int musicMute = PlayerPrefs.GetInt("musicmute", 0);
        int vibrate = PlayerPrefs.GetInt("vibrate", 0);
        int noti = PlayerPrefs.GetInt("noti", 1);
        GF = PlayerPrefs.GetInt("res", 0);

        SOUND_MUTE = soundMute == 1;
        MUSIC_MUTE = musicMute == 1;
        VIBRATE = vibrate == 1;
        NOTI = noti == 1;
    }

    /// <summary>
    /// Writes the same keys ReadOption reads, so a save followed by a read restores these values;
    /// STRNOTI_ID is not stored.
    /// </summary>
    public static void SaveOption()
    {
        PlayerPrefs.SetFloat("soundvalue", SOUND_VOLUME);
        PlayerPrefs.SetFloat("musicvalue", MUSIC_VOLUME);
        PlayerPrefs.SetInt("soundmute", SOUND_MUTE == false ? 0 : 1);
        PlayerPrefs.SetInt("musicmute", MUSIC_MUTE == false ? 0 : 1);
        PlayerPrefs.SetInt("vibrate", VIBRATE == false ? 0 : 1);
        PlayerPrefs.SetInt("noti", NOTI == false ? 0 : 1);
        PlayerPrefs.SetInt("res", GF);
    }

    /// <summary>
    /// Does nothing until ChangeResolution has recorded the original size, then restores that size
    /// in fullscreen at 60 Hz.
    /// </summary>
    public static void ResetResolution()
    {
        if (originalScreenWidth != -1)
            Screen.SetResolution(originalScreenWidth, originalScreenHeight, true, 60);
    }

    /// <summary>
    /// Always scales from the size captured on the first call, never from the current screen size,
    /// so repeated calls do not shrink the screen further.
    /// </summary>
    public static void ChangeResolution()
    {
        if (originalScreenWidth == -1)
        {
            originalScreenWidth = Screen.width;
            originalScreenHeight = Screen.height;
        }

        // Default ratios by GF; the width checks below override some of them and set the quality
        // level.
        float ratio = 0.625f;
        if (GF == 0) ratio = 0.625f;
        if (GF == 1) ratio = 0.75f;
        if (GF == 2) ratio = 0.9f;

        // Example: a captured width of 1920 fails every width test and falls to the last branch,
        // so GF 1 keeps 0.75 with quality level 1, and 1920x1080 becomes 1440x810. At exactly 1280
        // wide, GF 0 keeps 0.625, so 1280x720 becomes 800x450 with quality level 0.
        if (originalScreenWidth > 1920)
        {
			if (GF == 0) ratio = 0.6f;
			if (GF == 1) ratio = 0.75f;
			if (GF == 2) ratio = 0.85f;
		}
        else if (originalScreenWidth == 1280)
        {
			if (GF == 1) ratio = 0.7f;
			if (GF == 2) ratio = 0.95f;
			QualitySettings.SetQualityLevel(0);
        }
        else if (originalScreenWidth < 1280)
        {
			if (GF == 1) ratio = 0.8f;
			if (GF == 2) ratio = 0.95f;
			QualitySettings.SetQualityLevel(0);
        }
		else
            QualitySettings.SetQualityLevel(1);

        // The cast to int truncates, so an odd result such as 1280 × 0.7 becomes 896.
        int newWidth = (int)(originalScreenWidth * ratio);
        int newHeight = (int)(originalScreenHeight * ratio);

        Screen.SetResolution(newWidth, newHeight, true, 60);
    }
}

/// <summary>
/// Per-level tables loaded from server JSON. Index i holds the row for level i + 1, and all six
/// arrays are the same length.
/// </summary>
public class PlayerLevel
{
	private static PlayerLevel plv;

	private ObscuredInt[]		m_nExpTable;

	private int[]				m_currentSlotItem;

	private int[]				m_currentSlotHero;

	private int[]				m_currentSlotFriend;

	private int[]				m_currenMaxEn;

	private int[]				m_currenMaxArenaEn;




	/// <summary>
	/// Passes every value of all six tables to GameUtil.AddByte in a fixed order: exp first, then
	/// item, hero, friend, energy and arena energy. Changing that order or any table value changes
	/// the resulting list.
	/// </summary>
	public static List<byte> Muskcehc()
	{
		List<byte> saveCheck = new List<byte>();
		for (int i = 0; i < Get().m_nExpTable.Length; i++)
		{
			GameUtil.AddByte(saveCheck, (int)Get().m_nExpTable[i]);
		}
		for (int j = 0; j < Get().m_currentSlotItem.Length; j++)
		{
			GameUtil.AddByte(saveCheck, Get().m_currentSlotItem[j]);
		}
		for (int k = 0; k < Get().m_currentSlotHero .Length; k++)
		{
			GameUtil.AddByte(saveCheck, Get().m_currentSlotHero[k]);
		}
		for (int l = 0; l < Get().m_currentSlotFriend .Length; l++)
		{
			GameUtil.AddByte(saveCheck, Get().m_currentSlotFriend[l]);
		}
		for (int m = 0; m < Get().m_currenMaxEn .Length; m++)
		{
			GameUtil.AddByte(saveCheck, Get().m_currenMaxEn[m]);
		}
		for (int n = 0; n < Get().m_currenMaxArenaEn .Length; n++)
		{
			GameUtil.AddByte(saveCheck, Get().m_currenMaxArenaEn[n]);
		}
		return saveCheck;
	}

	/// <summary>
	/// Returns a new int array converted from the ObscuredInt table, so callers cannot change the
	/// stored exp values through it.
	/// </summary>
	public static int[] ExpTable
	{
		get
		{
			int[] exptable = new int[Get().m_nExpTable.Length];

			for (int i = 0; i < Get().m_nExpTable.Length; i++)
			{
				exptable[i] = (int)Get().m_nExpTable[i];
			}

			return exptable;
		}
	}

	/// <summary>
	/// Unlike ExpTable, this and the next four properties return the stored arrays themselves, so
	/// writing into them changes the shared tables.
	/// </summary>
	public static int[] CurrentSlotItemTable
	{
		get
		{
			return Get().m_currentSlotItem;
		}
	}

	public static int[] CurrentSlotHeroTable
	{
		get
		{
			return Get().m_currentSlotHero;
		}
	}

	public static int[] CurrentSlotFriendTable
	{
		get
		{
			return Get().m_currentSlotFriend;
		}
	}

	public static int[] CurrentSlotENTable
	{
		get
		{
			return Get().m_currenMaxEn;
		}
	}

	public static int[] CurrentSlotAENTable
	{
		get
		{
			return Get().m_currenMaxArenaEn;
		}
	}

	/// <summary>
	/// Creates the instance on first use; its arrays stay null until Load runs.
	/// </summary>
	private static PlayerLevel Get()
	{
		if (plv == null)
		{
			plv = new PlayerLevel();
		}

		return plv;
	}

	/// <summary>
	/// Expects jsDat["player_lv"] to be an array of objects that each have exp, cmsi, cmsh, cmfs,
	/// cmen and cmaen. Each call replaces all six tables.
	/// </summary>
	public static void Load(JsonData jsDat)
	{
		JsonData js = jsDat["player_lv"];

		Get().m_nExpTable = new ObscuredInt[js.Count];
		Get().m_currentSlotItem = new int[js.Count];
		Get().m_currentSlotHero = new int[js.Count];
		Get().m_currentSlotFriend = new int[js.Count];
		Get().m_currenMaxEn = new int[js.Count];
		Get().m_currenMaxArenaEn = new int[js.Count];

		for (int i = 0; i < js.Count; ++i)
		{
			JsonData jsValue = js[i];

			Get().m_nExpTable[i] = int.Parse(jsValue["exp"].ToString());
			Get().m_currentSlotItem[i] = int.Parse(jsValue["cmsi"].ToString());
			Get().m_currentSlotHero[i] = int.Parse(jsValue["cmsh"].ToString());
			Get().m_currentSlotFriend[i] = int.Parse(jsValue["cmfs"].ToString());
			Get().m_currenMaxEn[i] = int.Parse(jsValue["cmen"].ToString());
			Get().m_currenMaxArenaEn[i] = int.Parse(jsValue["cmaen"].ToString());
		}
	}

	/// <summary>
	/// nId is a zero-based row index, so the exp for level L is Exp(L - 1); an out-of-range index
	/// throws.
	/// </summary>
	public static int Exp(int nId)
	{
		return Get().m_nExpTable[nId];
	}

	/// <summary>
	/// Returns 0 before Load, which lets callers check for loaded data without touching the null
	/// arrays.
	/// </summary>
	public static int MaxLevel()
	{
		if (Get().m_nExpTable == null)
			return 0;
		return Get().m_nExpTable.Length;
	}

	/// <summary>
	/// Compares row nLevel - 1 with row nLevel. nLevel must be at least 1 and below the table
	/// length, and 0 returns an empty string.
	/// </summary>
	public string GetPlayerOldText(int nLevel)
	{
		if (nLevel == 0)
			return string.Empty;

		string text = string.Empty;
		// Each check below replaces text instead of appending to it. If the item slots and max
		// energy both change, the result is only "Max Energy <old> >", because the later check
		// wins.
		if (Get().m_currentSlotItem[nLevel - 1] != Get().m_currentSlotItem[nLevel])
		{
			text = "Item Slot " + Get().m_currentSlotItem[nLevel - 1] + " > \n";
		}

		if (Get().m_currentSlotHero[nLevel - 1] != Get().m_currentSlotHero[nLevel])
		{
			text = "Hero Slot " + Get().m_currentSlotHero[nLevel - 1] + " > \n";
		}

		if (Get().m_currentSlotFriend[nLevel - 1] != Get().m_currentSlotFriend[nLevel])
		{
			text = "Friend Slot " + Get().m_currentSlotFriend[nLevel - 1] + " > \n";
		}

		if (Get().m_currenMaxEn[nLevel - 1] != Get().m_currenMaxEn[nLevel])
		{
			text = "Max Energy " + Get().m_currenMaxEn[nLevel - 1] + " > \n";
		}

		if (Get().m_currenMaxArenaEn[nLevel - 1] != Get().m_currenMaxArenaEn[nLevel])
		{
			text = "Arena Max Energy " + Get().m_currenMaxArenaEn[nLevel - 1] + " > \n";
		}

		// Strips the trailing newline added by the matched line.
		if (!text.Equals(string.Empty))
			text = text.Remove(text.Length - 1);
		return text;
	}
}

/// <summary>
/// Per-rank tables of maximum levels, indexed by class, loaded from six JSON arrays keyed "1" to
/// "6".
/// </summary>
public class RankClassMaxLevel
{
	private int[] m_nRank1;
	private int[] m_nRank2;
	private int[] m_nRank3;
	private int[] m_nRank4;
	private int[] m_nRank5;
	private int[] m_nRank6;

	private static RankClassMaxLevel rclv;

	private static RankClassMaxLevel Get()
	{
		if (rclv == null)
		{
			rclv = new RankClassMaxLevel();
		}

		return rclv;
	}

	/// <summary>
	/// nRank is zero-based, so 0 reads key "1" and 5 reads key "6"; nClass indexes into that rank's
	/// array.
	/// </summary>
	public static int GetMaxLevelFromRank(int nRank, int nClass)
	{
		if (nRank == 0)
		{
			return Get().m_nRank1[nClass];
		}
		else if (nRank == 1)
		{
			return Get().m_nRank2[nClass];
		}
		else if (nRank == 2)
		{
			return Get().m_nRank3[nClass];
		}
		else if (nRank == 3)
		{
			return Get().m_nRank4[nClass];
		}
		else if (nRank == 4)
		{
			return Get().m_nRank5[nClass];
		}
		else if (nRank == 5)
		{
			return Get().m_nRank6[nClass];
		}

		// Any rank outside 0 to 5 falls back to the first rank's table.
		return Get().m_nRank1[nClass];
	}

	/// <summary>
	/// Every key from "1" to "6" must be present; each array is sized to its own JSON count, so
	/// ranks may hold different numbers of classes.
	/// </summary>
	public static void Load(JsonData jsDat)
	{
		JsonData js = jsDat["star_class_lv"];

		Get().m_nRank1 = new int[js["1"].Count];
		Get().m_nRank2 = new int[js["2"].Count];
		Get().m_nRank3 = new int[js["3"].Count];
		Get().m_nRank4 = new int[js["4"].Count];
		Get().m_nRank5 = new int[js["5"].Count];
		Get().m_nRank6 = new int[js["6"].Count];

		for (int i = 0; i < Get().m_nRank1.Length; ++i)
		{
			JsonData jsValue = js["1"];

			Get().m_nRank1[i] = int.Parse(jsValue[i].ToString());
		}
		for (int i = 0; i < Get().m_nRank2.Length; ++i)
		{
			JsonData jsValue = js["2"];

			Get().m_nRank2[i] = int.Parse(jsValue[i].ToString());
		}
		for (int i = 0; i < Get().m_nRank3.Length; ++i)
		{
			JsonData jsValue = js["3"];

			Get().m_nRank3[i] = int.Parse(jsValue[i].ToString());
		}
		for (int i = 0; i < Get().m_nRank4.Length; ++i)
		{
			JsonData jsValue = js["4"];

			Get().m_nRank4[i] = int.Parse(jsValue[i].ToString());
		}
		for (int i = 0; i < Get().m_nRank5.Length; ++i)
		{
			JsonData jsValue = js["5"];

			Get().m_nRank5[i] = int.Parse(jsValue[i].ToString());
		}
		for (int i = 0; i < Get().m_nRank6.Length; ++i)
		{
			JsonData jsValue = js["6"];

			Get().m_nRank6[i] = int.Parse(jsValue[i].ToString());
		}
	}
}

/// <summary>
/// Profile of the signed-in user, built from login JSON and reachable through the static get.
/// </summary>
public class UserDetails
{
	private static UserDetails user;

	public string		user_id;

	public string		init_id;

	public string		display_name;

	public string		fbid;

	public string		email;

	public string		firstname;

	public string		lastname;

	public string		gender;

	public string		mobile;

	public string		birthdate;

	public string		guest_id;

	public string		image;

	public string		fb_pic;

	public string		birthdate_1970;

	public string		ssc;

	public int			plv;

	public int			p;

	public int			IsFun;

	/// <summary>
	/// Fields are filled from short JSON keys. Only is_fun and p are optional and stay 0 when
	/// absent; plv must parse as an int.
	/// </summary>
	private UserDetails(JsonData js)
	{
			user_id = js["uid"].ToString();
			init_id = js["init_id"].ToString();
			display_name = js["dn"].ToString();
			fbid = js["fbid"].ToString();
		if (GameUtil.JsonDataContainsKey(js, "is_fun"))
			IsFun = int.Parse(js["is_fun"].ToString());
		if (GameUtil.JsonDataContainsKey(js, "p"))
			p = int.Parse(js["p"].ToString());
			guest_id = js["gid"].ToString();
			fb_pic = js["fbp"].ToString();
			image = js["img"].ToString();
			ssc = js["ssc"].ToString();
			plv = int.Parse(js["plv"].ToString());
			birthdate_1970 = js["bd70"].ToString();
	}

	/// <summary>
	/// Returns null until Init has been called.
	/// </summary>
	public static UserDetails get()
	{
		return user;
	}

	/// <summary>
	/// Replaces any earlier instance, so references taken from get before this call still point to
	/// the old data.
	/// </summary>
	public static void Init(JsonData js)
	{
		user = new UserDetails(js);
	}

	/// <summary>
	/// Joins the values as "user_id,fbid,display_name" with no escaping, so a comma inside the
	/// display name is kept as it is.
	/// </summary>
	public string Feed
	{
		get
		{
			string feed = string.Empty;
			feed += user_id + ",";
			feed += fbid + ",";
			feed += display_name;
			return feed;
		}
	}
}

#region Black Market

/// <summary>
/// Holds the market JSON and an absolute UTC closing time worked out when Load runs.
/// </summary>
public class BlackMarket
{
    private static BlackMarket s_inst;
    private JsonData m_JsBlackMarket;
    private DateTime m_tsBK;
    private bool m_bJustOpen;
    private double m_nExpiredSec;

	internal JsonData Json
	{
		get { return m_JsBlackMarket; }
	}
	internal DateTime TimeCount
	{
		get { return m_tsBK; }
	}

	/// <summary>
	/// True when the loaded expire value is above 5600 seconds.
	/// </summary>
	internal bool IsInTutorial()
	{
		return m_nExpiredSec > 5600;
	}

	public static BlackMarket Get()
    {
        if (s_inst == null)
            s_inst = new BlackMarket();
        return s_inst;
    }

    /// <summary>
    /// Keeps the whole JSON for Json and reads "expire" in seconds and "j", where a value of 0 sets
    /// m_bJustOpen.
    /// </summary>
    public void Load(JsonData jsData)
    {
        m_JsBlackMarket = jsData;

        m_nExpiredSec = double.Parse(jsData["expire"].ToString());
        m_bJustOpen = int.Parse(jsData["j"].ToString()) == 0 ? true : false;

        // Example: expire 3600 loaded at 10:00 UTC sets the closing time to 11:00 UTC.
        DateTime dt = TimeZoneInfo.ConvertTimeToUtc(DateTime.Now);
        m_tsBK = dt.AddSeconds(m_nExpiredSec);
    }

    /// <summary>
    /// Open until the current UTC time passes the stored closing time; before any Load the time is
    /// DateTime.MinValue, so this returns false.
    /// </summary>
    public bool bIsOpen()
    {
        if (m_tsBK.Ticks < TimeZoneInfo.ConvertTimeToUtc(DateTime.Now).Ticks)
            return false;
        return true;
    }
}

#endregion

#region Craft Noti

/// <summary>
/// Turns the remaining seconds of each craft into a finish time so that finished crafts can be
/// counted later.
/// </summary>
public class CraftNotiManage
{
    static CraftNotiManage s_crf;

    private TimeSpan[] m_tsCraft;

    public static CraftNotiManage Get()
    {
        if (s_crf == null)
            s_crf = new CraftNotiManage();
        return s_crf;
    }

    /// <summary>
    /// Expects a JSON array of remaining seconds; an empty array clears the list so GetFinishCount
    /// returns 0.
    /// </summary>
    public void Load(JsonData jsData)
    {
        if (jsData.Count > 0)
        {
            m_tsCraft = new TimeSpan[jsData.Count];
            for (int i = 0; i < m_tsCraft.Length; ++i)
            {
                double elapSec = double.Parse(jsData[i].ToString());
                // The finish time is local now in ticks plus the remaining seconds, kept as a
                // TimeSpan so that GetFinishCount can compare TotalSeconds.
                m_tsCraft[i] = TimeSpan.FromTicks(DateTime.Now.Ticks) + TimeSpan.FromSeconds(elapSec);
            }
        }
        else
            m_tsCraft = null;
    }

    /// <summary>
    /// Example: entries of 30 and 120 seconds give a count of 1 when checked 60 seconds after Load.
    /// </summary>
    public int GetFinishCount()
    {
        if (m_tsCraft == null)
            return 0;


        int nCountComplete = 0;
        double dbTotalSecondNow = TimeSpan.FromTicks(DateTime.Now.Ticks).TotalSeconds;
        for (int i = 0; i < m_tsCraft.Length; ++i)
        {
            if (m_tsCraft[i].TotalSeconds < dbTotalSecondNow)
                nCountComplete++;
        }
        return nCountComplete;
    }
}
#endregion

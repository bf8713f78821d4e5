/*
 * Holds the configured static-data addresses and asset paths. Each accessor returns the path it
 * was given when CallService.m_strServer is "thaidev", "thai" or "sea", and otherwise returns its
 * own configured field. Callers therefore pass their default and get the configured value only on
 * other servers.
 */
using UnityEngine;
using LitJson;

public class StaticDataConfig
{
	/// <summary>
	/// Static holder for a shared instance; nothing in this class assigns it.
	/// </summary>
	public static StaticDataConfig sConfig;


	/// <summary>
	/// Separate asset locations for Android and iOS.
	/// </summary>
	public class assetsPath
	{
		public string android = string.Empty;
		public string ios = string.Empty;
	}

	public assetsPath assets;
	public string check_update_static = string.Empty;
	public string heroesst = string.Empty;
	public string skilldetails = string.Empty;
	public string items =  string.Empty;
	public string maps = string.Empty;
	public string player_lv = string.Empty;
	public string static_stories = string.Empty;


	public int version = 1;


	public StaticDataConfig()
	{
	}

	/// <summary>
	/// For example, with the server "thai" CheckUpdateStatic("x") returns "x"; with any other
	/// server it returns check_update_static whatever the argument.
	/// </summary>
	public string CheckUpdateStatic(string strPath)
	{
		if (CallService.m_strServer.Equals("thaidev")
		 || (CallService.m_strServer.Equals("thai"))
		    || (CallService.m_strServer.Equals("sea")))
			return strPath;
		return check_update_static;
	}


	public string HeroesSt(string strPath)
	{
		if (CallService.m_strServer.Equals("thaidev") 
			|| (CallService.m_strServer.Equals("thai"))
			|| (CallService.m_strServer.Equals("sea")))
			return strPath;
		return heroesst;
	}

	public string SkillDetail(string strPath)
	{
		if (CallService.m_strServer.Equals("thaidev")
			 || (CallService.m_strServer.Equals("thai"))
			|| (CallService.m_strServer.Equals("sea")))
			return strPath;
		return skilldetails;
	}

	public string Items(string strPath)
	{
		if (CallService.m_strServer.Equals("thaidev")
			 || (CallService.m_strServer.Equals("thai"))
		    || (CallService.m_strServer.Equals("sea")))
			return strPath;
		return items;
	}

	public string Maps(string strPath)
	{
		if (CallService.m_strServer.Equals("thaidev")
			 || (CallService.m_strServer.Equals("thai"))
		    || (CallService.m_strServer.Equals("sea")))
			return strPath;
		return maps;
	}

	public string PlayerLV(string strPath)
	{
		if (CallService.m_strServer.Equals("thaidev")
			 || (CallService.m_strServer.Equals("thai"))
		    || (CallService.m_strServer.Equals("sea")))
			return strPath;
		return player_lv;
	}

	public string StaticStories(string strPath)
	{
		if (CallService.m_strServer.Equals("thaidev")
			 || (CallService.m_strServer.Equals("thai"))
		    || (CallService.m_strServer.Equals("sea")))
			return strPath;
		return static_stories;
	}

	public string AssetsAndroid(string strPath)
	{
		if (CallService.m_strServer.Equals("thaidev")
			 || (CallService.m_strServer.Equals("thai"))
		    || (CallService.m_strServer.Equals("sea")))
			return strPath;
		return assets.android;
	}

	public string AssetIOS(string strPath)
	{
		if (CallService.m_strServer.Equals("thaidev")
			 || (CallService.m_strServer.Equals("thai"))
		    || (CallService.m_strServer.Equals("sea")))
			return strPath;
		return assets.ios;
	}

	/// <summary>
	/// On the three listed servers the path is returned as given. On any other server, a path
	/// containing "ios/" gives the iOS asset location and any other path gives the Android one.
	/// </summary>
	public string AssetsUse(string strPath)
	{
		if (CallService.m_strServer.Equals("thaidev")
			 || (CallService.m_strServer.Equals("thai"))
		    || (CallService.m_strServer.Equals("sea")))
			return strPath;
		if(strPath.Contains("ios/"))
			return assets.ios;
		return assets.android;
	}
}

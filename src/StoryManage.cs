/*
 * Loads the story data from Story.json in the persistent data folder into a list of StorySystem
 * stories and a static text table, then chooses which story is active. Load must run before
 * GetTextFromID or GetCurrentStory, because both read what it fills in.
 */
using UnityEngine.UI;

using System.Collections;
using System.IO;
using System;
using UnityEngine;
using LitJson;

public class StoryManage
{
	private ArrayList m_arrStory;
		
	private Int32 m_nCurrentStoryID;

	private static JsonData m_jsText;

	/// <summary>
	/// Looks the id up as a string key in the "text" section and returns its "th" entry when the
	/// language is Thai, and its "en" entry otherwise.
	/// </summary>
	public static string GetTextFromID(int id){
		JsonData jsID = m_jsText["" + id];
		string lang = "en";
		if (OptionSetting.GetCurLanguage () == (int)LANG.ENG) {
			lang = "en";
		}else if (OptionSetting.GetCurLanguage () == (int)LANG.THA) {
			lang = "th";
		}
		
		return jsID [lang].ToString();
	}

	public bool Load(JsonData js)
	{
		m_arrStory = new ArrayList();
		TextAsset story = null;
		
		JsonReader reader = null;
		JsonData jsAllData = null;

			string pathFile = Path.Combine (Application.persistentDataPath, "Story.json");
		    FileInfo fileL = new FileInfo(pathFile);
			if(fileL.Exists)
			{
				using(StreamReader readerL = fileL.OpenText())
				{
					var contents = readerL.ReadToEnd();
					reader = new JsonReader(contents);
					jsAllData = JsonMapper.ToObject(reader);
					readerL.Close();
				}
			}
			else
				return false;

		int i = 0;
		
		JsonData jsStory = null;
		// An exception here is swallowed and Load still returns true, keeping any stories added
		// before it.
		try{
			m_jsText = jsAllData ["text"];

			JsonData jsInnerStory = jsAllData["story"];
			foreach(DictionaryEntry Item in (IDictionary)jsInnerStory)
			{
				jsStory = (JsonData)Item.Value;
				var story1 = new StorySystem();
				story1.Load(jsStory);
				m_arrStory.Add(story1);
				i++;
			}
		}
		catch(Exception)
		{
			int k = 0;
			k++;
		}

		return true;
	}
	
	public StorySystem GetCurrentStory()
	{
		StorySystem selectedStory = null;
		
		// Every story is checked, so when several are enabled the last one in the list wins; null
		// when none is.
		for(int i = 0;i < m_arrStory.Count;i++)
		{
			StorySystem story = (StorySystem)(m_arrStory[i]);
			if(story.IsEnable())
			{
				selectedStory = (StorySystem)(m_arrStory[i]);
			}
		}
		
		return selectedStory;		
	}
}

/*
 * Holds one event's type, id and optional countdown parsed from a JSON entry. A static table
 * shared by all instances records the index of the first entry seen for each event type.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
public class PrepareEventView 
{	
	private string m_sEventType;
	private string m_sEventId;	
	private int m_nEventCountDown = -1 ;
	private System.DateTime m_tsTimeCountDown ;
	/// <summary>
	/// Keeps the first index per type; call ResetList before parsing a new list, or indices from
	/// earlier lists remain.
	/// </summary>
	private static Dictionary<string,int> EventTypeList = new Dictionary<string, int>();
	
	public string EVENTTYPE
	{
		get{
			return m_sEventType;
		}
	}

	public string EVENTID
	{
		get{
			return m_sEventId;
		}
	}
	
	public int EVENTCOUNTDOWN
	{
		get{
			return m_nEventCountDown;
		}
	}
	
	public System.DateTime TIMECOUNTDOWN
	{
		get{
			return m_tsTimeCountDown;
		}
	}
	
	public void SetJSON (LitJson.JsonData jsDat, int index)
	{
		m_sEventType = jsDat ["t"].ToString ();
		if(ContainEvent(m_sEventType)==false)
			AddEventToList(m_sEventType,index);
		
		m_sEventId = jsDat ["id"].ToString ();
		
		if (GameUtil.JsonDataContainsKey(jsDat, "ct") == true) {
			m_nEventCountDown = int.Parse(jsDat["ct"].ToString());			
			
			// The deadline is the current UTC time plus ct seconds, so "ct": 90 means 90 seconds
			// after SetJSON runs; without ct the countdown stays -1.
			System.DateTime d = System.TimeZoneInfo.ConvertTimeToUtc(DateTime.Now);
			
			m_tsTimeCountDown = d.AddSeconds(m_nEventCountDown);
		}
	}
	
	public static void ResetList()
	{
		EventTypeList.Clear();
	}
	public static bool ContainEvent(string eventName)
	{
		return EventTypeList.ContainsKey(eventName);	
	}
	public static void AddEventToList(string eventName, int index)
	{
		EventTypeList.Add(eventName, index);
	}
	public static int GetIndexForKey(string eventName)
	{
		if(EventTypeList.ContainsKey(eventName))
			return EventTypeList[eventName];
		return -1;
	}
}

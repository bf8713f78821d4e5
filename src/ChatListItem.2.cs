using UnityEngine;

/// <summary>
/// List entry for the chat list; all behaviour comes from GameUIListItem.
/// </summary>
public class ChatListItem : GameUIListItem 
{
	public ChatListItem() :base()
	{
	
	}
	// Use this for initialization
	void Start ()
	{
	
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	
	}
}

using UnityEngine;

/// <summary>
/// Has no behaviour of its own beyond GameUIListItem.
/// </summary>
public class ChatListItem : GameUIListItem
{
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}

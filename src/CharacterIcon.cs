/*
 * Shows one character slot as an icon with info, team and ally labels, and exposes the touch state
 * of its child HudInput. Child objects are found by name in Start, so SetData must be called
 * before Start for the icon and name to be filled in; a later SetData only stores the slot.
 * DragIcon greys the icon and labels it selected, UpdateData restores it, and RemoveData clears
 * the slot back to a base block sprite.
 */
using UnityEngine;
using LitJson;

public class CharacterIcon : MonoBehaviour 
{
	HudInput 		m_Input = null;
	float			m_fDownTime = 0.0f;
	CharacterSlot	m_CharSlotData = null;
	
	TypogenicText	m_TextInfo;
	TypogenicText	m_TextTeam;
	TypogenicText	m_TextAlly;
	
	GameObject		m_Cursor;
	SpriteRenderer	m_IconSprite;
	Color			m_defaultColor;
	
	/// <summary>
	/// These read false until Start has found the HudInput child.
	/// </summary>
	public bool 				Down
	{
		get{
			return m_Input != null && m_Input.Down;
		}
	}
	
	public bool 				Drag
	{
		get{
			return m_Input != null && m_Input.Drag;
		}
	}
	
	public bool					Enter
	{
		get{
			return m_Input != null && m_Input.Enter;
		}
	}
	
	public CharacterSlot		Character
	{
		get{
			return m_CharSlotData;
		}
	}
	
	public void ClearBtn()
	{
		if( m_Input != null )
		{
			m_Input.ClearBtn();
		}
	}
	
	public bool IsHaveChar()
	{
		// A slot with null data or with an empty character name counts as empty.
		if( m_CharSlotData == null ) return false;
		
		return m_CharSlotData.m_strCharName != string.Empty;
	}

	void Start () 
	{
		m_Input = transform.Find("Icon").GetComponent<HudInput>();
		m_IconSprite = transform.Find("Icon").GetComponent<SpriteRenderer>();
				
		m_TextInfo = transform.Find("TextInfo").GetComponent<TypogenicText>();
		m_TextTeam = transform.Find("TextTeam").GetComponent<TypogenicText>();
		m_TextAlly = transform.Find("TextAlly").GetComponent<TypogenicText>();
		
		m_Cursor = transform.Find("charHiglight").gameObject;
		m_Cursor.SetActive( false );
		
		m_TextInfo.Text = string.Empty;
		m_TextTeam.Text = string.Empty;
		m_TextAlly.Text = string.Empty;
		
		if( IsHaveChar() == true )
		{
			m_IconSprite.sprite = m_CharSlotData.GetCharSprite();
			m_CharSlotData.UpdateData(false);
			
			m_TextInfo.Text = m_CharSlotData.UnitName;
		}
	}

	public void RemoveData()
	{
		m_CharSlotData = null;		
		
		m_TextInfo.Text = string.Empty;
		m_TextTeam.Text = string.Empty;
		m_TextAlly.Text = string.Empty;
		
		string strIconPath = "icon/characterList/baseBlock";
		
		// Unity loads this path relative to a Resources folder, and it loads it again on every
		// call.
		m_IconSprite.sprite = Resources.Load<Sprite>(strIconPath);
	}
	
	public void ShowTeam()
	{		
		m_TextTeam.Text = string.Empty;
	}
	
	void Update () 
	{
	}
	
	public void SetData( CharacterSlot charSlotData )
	{
		m_CharSlotData = charSlotData;
	}
	
	public void Selected()
	{
	}

	public void DragIcon()
	{
		m_IconSprite.color = Color.gray;
		m_TextTeam.Text = "SELECTED";
	}
	
	public void UpdateData()
	{
		m_IconSprite.color = Color.white;
		m_TextTeam.Text = string.Empty;
	}
}

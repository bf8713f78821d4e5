/*
 * Drives one character slot icon. Start finds the child icon, texts and highlight, hides the
 * highlight, clears the texts and, if a character is stored, shows its sprite and name. SetData
 * only stores the slot, so the display shows what was stored before Start ran. RemoveData returns
 * the icon to the base block sprite, and the input properties forward to the child HudInput.
 */
using UnityEngine;

public partial class CharacterIcon : MonoBehaviour
{
    /// <summary>
    /// False while m_Input is null, as it is before Start.
    /// </summary>
    public bool Down
    {
        get { return m_Input != null && m_Input.Down; }
    }

    public bool Drag
    {
        get { return m_Input != null && m_Input.Drag; }
    }

    public bool Enter
    {
        get { return m_Input != null && m_Input.Enter; }
    }

    public void ClearBtn()
    {
        if (m_Input != null)
            m_Input.ClearBtn();
    }

    public CharacterSlot Character
    {
        get { return m_CharSlotData; }
    }

    public bool IsHaveChar()
    {
        if (m_CharSlotData == null)
            return false;
        // A stored slot with an empty name counts as no character.
        return m_CharSlotData.m_strCharName != string.Empty;
    }

    // Use this for initialization
    void Start()
    {
        m_Input = transform.Find("Icon").GetComponent<HudInput>();

        m_IconSprite = transform.Find("Icon").GetComponent<SpriteRenderer>();

        m_TextInfo = transform.Find("TextInfo").GetComponent<TypogenicText>();
        m_TextTeam = transform.Find("TextTeam").GetComponent<TypogenicText>();
        m_TextAlly = transform.Find("TextAlly").GetComponent<TypogenicText>();

        m_Cursor = transform.Find("charHiglight").gameObject;

        m_Cursor.SetActive(false);

        m_TextInfo.Text = string.Empty;
        m_TextTeam.Text = string.Empty;
        m_TextAlly.Text = string.Empty;

        if (IsHaveChar())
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
        string iconFileName = "icon/characterList/baseBlock";
        // Loaded by resource path on each call; the path must exist under a Resources folder.
        m_IconSprite.sprite = Resources.Load<Sprite>(iconFileName);
    }

    public void ShowTeam()
    {
        m_TextTeam.Text = string.Empty;
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetData(CharacterSlot charSlotData)
    {
        m_CharSlotData = charSlotData;
    }

    public void Selected()
    {
    }

    public void DragIcon()
    {
        // UpdateData undoes both the grey tint and the SELECTED text.
        m_IconSprite.color = Color.gray;
        m_TextTeam.Text = "SELECTED";
    }

    public void UpdateData()
    {
        m_IconSprite.color = Color.white;
        m_TextTeam.Text = string.Empty;
    }
}

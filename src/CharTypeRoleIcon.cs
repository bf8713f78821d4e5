/*
 * Shows a character's role sprite, with an optional localized role name on a child "Text" label,
 * and hides the whole object when the character has no role sprite.
 */
using UnityEngine;

public class CharTypeRoleIcon : MonoBehaviour 
{	
    private SpriteRenderer m_sprRoleIcon;
    private TypogenicText m_TextRoleName;

    void Awake()
    {
        m_sprRoleIcon = gameObject.GetComponent<SpriteRenderer>();
        // initRoleInfo resolves both references again when they are null, so it still works if it
        // is called before Awake has run (for example, on an object that is still inactive).
        m_TextRoleName = transform.Find("Text").gameObject.GetComponent<TypogenicText>();
    }
    // Use this for initialization
    void Start () 
	{
	}

    public void initRoleInfo(CharacterSlot CharSlot, bool roleTextOn = true)
    {
        GameCharacterData CharData = CharSlot.CharData;
        // Reads the slot's character data and uses the data overload below.
        initRoleInfo(CharData, roleTextOn);
    }

    public void initRoleInfo(GameCharacterData CharData, bool roleTextOn = true)
    {
        Sprite RoleSprite = CharData.GetRoleSprite();
        if(m_sprRoleIcon == null)
        {
            m_sprRoleIcon = gameObject.GetComponent<SpriteRenderer>();
        }
        if(m_TextRoleName == null)
        {   
            m_TextRoleName = transform.Find("Text").gameObject.GetComponent<TypogenicText>();
        }
        // With no role sprite the whole icon is deactivated. With a sprite it is reactivated
        // first, so a reused icon that was hidden earlier shows again.
        if(RoleSprite != null)
        {
            gameObject.SetActive(true);
            m_sprRoleIcon.sprite = RoleSprite;

            // Show/Hide Text with `roleTextOn`.
            m_TextRoleName.gameObject.SetActive(roleTextOn);
            // When roleTextOn is false the label is hidden and its previous string is left in
            // place.
            if(roleTextOn)
            {
                m_TextRoleName.Text = GameUtil.TEXT("role_type_" + CharData.GetRoleTypeText());
            }
        }
        else
        {
            gameObject.SetActive(false);
        }

    }
	// Update is called once per frame
	void Update () 
    {

	}
}

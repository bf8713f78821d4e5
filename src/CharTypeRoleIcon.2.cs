/*
 * Shows a character's role as a sprite with an optional localized caption, and hides the whole
 * object when the character data gives no role sprite. Both initRoleInfo overloads end in the
 * GameCharacterData one, which fetches the renderer and text again if they are still unset.
 */
using UnityEngine;

public partial class CharTypeRoleIcon : MonoBehaviour
{
	private void Awake()
	{
		this.m_sprRoleIcon = base.gameObject.GetComponent<SpriteRenderer>();
		this.m_TextRoleName = base.transform.Find("Text").gameObject.GetComponent<TypogenicText>();
	}

	// Use this for initialization
	void Start ()
	{
	}

	public void initRoleInfo(CharacterSlot CharSlot, bool roleTextOn = true)
	{
		GameCharacterData charData = CharSlot.CharData;
		this.initRoleInfo(charData, roleTextOn);
	}

	public void initRoleInfo(GameCharacterData CharData, bool roleTextOn = true)
	{
		Sprite roleSprite = CharData.GetRoleSprite();
		// The lookups repeat here because initRoleInfo can be called on an object whose Awake has
		// not run yet, for example while it is inactive.
		bool flag = this.m_sprRoleIcon == null;
		if (flag)
		{
			this.m_sprRoleIcon = base.gameObject.GetComponent<SpriteRenderer>();
		}
		bool flag2 = this.m_TextRoleName == null;
		if (flag2)
		{
			this.m_TextRoleName = base.transform.Find("Text").gameObject.GetComponent<TypogenicText>();
		}
		bool flag3 = roleSprite != null;
		if (flag3)
		{
			base.gameObject.SetActive(true);
			this.m_sprRoleIcon.sprite = roleSprite;
			this.m_TextRoleName.gameObject.SetActive(roleTextOn);
			bool flag4 = roleTextOn;
			if (flag4)
			{
				// The caption key is the role type text with "role_type_" in front of it.
				this.m_TextRoleName.Text = GameUtil.TEXT("role_type_" + CharData.GetRoleTypeText());
			}
		}
		else
		{
			// With no role sprite the object is deactivated, so a later call that has a sprite
			// must reactivate it, as the branch above does.
			base.gameObject.SetActive(false);
		}
	}

	void Update ()
	{
		
	}
	
}

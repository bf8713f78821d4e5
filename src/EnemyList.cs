/*
 * Fills one row of the prepare menu's enemy list. SetData finds the row's icon, element, name and
 * role children under a path built from nId, then either hides them for a null enemy or fills them
 * from the enemy's data.
 */
using UnityEngine;
using System;


class EnemyList
{
	private SpriteRenderer sprMonIcon;
	private SpriteRenderer sprElemIcom;
	private TypogenicText textName;
	private CharTypeRoleIcon sprRoleIcon;
	
	public EnemyList()
	{

	}

	public void SetData(GameCharacterData enemy,GameObject parrent,int nId)
	{
		// For nId 3 the children are looked up under PrepareMenu/EnemyList/EnemyList_3.
		string sPath="PrepareMenu/EnemyList/EnemyList_"+nId;
		sprMonIcon = parrent.transform.Find(sPath + "/IconEnemy").GetComponent<SpriteRenderer>();
		sprElemIcom = parrent.transform.Find(sPath + "/IconElement").GetComponent<SpriteRenderer>();
		textName = parrent.transform.Find(sPath + "/TextNameMon").GetComponent<TypogenicText>();
		sprRoleIcon = parrent.transform.Find(sPath + "/role").GetComponent<CharTypeRoleIcon>();
		if(enemy==null)
		{
			sprMonIcon.gameObject.SetActive(false);
			sprElemIcom.gameObject.SetActive(false);
			textName.gameObject.SetActive(false);
			sprRoleIcon.gameObject.SetActive(false);
		}
		else
		{
			sprMonIcon.gameObject.SetActive(true);
			sprElemIcom.gameObject.SetActive(true);
			textName.gameObject.SetActive(true);
			sprMonIcon.sprite = enemy.GetCharEnemyIcon() ;
			sprElemIcom.sprite = enemy.GetElementIcon();
			textName.Text = enemy.Title.ToUpper();
			sprRoleIcon.initRoleInfo(enemy,false);
		}

	}
}

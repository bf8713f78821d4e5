/*
 * Popup that announces a hero reaching maximum level. SetData must run before Start, because Start
 * builds the lookup key from m_heroID ("he" plus the id). Closing removes the first entry of
 * ActivityResult.Obj.m_arrJustLevelMax and plays the "end" animation. Update destroys the popup
 * once that animation is 98% done.
 */
using UnityEngine;

public partial class HeroLVMaxDialog : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		m_btOk = transform.Find ("popup/popUp_herolevelmax/bt_ok/bt_ok").GetComponent<HudInput>();
		m_textName = transform.Find ("popup/popUp_herolevelmax/icon/text_").GetComponent<TypogenicText>();
		SpriteRenderer spHeroIcom = transform.Find ("popup/popUp_herolevelmax/icon/icon_hero").GetComponent<SpriteRenderer>();
		
		m_btOk.SetMouseUpCallback( delegate(GameObject go) { OnClose(); });
		m_anim = GetComponentInChildren<Animator>();
		
		GameCharacterData gchar = HeroDataBase.CharData("he"+m_heroID);
		
		m_textName.Text = gchar.Title;
		
		spHeroIcom.sprite = gchar.GetCharIcon();
		// The star widget sits under the hero icon sprite.
		spHeroIcom.GetComponentInChildren<StarShow>().ShowStar(gchar.Stars);

		SendAnalytic.SendHeroesLevelMax(gchar.Name);
	}
	
	// Update is called once per frame
	void Update ()
	{
		if( m_bClose )
		{
			AnimatorStateInfo animinfo = m_anim.GetCurrentAnimatorStateInfo(0);
			
			if(animinfo.IsName("end"))
			{
				// The popup is destroyed just before the end clip finishes, so it never lingers on
				// the last frame.
				if(m_anim.GetCurrentAnimatorStateInfo(0).normalizedTime>=0.98f)
				{
					Destroy(gameObject);
				}
			}
		}
	}
	
	void OnClose()
	{
		// RemoveAt(0) throws if the list is already empty.
		ActivityResult.Obj.m_arrJustLevelMax.RemoveAt(0);
		m_anim.Play("end");
		m_bClose=true;
	}

	internal void SetData (int heroID, Camera cam)
	{
		GetComponent<Canvas>().worldCamera = cam;
		m_heroID = heroID;
	}	
}

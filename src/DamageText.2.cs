/*
 * Shows floating combat text built from sprites, such as damage numbers or effect words, and
 * removes it after 1.3 seconds. SetText or AppendText must fill strTextUse before Start, because
 * Start lays out the sprites once. Each frame, Update resizes the text based on its distance from
 * the camera, turns it to face the camera, and fades it out during its last 0.6 seconds. The
 * sprite renderers gathered by GenerateText are what the fade works on.
 */
using UnityEngine;
using System.Collections;

public partial class DamageText : MonoBehaviour {

	void Start()
	{
		m_vPosUse = transform.localPosition;
		
		// A camera named "3DText Camera" is used when the scene has one. Otherwise the main camera
		// is used.
		if(GameObject.Find("3DText Camera") != null)
			mCam = GameObject.Find("3DText Camera").GetComponent<Camera>();
		else
			mCam = Camera.main;
		
		m_fTime = 0;
		
		GenerateText();
		
		fCamLenght = (mCam.transform.position - this.transform.position).magnitude;
		
		// Scale is the distance to the camera divided by 20, kept between 0.1 and 0.5. A distance
		// of 6 gives 0.3, and a distance of 30 gives 1.5, which is capped to 0.5.
		fScale = fCamLenght/20f;
		
		if(fScale < 0.1f)
			fScale = 0.1f;
		if(fScale > 0.5f)
			fScale = 0.5f;
		
		this.transform.localScale = new Vector3(fScale,fScale,fScale);
		this.transform.rotation = mCam.transform.rotation;
	}
	
	void GenerateText()
	{
		char[] c_chSplit = {'\n'};
		
		// Each non-empty line becomes one row, stacked downward from y = 0.
		string[] a_str = strTextUse.Split(c_chSplit);
		
		m_goRootShow = transform.Find("text_show").gameObject;
		
		float fPosY = 0;
		float fHeightUse = 0;
		
		for (int ii = 0; ii < a_str.Length; ii++)
		{
			if(a_str[ii] == string.Empty)
				continue;
			
			int nNum = 0;
			// Lines that parse as integers are drawn digit by digit. Any other line is treated as
			// the name of an effect sprite.
			bool bNum = int.TryParse(a_str[ii],out nNum);
			
			GameObject goUse;
			Vector3 vPosUse = Vector3.zero;
			
			if(bNum)
			{
				char[] c_str = a_str[ii].ToCharArray();
				
				int nValueCh = 0;
				
				float fWidthUse = 0;
				
				float fTotalWithThisLine = 0;
				
				GameObject goNew;
				
				ArrayList aGONew = new ArrayList();
			
				for (int jj = 0; jj < c_str.Length; jj++)
				{
					nValueCh = int.Parse(string.Empty + c_str[jj]);
					
					// The digit's value is the child index in the number set. The critical set
					// takes priority over heal, and heal over normal.
					if(m_bCri)
						goUse = transform.Find("num_set_cri").GetChild(nValueCh).gameObject;
					else if(m_bHeal)
						goUse = transform.Find("num_set_heal").GetChild(nValueCh).gameObject;
					else
						goUse = transform.Find("num_set_normal").GetChild(nValueCh).gameObject;
					
					goNew = Instantiate(goUse) as GameObject;
					
					goNew.transform.parent = m_goRootShow.transform;
					
					goNew.transform.localPosition = vPosUse;
					
					goNew.name = string.Empty + nValueCh;
					
					// The width factor of 0.85 makes neighbouring digits overlap a little, and the
					// height factor of 1.1 leaves a gap between rows.
					fWidthUse = goNew.GetComponent<SpriteRenderer>().bounds.size.x*goNew.transform.localScale.x*0.85f;
					
					fHeightUse = goNew.GetComponent<SpriteRenderer>().bounds.size.y*goNew.transform.localScale.y*1.1f;
					
					aGONew.Add(goNew);
					
					vPosUse.x += fWidthUse;
					
					fTotalWithThisLine +=fWidthUse;
				}
				
				for (int kk = 0; kk < aGONew.Count; kk++)
				{
					Vector3 vPosGONew = ((GameObject)aGONew[kk]).transform.localPosition;
					
					// Shifting by half the total width centres the row. Three digits each 1 wide
					// start at x = 0, 1 and 2 and end at -1.5, -0.5 and 0.5.
					vPosGONew.x -= fTotalWithThisLine/2f;
					vPosGONew.y = fPosY;
					
					((GameObject)aGONew[kk]).transform.localPosition =  vPosGONew;
				}
				
				// The row advances by the height of its last digit.
				fPosY -= fHeightUse;
			}
			else
			{
				vPosUse.x = 0;
				vPosUse.y = fPosY;
				
				// For example, "Stun!" becomes "stun", and that name is searched for under
				// text_eff, then buff, then debuff.
				string strPrefabName = a_str[ii].Replace("!",string.Empty).ToLower();
				
				Transform tObjUse = transform.Find("text_eff").Find(strPrefabName);
				
				if(tObjUse == null) 
					tObjUse = transform.Find("buff").Find(strPrefabName);
				
				if(tObjUse == null)
					tObjUse = transform.Find("debuff").Find(strPrefabName);
				
				// A name that is not found adds nothing and does not move the next row down.
				if(tObjUse != null)
				{
					goUse = Instantiate(tObjUse.gameObject) as GameObject;
					
					goUse.transform.parent = m_goRootShow.transform;
					
					goUse.transform.localPosition = vPosUse;
					
					fHeightUse = goUse.GetComponent<SpriteRenderer>().bounds.size.y*goUse.transform.localScale.y*1.1f;
					
					fPosY -= fHeightUse;
				}
					
					
			}
			
			// Gathered again after each line, so it ends up holding every sprite created. If all
			// lines are empty, it stays unset, and Update checks for that.
			m_splr = m_goRootShow.GetComponentsInChildren<SpriteRenderer>();
			
		}
	}
	
	void Update()
	{
		m_fTime += Time.deltaTime;
		
		if(m_fTime > 1.3f)
			Destroy(gameObject);
		else
		{
			
			// The camera is looked up again if the cached one has been destroyed.
			if(mCam == null)
			{
				if(GameObject.Find("3DText Camera") != null)
					mCam = GameObject.Find("3DText Camera").GetComponent<Camera>();
				else
					mCam = Camera.main;
			}
			
			
			fCamLenght = (mCam.transform.position - this.transform.position).magnitude;
			
			fScale = fCamLenght/20f;
			
			if(fScale < 0.1f)
				fScale = 0.1f;
			if(fScale > 0.5f)
				fScale = 0.5f;
			
			this.transform.localScale = new Vector3(fScale,fScale,fScale);
			this.transform.rotation = mCam.transform.rotation;
			
			
			if(m_splr != null && m_fTime > 0.7f)
			{
				Color cl;
				
				// Alpha falls in a straight line from 1 at 0.7 s to 0 at 1.3 s. At 1.0 s it is 1 -
				// 0.3 / 0.6 = 0.5.
				float fAlpha = 1-(m_fTime - 0.7f)/0.6f;
				
				if(fAlpha <= 0)
					fAlpha = 0;
				
				for (int ii = 0; ii < m_splr.Length; ii++)
				{
					cl = m_splr[ii].color;
					cl.a = fAlpha;
					
					m_splr[ii].color = cl;
				}
			}
		}
	}
	
	public void SetStartColor(Color cl)
	{
	}
	
	public void SetColor(Color cl)
	{
	}
	
	public void SetSize(int nSize)
	{	
	}

	public void SetText(string strText)
	{
		strTextUse = strText;
	}

	public void AppendText(string strText)
	{
		// Concatenates with no separator, so the caller adds any '\n' needed to start a new row.
		strTextUse += strText;
	}
	
	public float GetHeight()
	{
		return 0;
	}
}

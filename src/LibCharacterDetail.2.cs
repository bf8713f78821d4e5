using UnityEngine;

public partial class LibCharacterDetail : MonoBehaviour
{
        private void Start() 
        {
                m_3dCam = GameObject.FindGameObjectWithTag("3d_cam").GetComponent<Camera>();
        }
        
        
        private void Update() 
        {
           if(m_ModelShow != null)
           {
             if(m_nInterActiveModelState == 0) // nothing
             {
                  if(Input.GetMouseButton(0))
                  {
                       if(IsIntersectModel())
                       {                    
                            m_nInterActiveModelState = 1;
                            m_vOldMouse = Input.mousePosition;
                       }
                  }
             }
             else if(m_nInterActiveModelState == 1) // mouse down
             {
#if (UNITY_EDITOR_OSX || UNITY_IOS || UNITY_EDITOR_WIN || UNITY_ANDROID || UNITY_IPHONE) && !(UNITY_TVOS)          
                 if(Input.GetMouseButtonUp(0))
                 {
                      m_nInterActiveModelState = 0;
                 }
                 else
                 {
                       Vector2 vDeltaMove = (m_vOldMouse - Input.mousePosition);
                       m_ModelShow.transform.Rotate(new Vector3(0, vDeltaMove.x,0));
                      
                 }
                 m_vOldMouse = Input.mousePosition;
#endif
             }
           }
             
        }

     //set character data
    public void SetCharacterData(GameCharacterData gcData)
    {
		m_HeroData = gcData;
        HudInput backButtonInput = transform.Find("backButton").GetComponent<HudInput>();
        backButtonInput.SetMouseUpCallback(OnButtonClick);
           
     // start load character model
			StartCoroutine(
				ABLoader.InstFromAssetBundleAsync(gcData.Prefab, 
					gcData.Prefab, 
					LoadDone, 0));
		var textName = transform.Find("info/TextRankVal").GetComponent<TypogenicText>();
		var textSex = transform.Find("info/TextSexVal").GetComponent<TypogenicText>();
		var textAtkType = transform.Find("info/TextAttackTypeVal").GetComponent<TypogenicText>();
		var textRace = transform.Find("info/TextRaceVal").GetComponent<TypogenicText>();
		var textHeroName = transform.Find("TextHeroName").GetComponent<TypogenicText>();
		var textHeroTitleName = transform.Find("TextHeroTitle").GetComponent<TypogenicText>();
		m_textSkillDetail = transform.Find("SkillDetail/TextSkillDetail")
			.GetComponent<TypogenicText>();
		
		m_drag = transform.Find("SkillDetail").GetComponent<Drag>();

			transform.Find("star").GetComponent<StarShow>().ShowStar(gcData.Stars);
        m_drag.DragReady();
        textHeroName.Text = gcData.Title.ToUpper();

		textHeroTitleName.Text = gcData.Alias.ToUpper();
		textName.Text = " : " + GameUtil.TEXT("rank_" + gcData.Rank.ToLower());
		textSex.Text = " : " + GameUtil.TEXT(gcData.Gender);
		textAtkType.Text = " : " + GameUtil.TEXT(gcData.AtkType);
		textRace.Text = " : " + GameUtil.TEXT(gcData.Race);

        // skill display
        m_SkillSprite = new SpriteRenderer[4];
        m_SkillButton = new HudInput[4];

        for(int i = 0 , n = 4 ; i <n; i++)
        {
           m_SkillSprite[i] = transform.Find("IconSkill/Skill_" + (i + 1)).GetComponent<SpriteRenderer>();
           m_SkillButton[i] = transform.Find("IconSkill/Skill_" + (i + 1)).GetComponent<HudInput>();
           m_SkillSprite[i].sprite = gcData.GetSkill(i + 1, 1).GetSprite(i);
           
           m_SkillButton[i].SetMouseUpCallback(OnSkillClick);
           
        }
        
        
        m_sprRoleIcon = transform.Find("role").GetComponent<CharTypeRoleIcon>();
        m_sprRoleIcon.initRoleInfo(m_HeroData, true);
        
        
        UpdateSkillDetail(1);
        
    }
    
  // load character done
	private void LoadDone(GameObject go, int nTag)
    {
        Transform herculesnode = transform.Find("hercules").transform;
        m_ModelShow = go.GetComponent<GameCharacter>();
        m_ModelShow.transform.parent = transform;
        m_ModelShow.transform.position = herculesnode.position;
        m_ModelShow.transform.rotation = herculesnode.rotation;
        m_ModelShow.transform.localScale = herculesnode.localScale;
        m_ModelShow.m_bModelOnly  = true;
    }
    
 // skill button click
    private void OnSkillClick(GameObject go)
    {
         if(go == m_SkillButton[0].gameObject)
         {
              UpdateSkillDetail(1);
         }
         else  if(go == m_SkillButton[1].gameObject)
         {
               UpdateSkillDetail(2);
               
         }
         else if(go == m_SkillButton[2].gameObject)
         {
             UpdateSkillDetail(3); 
         }
         else if(go == m_SkillButton[3].gameObject)
         {
             UpdateSkillDetail(4);  
         }
         
         
    }
    
    
	private void OnButtonClick(GameObject go)
    {
			Destroy(base.gameObject);
		if(OnCLose != null)
		{
			OnCLose();
		}
    
    }
    
    private void UpdateSkillDetail(int nID)
    {
         string strSkillDetail = string.Empty;
         GameSkill gSkill = null;
         for(int i = 1 ; i < 11 ; i++)
         {
              strSkillDetail += (GameUtil.TEXT("heroes_detail_level") + " " + i + "\n    ");
              gSkill = m_HeroData.GetSkill(nID , i);
              strSkillDetail += gSkill.SkillDetailText();
              if(i != 10)
              {
                  strSkillDetail += "\n\n";
              }
             if(i == 1)
             {
                 TypogenicText textSkillName = transform.Find("SkillDetail/TextSkillName")
                   .GetComponent<TypogenicText>();
                 textSkillName.Text = gSkill.Name;
             }
         }
         
          m_textSkillDetail.Text = strSkillDetail;
		m_textSkillDetail.RebuildMesh();
		m_drag.SetStart();
		m_drag.vMaxPos.y = m_drag.vStartPos.y 
				- (m_textSkillDetail.Height + 0.3f);
    }
    
    
    private bool IsIntersectModel()
    {
        var ray = m_3dCam.ScreenPointToRay (Input.mousePosition);
        var hits = Physics.RaycastAll (ray, Mathf.Infinity);
        if(hits.Length > 0)
        {
           foreach(var hit in hits)
           {
                if(hit.collider.gameObject == m_ModelShow.gameObject)
                {
                    return true;
                }
           }
        }
        
        
        return false;
    }
}

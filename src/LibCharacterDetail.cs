/*
 * Shows a hero's detail page: text stats, stars, role icon, four skill icons with a scrollable
 * per-level skill description, and a 3D model the player can spin by dragging. SetCharacterData is
 * the entry point. It starts an async load of the hero prefab, and the callback LoadDone places
 * the model, so the model can appear frames after the text. Update runs a two-state mouse loop
 * that starts only when a press ray-casts onto the model through the camera found in Start.
 * Closing destroys the page and then calls the OnCLose callback.
 */
using UnityEngine;

public class LibCharacterDetail : MonoBehaviour
{
    private GameCharacterData m_HeroData;


    private GameCharacter m_ModelShow;

    private TypogenicText m_textSkillDetail;
    private SpriteRenderer  [] m_SkillSprite;

    private HudInput[] m_SkillButton;

    private Drag m_drag;

    private Camera m_3dCam;
    /// <summary>
    /// A value of 0 means idle, and 1 means the model is rotating while the left button stays down.
    /// </summary>
    private int m_nInterActiveModelState = 0;
    private Vector3 m_vOldMouse;
    private CharTypeRoleIcon m_sprRoleIcon;
    internal System.Action OnCLose;




    // Use this for initialization
    void Start()
    {
        m_3dCam = GameObject.FindGameObjectWithTag("3d_cam").GetComponent<Camera>();

    }

    // Update is called once per frame
    void Update()
    {
        // Until LoadDone has run there is no model, so input is ignored.
        if (m_ModelShow != null)
        {
            if (m_nInterActiveModelState == 0)
            {
                // A drag begins only when the press lands on the model's collider; presses
                // elsewhere on the page do nothing here.
                if (Input.GetMouseButton(0) && IsIntersectModel())
                {
                    m_nInterActiveModelState = 1;
                    m_vOldMouse = Input.mousePosition;
                }
            }
            else if (m_nInterActiveModelState == 1)
            {
                if (Input.GetMouseButtonUp(0))
                {
                    m_nInterActiveModelState = 0;
                }
                else
                {
                    // Horizontal mouse movement becomes yaw: moving the mouse 10 pixels right
                    // gives a vMove.x of -10 and rotates the model -10 degrees about Y. The old
                    // position is refreshed every frame, so each frame rotates only by that
                    // frame's movement.
                    Vector3 vMove = m_vOldMouse - Input.mousePosition;
                    m_ModelShow.transform.Rotate(new Vector3(0, vMove.x, 0));
                }

                m_vOldMouse = Input.mousePosition;
            }
        }
    }

    public void SetCharacterData(GameCharacterData gcData)
    {
        m_HeroData = gcData;
        transform.Find("backButton").GetComponent<HudInput>().SetMouseUpCallback(OnButtonClick);
        // The prefab name is used as both the bundle name and the asset name, and LoadDone
        // receives the instance.
        StartCoroutine(ABLoader.InstFromAssetBundleAsync(gcData.Prefab, gcData.Prefab, LoadDone));


        TypogenicText textHeroRank = transform.Find("info/TextRankVal").GetComponent<TypogenicText>();
        TypogenicText textHeroSex = transform.Find("info/TextSexVal").GetComponent<TypogenicText>();
        TypogenicText textHeroType = transform.Find("info/TextAttackTypeVal").GetComponent<TypogenicText>();
        TypogenicText textHeroRace = transform.Find("info/TextRaceVal").GetComponent<TypogenicText>();

        TypogenicText textHeroName = transform.Find("TextHeroName").GetComponent<TypogenicText>();
        TypogenicText textHeroTitle = transform.Find("TextHeroTitle").GetComponent<TypogenicText>();
        m_textSkillDetail = transform.Find("SkillDetail/TextSkillDetail").GetComponent<TypogenicText>();
        m_drag = transform.Find("SkillDetail").GetComponent<Drag>();

        transform.Find("star").GetComponent<StarShow>().ShowStar(gcData.Stars);

        m_drag.DragReady();

        textHeroName.Text = gcData.Title.ToUpper();
        textHeroTitle.Text = gcData.Alias.ToUpper();

        // The rank is lowercased and prefixed with "rank_" to form a text key; rank "S" looks up
        // "rank_s".
        textHeroRank.Text = " : "+GameUtil.TEXT("rank_" + gcData.Rank.ToLower());
        textHeroSex.Text = " : "+ GameUtil.TEXT(gcData.Gender );  // Male 남성 Gender
        textHeroType.Text = " : " + GameUtil.TEXT(gcData.AtkType); //Attack Type
        textHeroRace.Text = " : " + GameUtil.TEXT( gcData.Race);

        m_SkillSprite = new SpriteRenderer[4];
        m_SkillButton = new HudInput[4];
        // There are exactly four skill slots, named Skill_1 to Skill_4, and each icon comes from
        // the level-1 data of skill i+1.
        for (int i = 0; i < 4; i++)
        {
            m_SkillSprite[i] = transform.Find("IconSkill/Skill_" + (i + 1)).GetComponent<SpriteRenderer>();
            m_SkillButton[i] = transform.Find("IconSkill/Skill_" + (i + 1)).GetComponent<HudInput>();
            m_SkillSprite[i].sprite = gcData.GetSkill(i + 1, 1).GetSprite( i);
            m_SkillButton[i].SetMouseUpCallback(OnSkillClick);
        }

        m_sprRoleIcon = transform.Find("role").GetComponent<CharTypeRoleIcon>();

        m_sprRoleIcon.initRoleInfo(m_HeroData,true);


        // The page opens showing the first skill.
        UpdateSkillDetail(1);
    }

    void LoadDone(GameObject go,int nTag)
    {
        // The model copies the position, rotation and scale of the "hercules" anchor node and
        // becomes a child of this page, so it is destroyed along with the page.
        Transform tm = transform.Find("hercules").transform;
        m_ModelShow = go.GetComponent<GameCharacter>();
        m_ModelShow.transform.parent = transform;
        m_ModelShow.transform.position = tm.position;
        m_ModelShow.transform.rotation = tm.rotation;
        m_ModelShow.transform.localScale = tm.localScale;
        m_ModelShow.m_bModelOnly = true;



    }

    void OnSkillClick(GameObject go)
    {
        // Matches the clicked object to its slot by reference, which gives skill IDs 1 to 4.
        if (go == m_SkillButton[0].gameObject)
        {
            UpdateSkillDetail(1);
        }
        else if (go == m_SkillButton[1].gameObject)
        {
            UpdateSkillDetail(2);
        }
        else if (go == m_SkillButton[2].gameObject)
        {
            UpdateSkillDetail(3);
        }
        else if (go == m_SkillButton[3].gameObject)
        {
            UpdateSkillDetail(4);
        }
    }

    void OnButtonClick(GameObject go)
    {

        // Unity defers Destroy to the end of the frame, so OnCLose still runs while this object
        // exists.
        Destroy(gameObject);
        if (OnCLose != null)
        {
            OnCLose();
        }
    }

    void UpdateSkillDetail(int nID)
    {
        string textSkillDetail = string.Empty;
        GameSkill tmpSkillData = null;
        // Joins levels 1 to 10 of one skill. Each level is a level heading followed by an indented
        // description, with a blank line between levels, and the skill name label takes the
        // level-1 name.
        for (int i = 1; i <= 10; i++)
        {
            textSkillDetail += GameUtil.TEXT("heroes_detail_level") + " " + i + "\n    ";
            tmpSkillData = m_HeroData.GetSkill(nID, i);
            textSkillDetail += tmpSkillData.SkillDetailText();
            if (i != 10)
            {
                textSkillDetail += "\n\n";
            }
            if (i == 1)
            {
                TypogenicText textSkillName = transform.Find("SkillDetail/TextSkillName").GetComponent<TypogenicText>();
                textSkillName.Text = tmpSkillData.Name;
            }
        }


        m_textSkillDetail.Text = textSkillDetail;
        // Rebuilding the mesh first makes Height match the new text before the scroll limit is set
        // below.
        m_textSkillDetail.RebuildMesh();
        m_drag.SetStart();
        // The scroll limit is the start position minus the text height and a 0.3 margin; a start y
        // of 2 and a height of 5 give a vMaxPos.y of -3.3.
        m_drag.vMaxPos.y = m_drag.vStartPos.y - (m_textSkillDetail.Height + 0.3f);
    }

    private bool IsIntersectModel()
    {
        // A hit counts only when the collider belongs to the same GameObject as the GameCharacter
        // component; colliders on child objects do not match.
        RaycastHit[] hits = Physics.RaycastAll(m_3dCam.ScreenPointToRay(Input.mousePosition), Mathf.Infinity);
        if (hits.Length > 0)
        {
            foreach (RaycastHit hit in hits)
            {
                if (hit.collider.gameObject == m_ModelShow.gameObject)
                {
                    return true;
                }
            }
        }
        return false;
    }

}

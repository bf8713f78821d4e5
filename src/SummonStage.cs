/*
 * Runs the summon stage sequence. PlaySummon starts the camera animation and effect and loads the
 * newest hero's model hidden. The summonCam relays then reveal the model, show the aura, open the
 * result screen and play its skill animation, and Skip performs those same steps at once.
 * m_bLoadModel marks a pending load and is also read by SummonResultUI to block clicks.
 */
using UnityEngine;

public class SummonStage : MonoBehaviour
{
    Animator m_ani;
    
    public GameCharacter m_summoned;
    GameObject m_Aura;
    internal SceneSummon m_pScene;

    internal bool m_bLoadModel = false;

    /// <summary>
    /// Set for heroes above four stars, so their reveal cannot be skipped.
    /// </summary>
    bool m_bCantSkip = false;

    // Use this for initialization
    void Start()
    {
        m_ani = transform.Find("summonStageCamGrp").GetComponent<Animator>();
        // Hands this stage to the camera group so that its relays can call back here.
        transform.Find("summonStageCamGrp").GetComponent<summonCam>().stageControl = this;
        transform.Find("effect").gameObject.SetActive(false);

        m_Aura = GameObject.Find("CharPos/summonResultShine");
        m_Aura.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void PlaySummon()
    {
        m_ani.Play( "camSummonStage" );
        transform.Find("effect").gameObject.SetActive(true);

        CharacterSlot cSlot = GamePlay.data.CharList.CharFromLastSlot();
        m_bCantSkip = false;
        if(cSlot.Star>4)
        {
            m_bCantSkip = true;
        }
        LoadModel(cSlot);
    }

    public void LoadModel( CharacterSlot cSlot, bool bHide = true)
    {
        // A request made while a load is pending is dropped, not queued.
        if (m_bLoadModel) return;
        m_bLoadModel = true;

        if (m_summoned != null)
        {
            Destroy(m_summoned.gameObject);
        }

        ScenePrepareS.ClearCacheChar();

        // bHide picks the callback: DoneLoadModel leaves the model inactive until
        // ShowSommonedHeroes, while DoneLoadModelShow activates it right away.
        if (bHide)
        {
            cSlot.GetModelGameObject(this, DoneLoadModel);
        }
        else
        {
            cSlot.GetModelGameObject(this, DoneLoadModelShow);
        }
    }

    void DoneLoadModelShow(GameObject go, int nTag)
    {
        Transform charPos = GameObject.Find("CharPos").transform;

        m_summoned = go.GetComponent<GameCharacter>();
        m_summoned.transform.position = charPos.position;
        m_summoned.transform.rotation = charPos.rotation;

        m_summoned.m_bModelOnly = true;
        m_summoned.m_bShadow = true;

        m_summoned.gameObject.SetActive(true);

        // The flag is cleared only in these callbacks, so until one fires, further loads and
        // result-screen clicks are ignored.
        m_bLoadModel = false;
    }

    void DoneLoadModel( GameObject go, int nTag )
    {
        Transform charPos = GameObject.Find("CharPos").transform;

        m_summoned = go.GetComponent<GameCharacter>();
        m_summoned.transform.position = charPos.position;
        m_summoned.transform.rotation = charPos.rotation;

        m_summoned.m_bModelOnly = true;
        m_summoned.m_bShadow = true;

        m_summoned.gameObject.SetActive(false);

        m_bLoadModel = false;
    }

    public void DisableButton()
    {
        GameObject.Find("SummonUI").SetActive(false);
    }

    public void EnableButton()
    {
        GameObject.Find("SummonUI").SetActive(true);
    }

    public void ShowAura()
    {
        m_Aura.SetActive(true);
    }

    public void ShowSommonedHeroes()
    {        
        if (m_summoned != null)
        {            
            m_summoned.gameObject.SetActive(true);
        }
    }

    public void ShowSummonedResult()
    {
        m_pScene.ShowSummonedResult();        
    }

    public void SummonedAct()
    {
        if (m_summoned != null) {
            m_summoned.PlayAnimate("Skill_0", 0);
        }
    }

    public bool Skip()
    {
        // Returns false and does nothing before the model has arrived or for a non-skippable
        // summon; otherwise it jumps the animation to "end".
        if (m_summoned == null) return false;
        if (m_bCantSkip) return false;

        ShowSommonedHeroes();
        ShowSummonedResult();
        ShowAura();
        SummonedAct();

        transform.Find("summonStageCamGrp").GetComponent<summonCam>().FireWork();

        m_ani.Play("end");
        transform.Find("effect").gameObject.SetActive(false);

        return true;
    }
}

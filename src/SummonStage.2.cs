/*
 * Runs the summon stage. PlaySummon starts the camera animation and effect, then loads the newest
 * hero's model, which stays hidden until ShowSommonedHeroes reveals it. m_bLoadModel marks a load
 * in progress: LoadModel will not start a second load, and SummonResultUI reads the flag to block
 * input. Skip jumps straight to the end state, except when no model is loaded yet or the hero has
 * more than four stars.
 */
using UnityEngine;
using LitJson;

public partial class SummonStage : MonoBehaviour
{
	void Start ()
    {        
        m_ani = transform.Find("summonStageCamGrp").GetComponent<Animator>();
        // Gives the camera group's summonCam a reference back to this stage.
        transform.Find("summonStageCamGrp").GetComponent<summonCam>().stageControl = this;

        transform.Find("effect").gameObject.SetActive(false);


        m_Aura = GameObject.Find("CharPos/summonResultShine");
        m_Aura.SetActive(false);
	}
	
	void Update ()
    {
	
	}

    public void PlaySummon()
    {
        m_ani.Play("camSummonStage");
        transform.Find("effect").gameObject.SetActive(true);


        CharacterSlot cSlot = GamePlay.data.CharList.CharFromLastSlot();
        
        m_bCantSkip = false;
        // A hero with more than four stars cannot be skipped, so its full reveal always plays.
        if ((cSlot.Star > 4))
        {
            m_bCantSkip = true;            
        }

        LoadModel(cSlot);
    }

    /// <summary>
    /// Destroys the previous model and clears the character cache before loading. bHide chooses the
    /// callback: true keeps the loaded model inactive, false shows it at once. The loading flag is
    /// cleared only inside those callbacks.
    /// </summary>
    public void LoadModel(CharacterSlot cSlot, bool bHide = true)
    {
        if (m_bLoadModel) return;
        m_bLoadModel = true;

        if (m_summoned != null)
        {
            Destroy(m_summoned.gameObject);
        }

        ScenePrepareS.ClearCacheChar();
        

        if (bHide)
            cSlot.GetModelGameObject(this, DoneLoadModel);
        else
            cSlot.GetModelGameObject(this, DoneLoadModelShow);


    }

    void DoneLoadModelShow(GameObject go, int nTag)
    {
        Transform tfPos = GameObject.Find("CharPos").transform;

        m_summoned = go.GetComponent<GameCharacter>();
        m_summoned.transform.position = tfPos.position;
        m_summoned.transform.rotation = tfPos.rotation;
        m_summoned.m_bModelOnly = true;
        m_summoned.m_bShadow = true;
        m_summoned.gameObject.SetActive(true);


        m_bLoadModel = false;
    }

    void DoneLoadModel(GameObject go,int nTag)
    {

        Transform tfPos = GameObject.Find("CharPos").transform;

        m_summoned = go.GetComponent<GameCharacter>();
        m_summoned.transform.position = tfPos.position;
        m_summoned.transform.rotation = tfPos.rotation;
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
            m_summoned.gameObject.SetActive(true);
        
    }

    public void ShowSummonedResult()
    {
        m_pScene.ShowSummonedResult();
    }

    public void SummonedAct()
    {
        if (m_summoned != null)
        {
            m_summoned.PlayAnimate("Skill_0");
        }
    }

    /// <summary>
    /// Returns true only when the skip happened. The steps below reproduce the end of the sequence
    /// immediately.
    /// </summary>
    public bool Skip()
    {
        if (m_summoned == null) return false;

        if (m_bCantSkip)
        {
            return false;
        }        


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

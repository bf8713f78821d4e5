/*
 * Flies a projectile in a straight line from its start position to a target point, lifted by the
 * target's effect offset. On arrival it destroys itself and triggers the owner's attack. For
 * single-foe skills Start takes the owner's current target. For group-foe skills it takes the
 * character given to SetTarget, judged by the edit scene's skill setting in edit mode and by the
 * skill's target type otherwise. The object is also destroyed once m_fTime passes m_fMaxtime.
 */
using UnityEngine;

public partial class FlyingWeapon : MonoBehaviour
{


    public GameCharacter Owner
    {
        get { return m_Owner; }
        set { m_Owner = value; }
    }

    /// <summary>
    /// For group-foe skills this must run before Start, which reads m_charTarget. Start also
    /// recomputes m_vDir as the full start-to-target vector, replacing the value set here.
    /// </summary>
    public void SetTarget(GameCharacter charTarget)
    {
        m_charTarget = charTarget;
        m_vTarget = charTarget.transform.position;
        m_fOffsetY = charTarget.m_EffectOffset;
        m_vTarget.y += m_fOffsetY;
        m_vDir = m_vTarget - transform.position;
        m_vDir = m_vDir.normalized * (fSpeed / 30.0f);
    }



    void Awake()
    {

    }

    // Use this for initialization
    void Start()
    {
        // With the physics components gone, the projectile moves only through the position Update
        // sets directly.
        Destroy(GetComponent<Collider>());
        Destroy(GetComponent<Rigidbody>());

        if (SceneEditScript.bEditMode)
        {

            if (SceneEditScript.GetSkillEdit().target == "single_foe")
            {
                m_vTarget = m_Owner.m_gTarget.transform.position;
                m_fOffsetY = m_Owner.m_gTarget.GetComponent<GameCharacter>().m_EffectOffset;
                m_vTarget.y += m_fOffsetY;
            }
            else if (SceneEditScript.GetSkillEdit().target == "group_foe")
            {
                m_vTarget = m_charTarget.transform.position;
                m_vTarget.y += m_charTarget.m_EffectOffset;
            }
        }
        else
        {
            if (m_Owner.getCurrentSkill().IsTargetType(GameSkill.TARGET._FOE))
            {
                m_vTarget = m_Owner.m_gTarget.transform.position;
                m_fOffsetY = m_Owner.m_gTarget.GetComponent<GameCharacter>().m_EffectOffset;
                m_vTarget.y += m_fOffsetY;
            }
            else if (m_Owner.getCurrentSkill().IsTargetType(GameSkill.TARGET._GROUP_FOE))
            {
                m_vTarget = m_charTarget.transform.position;
                m_vTarget.y += m_charTarget.m_EffectOffset;
            }

        }

        float fMaxSpeed = 1000;
        m_vStartPos = transform.position;
        m_vDir = m_vTarget - transform.position;
        // fSpeed is turned into a flight duration in seconds. With fMaxSpeed 1000, a speed of 700
        // gives (1000-700)/1000 = 0.3 s. Any speed of 900 or more is raised to the 0.1 s floor.
        fSpeed = (fMaxSpeed - fSpeed) / fMaxSpeed;
        if (fSpeed < 0.1f)
        {
            fSpeed = 0.1f;
        }
    }

    // Update is called once per frame
    void Update()
    {
        m_fTime += Time.deltaTime;
        if (m_fTime > m_fMaxtime)
        {
            Destroy(this.gameObject);
        }

        Vector3 vPos = transform.position;
        // This is the fraction of the flight completed. Capping it at 1 also marks arrival, and
        // arrival triggers the hit.
        float fSigTime = m_fTime / fSpeed;
        if (fSigTime > 1)
        {
            fSigTime = 1;
            WeaponHit();
        }
        // Because m_vDir spans the whole start-to-target vector, a fraction of 1 puts the
        // projectile exactly on the target point.
        vPos = m_vStartPos + (m_vDir * fSigTime);
        transform.position = vPos;
    }

    void WeaponHit()
    {
        if (SceneEditScript.bEditMode == true)
        {
            WeaponHitEdit();
            return;
        }

        if (m_Owner.getCurrentSkill().IsTargetType(GameSkill.TARGET._FOE))
        {
            Destroy(this.gameObject);
            Owner.DoAttackManual(m_strSoundAfterHit, m_strEffectAfterHit);
        }
        else if (m_Owner.getCurrentSkill().IsTargetType(GameSkill.TARGET._GROUP_FOE))
        {
            Destroy(this.gameObject);
            // For group attacks the owner's target is switched to this projectile's character
            // first, so DoAttackManual acts on that character.
            Owner.m_gTarget = m_charTarget.gameObject;
            Owner.DoAttackManual(m_strSoundAfterHit, m_strEffectAfterHit);
        }

    }

    /// <summary>
    /// Does the same as WeaponHit, but picks the branch from the edit scene's skill target string
    /// instead of the skill's target type.
    /// </summary>
    void WeaponHitEdit()
    {
        if (SceneEditScript.GetSkillEdit().target == "single_foe")
        {
            Destroy(this.gameObject);
            Owner.DoAttackManual(m_strSoundAfterHit, m_strEffectAfterHit);
        }
        else if (SceneEditScript.GetSkillEdit().target == "group_foe")
        {
            Destroy(this.gameObject);
            Owner.m_gTarget = m_charTarget.gameObject;
            Owner.DoAttackManual(m_strSoundAfterHit, m_strEffectAfterHit);
        }
    }
}

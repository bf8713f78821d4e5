/*
 * Moves a thrown projectile in a straight line from its spawn point to a target character and
 * triggers the owner's attack when it arrives. The spawner sets Owner and, for group attacks,
 * calls SetTarget. Start then picks the aim point, either from the owner's target or from that
 * character. The choice depends on the current skill's target type, or in edit mode on the edited
 * skill's target string. Update moves the projectile along the line over time and calls WeaponHit
 * on arrival, and the object is destroyed after at most three seconds.
 */
using UnityEngine;

public class FlyingWeapon : MonoBehaviour
{

    private GameCharacter m_Owner;

    private GameCharacter m_charTarget;

    private Vector3 m_vPos;
    private Vector3 m_vTarget;
    private Vector3 m_vDir;
    public float fSpeed = 10;

    private Vector3 m_vStartPos;

    private float m_fTime = 0.0f;

    private float m_fOffsetY = 0.3f;
    public string m_strEffectAfterHit = "Hit1";
    public string m_strSoundAfterHit = "hit";
    private float m_fMaxtime = 3f;

    public GameCharacter Owner
    {
        get { return m_Owner; }
        set { m_Owner = value; }
    }

    public void SetTarget(GameCharacter charTarget)
    {
        m_charTarget = charTarget;
        m_vTarget = charTarget.transform.position;
        m_fOffsetY = charTarget.m_EffectOffset;
        // The aim point is raised by the target's effect offset.
        m_vTarget.y += m_fOffsetY;
        m_vDir = (m_vTarget - transform.position);
        // Start later overwrites m_vDir with the unscaled offset from the start position to the
        // target.
        m_vDir = m_vDir.normalized * (fSpeed / 30);
    }

    void Awake()
    {
    }
    // Use this for initialization
    void Start()
    {
        // The physics components are removed, and the position is set directly in Update instead.
        Destroy(this.GetComponent<Collider>());
        Destroy(this.GetComponent<Rigidbody>());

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
        else if (m_Owner.getCurrentSkill().IsTargetType(GameSkill.TARGET._FOE))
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
        float fMaxDis = 1000;
        m_vStartPos = transform.position;
        m_vDir = (m_vTarget - transform.position);

        // fSpeed is turned into a flight time in seconds: the default of 10 gives (1000 - 10) /
        // 1000 = 0.99 s, and larger values shorten it down to the floor of 0.1 s.
        fSpeed = (fMaxDis - fSpeed) / fMaxDis;
        if (fSpeed < 0.1f)
        {
            fSpeed = 0.1f;
        }
    }
    // Update is called once per frame
    void Update()
    {
        m_fTime += Time.deltaTime;

        // The projectile is removed after m_fMaxtime seconds, whether or not it has hit.
        if (m_fTime > m_fMaxtime)
        {
            Destroy(gameObject);
        }

        Vector3 vPosTemp = transform.position;

        // fTemp is the fraction of the flight completed; at 1 the projectile sits on the aim point
        // and the hit is triggered.
        float fTemp = m_fTime / this.fSpeed;
        if (fTemp > 1)
        {
            fTemp = 1;
            WeaponHit();
        }
        vPosTemp = m_vStartPos + m_vDir * fTemp;
        transform.position = vPosTemp;
    }

    void WeaponHit()
    {
        if (SceneEditScript.bEditMode)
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
            // For group attacks, the owner's target is switched to this projectile's character
            // before the attack is applied.
            Owner.m_gTarget = m_charTarget.gameObject;
            Owner.DoAttackManual(m_strSoundAfterHit, m_strEffectAfterHit);
        }
    }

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

// Coin 흔들기 그리고 날다.
using System.Collections;
using UnityEngine;

public partial class CoinDropItem : MonoBehaviour
{
    void Start()
    {
        // Each coin launches with fStartForce plus a random upward boost of 0.3 to 1, and drifts
        // sideways at a random 0.4 to 0.8 units per second.
        m_fForce = fStartForce + Random.Range(0.3f, 1f);
        fMoveSpeed = Random.Range(0.4f, 0.8f);

        // Sin and Cos of the random integer give a unit vector in the x-z plane. The spin speed is
        // an integer from 180 to 619, used by Rotate as degrees per second.
        int nJ = Random.Range(0, 360);
        m_fRotateSpeed = Random.Range(180, 620);

        m_vDir.x = Mathf.Sin(nJ);
        m_vDir.z = Mathf.Cos(nJ);

        m_uiCam = GameObject.FindGameObjectWithTag("ui_cam").GetComponent<Camera>();
        // s_vPosTarget is static, so the first coin to start looks up the money icon's position
        // and later coins reuse it.
        if (s_vPosTarget == Vector3.zero)
        {
            s_vPosTarget = GameObject.Find("UI_Money/icon").transform.position;
        }
    }
    public void SetPos(Vector3 vPos)
    {
        transform.position = vPos;
    }
    /// <summary>
    /// Reuses the cached starBuffer prefab when one is set. Otherwise it loads strpar
    /// asynchronously, caches the asset in starBuffer and spawns the tail from it. The tail is
    /// parented to the coin and moved to the UI layer. If the load request is null, no tail is
    /// made.
    /// </summary>
    private IEnumerator ShowEffect(string strpar)
    {
        bool bound = true;
        if (starBuffer != null)
        {
            m_goTail = Instantiate(starBuffer, transform.position, Quaternion.identity) as GameObject;
            
            if (m_goTail != null)
            {
                // Instances that have neither GameParticle nor GameModelEffect get a ShaderControl
                // added.
                if (m_goTail.GetComponent<GameParticle>() == null && m_goTail.GetComponent<GameModelEffect>() == null)
                {
                    m_goTail.AddComponent<ShaderControl>();
                }
                m_goTail.layer = gameObject.layer;
                m_goTail.transform.parent = transform;
                GameUtil.ChangeLayers(LayerMask.NameToLayer("UI"), m_goTail);

                bound = false;
            }
        }
        if (bound)
        {
            ResourceRequest rr = ABLoader.LoadAsync("skill_effect", strpar, typeof(GameObject));
            if (rr != null)
            {
                while (!rr.isDone)
                    yield return new WaitForEndOfFrame();

                if (rr.asset != null)
                {
                    starBuffer = (GameObject)rr.asset;
                    m_goTail = Instantiate(starBuffer, transform.position, Quaternion.identity) as GameObject;
                    if (m_goTail.GetComponent<GameParticle>() == null && m_goTail.GetComponent<GameModelEffect>() == null)
                    {
                        m_goTail.AddComponent<ShaderControl>();
                    }
                    m_goTail.layer = gameObject.layer;
                    m_goTail.transform.parent = transform;
                    GameUtil.ChangeLayers(LayerMask.NameToLayer("UI"), m_goTail);
                }
            }
        }
    }
    /// <summary>
    /// Spawns a one-shot effect at vPos, not parented to the coin so it outlives it, and then
    /// destroys the coin. A null load request destroys the coin at once.
    /// </summary>
    IEnumerator ShowEffectCoin(string strpar,Vector3 vPos)
    {
        ResourceRequest rr = ABLoader.LoadAsync("skill_effect", strpar, typeof(GameObject));
        if (rr == null)
        {
            Destroy(gameObject);
        }
        else
        {
            while (!rr.isDone)
                yield return new WaitForEndOfFrame();

            if (rr.asset != null)
            {
                GameObject eff = Instantiate(rr.asset, vPos, Quaternion.identity) as GameObject;
                if (eff.GetComponent<GameParticle>() == null && eff.GetComponent<GameModelEffect>() == null)
                {
                    eff.AddComponent<ShaderControl>();
                }
                eff.layer = gameObject.layer;
                GameUtil.ChangeLayers(LayerMask.NameToLayer("UI"), eff);
            }

            Destroy(gameObject);
        }
    }
	
	// Update is called once per frame
	void Update () 
    {
        if (m_nState == (int)COINSTATE.HOP)
        {
            // m_fForce acts as vertical velocity and falls by 9 each second, like gravity.
            m_fForce -= Time.deltaTime * 9;
            
            Vector3 vMove = m_vDir * fMoveSpeed;
            Vector3 vPos = transform.position;
            vPos.y += m_fForce * Time.deltaTime;

            vPos += (vMove * Time.deltaTime);

            transform.Rotate(0, m_fRotateSpeed * Time.deltaTime, 0);

            m_fTime += Time.smoothDeltaTime;
            // The "coin" sound plays once, after the coin has been hopping for more than a second.
            if (m_bPlaySound && m_fTime > 1f)
            {
                m_bPlaySound = false;
                SceneManage.PlaySound("coin");
            }

            // A landing is a fall below height 0.28. Each landing cuts fStartForce by 30 percent:
            // from 3 it drops to 2.1 and the coin bounces, then to 1.47, which is under 1.5 and
            // ends the hopping.
            if (vPos.y < 0.28f && m_fForce < 0f)
            {
                fStartForce *= 0.7f;
                if (fStartForce < 1.5f)
                {
                    m_vDir.x = 0f;
                    m_vDir.z = 0f;

                    m_fTime = 0f;
                    m_nState = (int)COINSTATE.MOVE;

                    StartCoroutine(ShowEffect("effect_coin_tail"));

                    GameUtil.ChangeLayers(LayerMask.NameToLayer("UI"), gameObject);
                    // The world position goes to screen space through the main camera and back to
                    // world space through the UI camera. This keeps the coin on the same spot on
                    // screen after it moves to the UI layer.
                    Vector3 vPos2 = Camera.main.WorldToScreenPoint(transform.position); 
                    m_vStartPosLerb = m_uiCam.ScreenToWorldPoint(vPos2);

                    m_vTargetMove = s_vPosTarget;
                    transform.position = m_vStartPosLerb;
                    // Returning here keeps the end of the branch from overwriting the converted
                    // position with the world-space vPos.
                    return;
                }
                else
                {
                    
                    // The relaunch uses the reduced fStartForce, without the random boost from
                    // Start, and clamps the coin to the floor height.
                    m_fForce = fStartForce;
                    vPos.y = 0.28f;
                }
            }

            transform.position = vPos;
        }
        else if (m_nState == (int)COINSTATE.MOVE)
        {
            // At 3.2 per second the lerp reaches the target after about 0.31 seconds, and Lerp
            // clamps any value past 1. The 1.3 cutoff ends the flight after about 0.41 seconds
            // even if V3Equal never matches.
            m_fTime += Time.deltaTime * 3.2f;
            m_fEffectTime += Time.deltaTime;

            Vector3 vPos = Vector3.Lerp(m_vStartPosLerb, m_vTargetMove, m_fTime);
            transform.position = vPos;
            if (m_goTail != null)
            {
                m_goTail.transform.position = transform.position;
            }

            if (GameUtil.V3Equal(vPos, m_vTargetMove) || m_fTime > 1.3f)
            {
                // Gold is credited only once, because the state then becomes FINISH, which neither
                // branch of Update handles.
                UIBattleMoney.GetGold(m_fCoinValue);

                GameObject stars3 = GameObject.Find("stars3");
                // When an object named "stars3" exists, the arrival effect and its sound are
                // skipped and the coin is removed at once.
                if (stars3 == null)
                {
                    StartCoroutine(ShowEffectCoin("effect_coin", m_vTargetMove));
                    SceneManage.PlaySound("stars3");
                }
                else
                {
                    Destroy(gameObject);
                }

                m_nState = (int)COINSTATE.FINISH;
            }
        }

	}
}

/*
 * Animates one dropped coin through three states in m_nState: 0 bounces it in the world under
 * simple gravity, 1 flies it on the UI camera to the money icon with a trail, and 2 idles until it
 * is destroyed. On arrival it credits its share of gold to UIBattleMoney and spawns a burst effect
 * loaded from the skill_effect asset bundle. The trail prefab and target position live in static
 * fields, so whatever the first coin finds or loads is reused by later coins.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CoinDropItem : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Each coin starts with a random upward speed above fStartForce, a random sideways speed
		// and spin, and a direction on the horizontal plane.
		m_fForce = fStartForce + Random.Range (0.3f, 1f);
		fMoveSpeed = Random.Range (0.4f, 0.8f);

		int nAngle = Random.Range (0, 360);
		m_fRotateSpeed = Random.Range (180, 620);
		m_vDir.x = Mathf.Sin (nAngle);//-1 到 1
		m_vDir.z = Mathf.Cos (nAngle);

		m_uiCam = GameObject.FindGameObjectWithTag ("ui_cam").GetComponent<Camera>();
		// Vector3.zero marks the target as not yet found; the first coin looks up the money icon
		// and later coins reuse it.
		if (s_vPosTarget == Vector3.zero) {
			s_vPosTarget = GameObject.Find ("UI_Money/icon").transform.position;
		}
	}
	public void SetPos(Vector3 vPos)
	{
		transform.position = vPos;
	}

	static Vector3 s_vPosTarget = Vector3.zero;
	static GameObject starBuffer = null;

	/// <summary>
	/// Reuses the cached trail prefab when there is one; otherwise it loads the prefab
	/// asynchronously, caches it in starBuffer and instantiates it. The trail is parented to the
	/// coin and moved to the UI layer so that it draws with the coin. If no request can be made,
	/// the coin flies without a trail.
	/// </summary>
	IEnumerator ShowEffect(string strpar)
	{
		bool bMustCreate = true;
		if (starBuffer != null) {
			m_goTail = Instantiate(starBuffer, transform.position, Quaternion.identity);
			if(m_goTail != null) {
				if(m_goTail.GetComponent<GameParticle>() == null && m_goTail.GetComponent<GameModelEffect>() == null) {
					m_goTail.AddComponent<ShaderControl>();
				}
				m_goTail.layer = gameObject.layer;
				m_goTail.transform.parent = transform;
				GameUtil.ChangeLayers(LayerMask.NameToLayer("UI"), m_goTail);
				bMustCreate = false;
			} 
		} 

		if(bMustCreate) {
			AssetBundleRequest resourceRequest = ABLoader.LoadAsync("skill_effect",strpar,typeof(GameObject));
			if(resourceRequest == null) {
				yield break;
			}
			while(!resourceRequest.isDone){
				yield return new WaitForEndOfFrame();
			}
			if (resourceRequest.asset != null) {
				starBuffer = (GameObject)resourceRequest.asset;
				m_goTail = Instantiate(starBuffer, transform.position, Quaternion.identity);
				if(m_goTail.GetComponent<GameParticle>() == null && m_goTail.GetComponent<GameModelEffect>() == null) {
					m_goTail.AddComponent<ShaderControl>();
				}
				m_goTail.layer = gameObject.layer;
				m_goTail.transform.parent = transform;
				GameUtil.ChangeLayers(LayerMask.NameToLayer("UI"), m_goTail);
			}
		}
	}
	/// <summary>
	/// The coin is destroyed once the request finishes or cannot be made, whatever the result; the
	/// burst is placed at vPos and is not parented to the coin.
	/// </summary>
	IEnumerator ShowEffectCoin(string strpar, Vector3 vPos)
	{
		AssetBundleRequest resourceRequest = ABLoader.LoadAsync("skill_effect", strpar, typeof(GameObject));
		if(resourceRequest == null) {
			Destroy(this.gameObject);
			yield break;
		}
		while(!resourceRequest.isDone){
			yield return new WaitForEndOfFrame();
		}
		if (resourceRequest.asset != null) {
			GameObject goTemp = (GameObject)Instantiate(resourceRequest.asset, vPos, Quaternion.identity);
			if(goTemp.GetComponent<GameParticle>() == null && goTemp.GetComponent<GameModelEffect>() == null) {
				goTemp.AddComponent<ShaderControl>();
			}
			goTemp.layer = this.gameObject.layer;
			GameUtil.ChangeLayers(LayerMask.NameToLayer("UI"), goTemp);
		}
		Destroy(this.gameObject);
	}

	// Update is called once per frame
    void Update()
    {
        if (m_nState == 0)
        {
            // m_fForce acts as vertical speed and drops by 9 per second, like gravity.
            m_fForce -= Time.deltaTime * 9;
            Vector3 vDirAdd = m_vDir * fMoveSpeed;

            Vector3 vPos = transform.position;
            vPos.y += m_fForce * Time.deltaTime;
            vPos += vDirAdd * Time.deltaTime;

            transform.Rotate(0, m_fRotateSpeed * Time.deltaTime, 0);

            m_fTime += Time.smoothDeltaTime;

            if (m_bPlaySound && m_fTime > 1)
            {
                m_bPlaySound = false;
                SceneManage.PlaySound("coin");
            }
            // A landing is when the coin is below 0.28 while moving down. Each landing scales
            // fStartForce by 0.7: 4 becomes 2.8 and then 1.96, and both bounce again from 0.28.
            // The third landing gives 1.372, below 1.5, which ends the bounce phase.
            if (vPos.y < 0.28f && m_fForce < 0)
            {
                fStartForce *= 0.7f;
                if (fStartForce < 1.5f)
                {
                    m_vDir.x = 0;
                    m_vDir.z = 0;
                    // m_fTime was the sound timer in state 0; it is reset here so it can serve as
                    // the Lerp fraction starting at 0.
                    m_fTime = 0;
                    m_nState = 1;//开始移动阶段
                    StartCoroutine(ShowEffect("effect_coin_tail"));
                    GameUtil.ChangeLayers(LayerMask.NameToLayer("UI"), gameObject);
                    // The position goes to screen coordinates through the main camera and back
                    // into world space through the UI camera, so the coin keeps its place on
                    // screen when it moves to the UI layer.
                    Vector3 vScrPos = Camera.main.WorldToScreenPoint(transform.position);
                    m_vStartPosLerb = m_uiCam.ScreenToWorldPoint(vScrPos);
                    m_vTargetMove = s_vPosTarget;
                    transform.position = m_vStartPosLerb;
                    return;
                }
                else
                {
                    m_fForce = fStartForce;
                    vPos.y = 0.28f;
                }
            }
            transform.position = vPos;
        }
        else if (m_nState == 1)
        {
            // At 3.2 per second the Lerp fraction reaches 1 after about 0.31 seconds, where
            // Vector3.Lerp clamps it. The 1.3 limit ends the flight after about 0.41 seconds even
            // if the positions never compare equal.
            m_fTime += Time.deltaTime * 3.2f;
            m_fEffectTime += Time.deltaTime;//控制尾迹的时间。
            Vector3 vPos = Vector3.Lerp(m_vStartPosLerb, m_vTargetMove, m_fTime);
            transform.position = vPos;
            if (m_goTail != null)
            {
                m_goTail.transform.position = transform.position;
            }
            if (GameUtil.V3Equal(vPos, m_vTargetMove) || m_fTime > 1.3f)//LimitTime to suit the delta time while rendering.
            {
                // Each coin credits only its own share. The burst and sound play only when no
                // object named stars3 exists; otherwise the coin is removed at once.
                UIBattleMoney.GetGold(m_fCoinValue);
                if (GameObject.Find("stars3") == null)
                {
                    StartCoroutine(ShowEffectCoin("effect_coin", m_vTargetMove));
                    SceneManage.PlaySound("stars3");
                }
                else
                {
                    Destroy(this.gameObject);
                }
                // State 2 stops Update from crediting the gold again while the effect coroutine
                // finishes.
                m_nState = 2;
            }
        }
    }

	public bool m_bPlaySound = false;
	static int m_nNumSound = 0;

	Vector3 m_vDir = Vector3.zero;
	float m_fForce;
    float m_fRotateSpeed;
    float fMoveSpeed;
	float fStartForce = 4;
	Vector3 m_vTargetMove;
	int m_nState = 0;
	Camera m_uiCam;
	GameObject m_goTail;
	float m_fEffectTime = 0;
	Vector3 m_vStartPosLerb;

	/// <summary>
	/// Set by CoinDrop to this coin's share of the total value.
	/// </summary>
	internal float m_fCoinValue = 1;

	float m_fTime = 0;
}

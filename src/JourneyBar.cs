/*
 * Drives a wave progress bar. Start builds one marker per wave between two template spots and
 * places an icon at the current wave. StartMove then makes Update slide the icon to the next
 * wave's marker over 0.3 seconds. m_nIconMove holds the state: 0 keeps the icon pinned at the
 * current wave, 1 animates it, and 2 leaves it at the target. Show, Out and Hide play the animator
 * states or toggle the object.
 */
using UnityEngine;

public class JourneyBar : MonoBehaviour
{
    private int m_nMaxWave;
    private GameObject m_goIcon;
    private Vector3 m_vPosTarget;
    private int m_nIconMove;
    private Vector3 m_vecStartSpot;      // first wave. point
    private Vector3 m_vecPosIcon;
    private Vector3 m_vecStartMove;
    private TypogenicText m_text;

    private float m_fTime;

    void Start()
    {
        GameStage gs = GamePlay.GetCurrentStage();
        if (gs == null)
            return;
        m_nMaxWave = gs.GetNumWave();
        m_vecStartSpot = transform.Find("DLG/spot_1").position;
        Vector3 vEndSpot = transform.Find("DLG/spot_2").position;
        float fLen = vEndSpot.x - m_vecStartSpot.x;
        m_goIcon = transform.Find("DLG/journeyIcon").gameObject;
        m_vecPosIcon = m_goIcon.transform.position;

        m_text = transform.Find("DLG/header").GetComponent<TypogenicText>();
        m_text.Text = gs.Title.ToUpper();
        // Markers are spaced evenly. With the spots 10 units apart and 5 waves the interval is 2,
        // so spot_1 to spot_5 land at start+2 through start+10. The last of these sits on the end
        // spot and is hidden.
        float fInterval = fLen / (float)m_nMaxWave;
        // The start spot's position is already saved in m_vecStartSpot, so the template object
        // itself is no longer needed.
        Destroy(transform.Find("DLG/spot_1").gameObject);
        GameObject goSpot = transform.Find("DLG/spot_2").gameObject;
        Vector3 vPos = m_vecStartSpot;
        for (int i = 0; i < m_nMaxWave; i++)
        {
            vPos.x += fInterval;
            GameObject go = Instantiate(goSpot);
            go.name = "spot_" + (i + 1);
            go.transform.position = vPos;
            go.transform.parent = transform.Find("DLG");
            if (i == m_nMaxWave - 1)
            {
                go.SetActive(false);
            }
        }
        // Wave 0 puts the icon on the start spot, and wave N puts it on marker spot_N. The target
        // is always the next marker. The icon keeps its own original z.
        if (GamePlay.data.CurrentWaveId == 0)
        {
            Vector3 v = m_vecStartSpot;
            v.z = m_vecPosIcon.z;
            m_goIcon.transform.position = v;
            m_vPosTarget = transform.Find("DLG/spot_" + (GamePlay.data.CurrentWaveId + 1)).position;
        }
        else
        {
            Vector3 v = transform.Find("DLG/spot_" + GamePlay.data.CurrentWaveId).position;
            v.z = m_vecPosIcon.z;
            m_goIcon.transform.position = v;
            m_vPosTarget = transform.Find("DLG/spot_" + (GamePlay.data.CurrentWaveId + 1)).position;
        }
        Destroy(goSpot);
    }

    void Update()
    {
        if (!ABLoader.IsReady())
            return;
        if (m_nIconMove == 1)
        {
            // Progress is elapsed time over 0.3 s, clamped to 1 and applied to the x distance from
            // start to target, so after 0.15 s the icon is halfway. Once clamped, x equals the
            // target and the state becomes 2, where neither branch moves the icon.
            m_fTime += Time.smoothDeltaTime;
            Vector3 v = m_vecStartMove;
            float fDuration = 0.3f;
            float fMovePer = m_fTime / fDuration;
            if (fMovePer > 1f)
            {
                fMovePer = 1f;
            }
            float fPixel = (m_vPosTarget.x - m_vecStartMove.x) * fMovePer;
            v.x += fPixel;
            if (v.x == m_vPosTarget.x)
            {
                m_nIconMove = 2;
                v.x = m_vPosTarget.x;
            }
            v.z = m_vecPosIcon.z;
            m_goIcon.transform.position = v;
        }
        else if (m_nIconMove == 0)
        {
            // While idle, the icon is pinned to the current wave's position every frame, so a wave
            // change before StartMove shows at once.
            if (GamePlay.data.CurrentWaveId == 0)
            {
                Vector3 v = m_vecStartSpot;
                v.z = m_vecPosIcon.z;
                m_vecStartMove = v;
                m_goIcon.transform.position = m_vecStartMove;
            }
            else
            {
                Vector3 v = transform.Find("DLG/spot_" + GamePlay.data.CurrentWaveId).position;
                v.z = m_vecPosIcon.z;
                m_vecStartMove = v;
                m_goIcon.transform.position = m_vecStartMove;
            }
        }
    }

    /// <summary>
    /// Skipped until ABLoader.IsReady(). It resets the timer and recomputes start and target from
    /// the current wave id, so it can be called again for each new wave.
    /// </summary>
    public void StartMove()
    {
        if (!ABLoader.IsReady())
            return;
        m_nIconMove = 1;
        m_fTime = 0;
        if (GamePlay.data.CurrentWaveId == 0)
        {
            Vector3 v = m_vecStartSpot;
            v.z = m_vecPosIcon.z;
            m_vecStartMove = v;
            m_goIcon.transform.position = m_vecStartMove;
            m_vPosTarget = transform.Find("DLG/spot_" + (GamePlay.data.CurrentWaveId + 1)).position;
        }
        else
        {
            Vector3 v = transform.Find("DLG/spot_" + GamePlay.data.CurrentWaveId).position;
            v.z = m_vecPosIcon.z;
            m_vecStartMove = v;
            m_goIcon.transform.position = m_vecStartMove;
            m_vPosTarget = transform.Find("DLG/spot_" + (GamePlay.data.CurrentWaveId + 1)).position;
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
        gameObject.GetComponent<Animator>().Play("journeybar");
    }

    public void Out()
    {
        gameObject.GetComponent<Animator>().Play("journeybar_out");
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    void SetGamePlay(GamePlay gp)
    {
    }
}

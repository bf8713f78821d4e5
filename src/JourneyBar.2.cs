/*
 * Shows a stage's wave progress as a row of spot markers, with an icon that slides from the spot
 * of the finished wave to the next one. Start lays out one spot per wave between two template
 * spots and places the icon for GamePlay.data.CurrentWaveId. Update keeps the icon pinned there
 * until StartMove switches it into a 0.3-second slide. Show, Out and Hide control the bar's
 * visibility and its Animator clips.
 */
using UnityEngine;

public partial class JourneyBar : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        GameStage stage = GamePlay.GetCurrentStage();
        if (stage == null)
            return;

        m_nMaxWave = stage.GetNumWave();

        m_vecStartSpot = transform.Find("DLG/spot_1").position;

        // Only the x distance between the two template spots is used; the y and z of every placed
        // spot come from spot_1.
        float fEndPos;
        fEndPos = transform.Find("DLG/spot_2").position.x - m_vecStartSpot.x;

        m_goIcon = transform.Find("DLG/journeyIcon").gameObject;
        m_vecPosIcon = m_goIcon.transform.position;

        m_text = transform.Find("DLG/header").GetComponent<TypogenicText>();
         

        m_text.Text = stage.Title.ToUpper();

        // Each wave gets an equal share of that distance. With spot_1 at x 0, spot_2 at x 6 and 3
        // waves, the step is 2 and the clones land at x 2, 4 and 6.
        float fPerPos = fEndPos / m_nMaxWave;
       

        MonoBehaviour.Destroy(transform.Find("DLG/spot_1").gameObject);
        // spot_2 serves as the template for every clone and is only destroyed at the end of Start.
        GameObject goSampleSpot = transform.Find("DLG/spot_2").gameObject;
        Vector3 vecPos = m_vecStartSpot;
        for (int i = 0; i < m_nMaxWave; i++)
        {
            vecPos.x += fPerPos;
            GameObject goSpot = (GameObject)GameObject.Instantiate(goSampleSpot);
            goSpot.name = "spot_" + (i + 1);
            goSpot.transform.position = vecPos;
            goSpot.transform.parent = transform.Find("DLG");

            // The last clone sits at the end of the bar and is hidden. It still exists, so it can
            // be found by name as the target for the final wave.
            if (i == m_nMaxWave - 1)
            {
                goSpot.SetActive(false);
            }
        }

        // Wave 0 has no spot of its own, so the icon starts at the saved start position. From wave
        // k it starts at spot_k and aims at spot_k+1. The icon's own z is kept for its depth.
        if (GamePlay.data.CurrentWaveId == 0)
        {
            Vector3 pos = m_vecStartSpot;
            pos.z = m_vecPosIcon.z;
            m_goIcon.transform.position = pos;

            m_vPosTarget = transform.Find("DLG/spot_" + (GamePlay.data.CurrentWaveId + 1)).position;
        }
        else
        {
            Vector3 pos = transform.Find("DLG/spot_" + (GamePlay.data.CurrentWaveId)).position;
            pos.z = m_vecPosIcon.z;
            m_goIcon.transform.position = pos;

            m_vPosTarget = transform.Find("DLG/spot_" + (GamePlay.data.CurrentWaveId + 1)).position;
        }

        MonoBehaviour.Destroy(goSampleSpot);
    }

    // Update is called once per frame
    void Update()
    {
        if (!ABLoader.IsReady())
            return;

        // m_nIconMove is 0 while idle, 1 while sliding and 2 once the target x is reached; after
        // that, Update no longer moves the icon.
        if (m_nIconMove == 1)
        {
            m_fTime += Time.smoothDeltaTime;
            Vector3 vecPos = m_vecStartMove;
            // The slide is linear over 0.3 s of smoothed frame time. After 0.15 s fPerCent is 0.5,
            // so an icon going from x 2 to x 4 sits at x 3. The clamp stops it from overshooting.
            float fPerCent = m_fTime / 0.3f;

            if (fPerCent > 1)
                fPerCent = 1;

            float fPerMove = (m_vPosTarget.x - m_vecStartMove.x) * fPerCent;
            vecPos.x += fPerMove;

            if (vecPos.x == m_vPosTarget.x)
            {
                m_nIconMove = 2;
                vecPos.x = m_vPosTarget.x;
            }

            vecPos.z = m_vecPosIcon.z;
            m_goIcon.transform.position = vecPos;
        }
        else if (m_nIconMove == 0)
        {
            // While idle, the icon is placed at the current wave's start every frame, so it
            // follows changes to CurrentWaveId until StartMove runs.
            if (GamePlay.data.CurrentWaveId == 0)
            {
                Vector3 pos = m_vecStartSpot;
                pos.z = m_vecPosIcon.z;
                m_vecStartMove = pos;

                m_goIcon.transform.position = m_vecStartMove;
            }
            else
            {
                Vector3 pos = transform.Find("DLG/spot_" + (GamePlay.data.CurrentWaveId)).position;
                pos.z = m_vecPosIcon.z;
                m_vecStartMove = pos;

                m_goIcon.transform.position = m_vecStartMove;
            }
        }
    }

    /// <summary>
    /// Starts the slide from the current wave's spot to the next one. It does nothing until
    /// ABLoader is ready. Resetting m_fTime restarts the 0.3 s interpolation from zero.
    /// </summary>
    public void StartMove()
    {
        if (!ABLoader.IsReady())
            return;

        m_nIconMove = 1;
        m_fTime = 0;

        if (GamePlay.data.CurrentWaveId == 0)
        {
            Vector3 pos = m_vecStartSpot;
            pos.z = m_vecPosIcon.z;
            m_vecStartMove = pos;
            m_goIcon.transform.position = m_vecStartMove;

            m_vPosTarget = transform.Find("DLG/spot_" + (GamePlay.data.CurrentWaveId + 1)).position;
        }
        else
        {
            Vector3 pos = transform.Find("DLG/spot_" + (GamePlay.data.CurrentWaveId)).position;
            pos.z = m_vecPosIcon.z;
            m_vecStartMove = pos;
            m_goIcon.transform.position = m_vecStartMove;

            m_vPosTarget = transform.Find("DLG/spot_" + (GamePlay.data.CurrentWaveId + 1)).position;
        }
    }

    public void Show()
    {
        // Activates the object first and then plays the entry clip. Out only plays the exit clip
        // and leaves deactivation to Hide.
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

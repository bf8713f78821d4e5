/*
 * Arena result panel with four sections under DLG: victory score, victory rank, defeat score and
 * defeat rank. Each Show method activates one section and deactivates the other three, so exactly
 * one is visible after any call. The score sections also fill their numbers from GamePlay's arena
 * results. Separately, Update reveals the header 1.5 seconds after the component starts updating.
 */
using UnityEngine;

public class ResultArenaDialog : MonoBehaviour
{
    int m_nMode;
    float m_fTime               = 0.0f;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // The timer keeps growing, and after 1.5 s the header is found and activated again on
        // every frame.
        m_fTime += Time.deltaTime;
        if (m_fTime > 1.5f)
        {
            GameObject      text_header = transform.Find("text_header").gameObject;
            text_header.SetActive(true);
        }   
    }

    public void ShowVictoryScore()
    {
        GameObject goVictoryScore = transform.Find("DLG/victory_score").gameObject;
        goVictoryScore.SetActive(true);

        GameObject  goVictoryRank    = transform.Find("DLG/victory_rank").gameObject;
        goVictoryRank.SetActive(false);

        GameObject goDefeatScore = transform.Find("DLG/defeat_score").gameObject;
        goDefeatScore.SetActive(false);

        GameObject goDefeatRank = transform.Find("DLG/defeat_rank").gameObject;
        goDefeatRank.SetActive(false);

        TypogenicText       textScore = transform.Find("DLG/victory_score/text_score_num").GetComponent<TypogenicText>();
        TypogenicText       textPoint = transform.Find("DLG/victory_score/text_point_num").GetComponent<TypogenicText>();
        // Victory asks for score variant 1 and also shows the points; ShowDefeatScore asks for
        // variant 0 and shows no points.
        textScore.Text = GamePlay.ArenaResultScore( 1 );
        textPoint.Text = GamePlay.ArenaResultPoint();
    }

    /// <summary>
    /// Only switches sections; no rank text is filled.
    /// </summary>
    public void ShowVictoryRank()
    {
        GameObject goVictoryScore = transform.Find("DLG/victory_score").gameObject;
        goVictoryScore.SetActive(false);

        GameObject goVictoryRank = transform.Find("DLG/victory_rank").gameObject;
        goVictoryRank.SetActive(true);

        GameObject goDefeatScore = transform.Find("DLG/defeat_score").gameObject;
        goDefeatScore.SetActive(false);

        GameObject goDefeatRank = transform.Find("DLG/defeat_rank").gameObject;
        goDefeatRank.SetActive(false);
    }

    public void ShowDefeatScore()
    {
        GameObject goVictoryScore = transform.Find("DLG/victory_score").gameObject;
        goVictoryScore.SetActive(false);

        GameObject goVictoryRank = transform.Find("DLG/victory_rank").gameObject;
        goVictoryRank.SetActive(false);

        GameObject goDefeatScore = transform.Find("DLG/defeat_score").gameObject;
        goDefeatScore.SetActive(true);

        GameObject goDefeatRank = transform.Find("DLG/defeat_rank").gameObject;
        goDefeatRank.SetActive(false);

        TypogenicText       textScore = transform.Find("DLG/defeat_score/text_score_num").GetComponent<TypogenicText>();
        textScore.Text = GamePlay.ArenaResultScore(0);
    }

    public void ShowDefeatRank()
    {
        GameObject goVictoryScore = transform.Find("DLG/victory_score").gameObject;
        goVictoryScore.SetActive(false);

        GameObject goVictoryRank = transform.Find("DLG/victory_rank").gameObject;
        goVictoryRank.SetActive(false);

        GameObject goDefeatScore = transform.Find("DLG/defeat_score").gameObject;
        goDefeatScore.SetActive(false);

        GameObject goDefeatRank = transform.Find("DLG/defeat_rank").gameObject;
        goDefeatRank.SetActive(true);
    }

    /// <summary>
    /// Both dlgReady and EndDialog have empty bodies, so calling them changes nothing.
    /// </summary>
    public void dlgReady()
    {

    }

    public void EndDialog()
    {

    }

}

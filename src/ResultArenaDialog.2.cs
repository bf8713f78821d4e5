/*
 * Arena result dialog with four exclusive panels under DLG. Each Show method turns on one of the
 * victory score, victory rank, defeat score and defeat rank panels and turns off the other three.
 * The two score panels fill their numbers from GamePlay's arena result methods. Update reveals the
 * header once the accumulated frame time passes 1.5 seconds.
 */
using UnityEngine;

public partial class ResultArenaDialog : MonoBehaviour
{

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // m_fTime is never reset here, so once it passes 1.5 s the header stays active and is set
        // active again every frame.
        m_fTime += Time.deltaTime;
        if (m_fTime > 1.5f)
        {
            transform.Find("text_header").gameObject.SetActive(true);
        }
    }

    public void ShowVictoryScore()
    {
        transform.Find("DLG/victory_score").gameObject.SetActive(true);
        transform.Find("DLG/victory_rank").gameObject.SetActive(false);
        transform.Find("DLG/defeat_score").gameObject.SetActive(false);
        transform.Find("DLG/defeat_rank").gameObject.SetActive(false);

        TypogenicText text_score_num = transform.Find("DLG/victory_score/text_score_num").GetComponent<TypogenicText>();
        TypogenicText text_point_num = transform.Find("DLG/victory_score/text_point_num").GetComponent<TypogenicText>();

        // Argument 1 is passed on victory and 0 on defeat; only the victory panel also shows arena
        // points.
        text_score_num.Text = GamePlay.ArenaResultScore(1);
        text_point_num.Text = GamePlay.ArenaResultPoint();
    }

    /// <summary>
    /// The rank panels get no text here; only which panel is active changes.
    /// </summary>
    public void ShowVictoryRank()
    {
        transform.Find("DLG/victory_score").gameObject.SetActive(false);
        transform.Find("DLG/victory_rank").gameObject.SetActive(true);
        transform.Find("DLG/defeat_score").gameObject.SetActive(false);
        transform.Find("DLG/defeat_rank").gameObject.SetActive(false);
    }

    public void ShowDefeatScore()
    {
        transform.Find("DLG/victory_score").gameObject.SetActive(false);
        transform.Find("DLG/victory_rank").gameObject.SetActive(false);
        transform.Find("DLG/defeat_score").gameObject.SetActive(true);
        transform.Find("DLG/defeat_rank").gameObject.SetActive(false);

        TypogenicText text_score_num = transform.Find("DLG/defeat_score/text_score_num").GetComponent<TypogenicText>();
        // Same score lookup as ShowVictoryScore, called with 0 for defeat and without a points
        // line.
        text_score_num.Text = GamePlay.ArenaResultScore(0);
    }

    public void ShowDefeatRank()
    {
        transform.Find("DLG/victory_score").gameObject.SetActive(false);
        transform.Find("DLG/victory_rank").gameObject.SetActive(false);
        transform.Find("DLG/defeat_score").gameObject.SetActive(false);
        transform.Find("DLG/defeat_rank").gameObject.SetActive(true);
    }

    public void dlgReady()
    {
    }

    public void EndDialog()
    {
    }
}

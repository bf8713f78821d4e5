/*
 * Shows the three treasure chests and star progress gauges for the current map's difficulty.
 * UpdateBar reads the earned stars and the bonus data, sets each chest's state from its claim
 * record and star threshold, and fills three gauge segments. It hides the bar when there is no
 * bonus. Clicking a chest opens a claim dialog for that index. The dialog calls OnClaim, which
 * runs UpdateBar again, and m_acOnOpenTresure is raised if set.
 */
using UnityEngine;
using System;

public class AdventureTreasureBar : MonoBehaviour
{
    private Guage[] m_guage;
    private GameMap.Bonus m_gameBonus;
    internal Action m_acOnOpenTresure;
    private int nStarCheck = 0;

    private AdventureTreasure[] m_treasure = new AdventureTreasure[3];

    // Use this for initialization
    void Start()
    {
        if (!ABLoader.IsReady()) return;  //android back
    }

    public void UpdateBar()
    {
        GameMap gMap = GamePlay.GetCurrentMap();
        m_treasure[0] = this.transform.Find("tresure_1").GetComponent<AdventureTreasure>();
        m_treasure[1] = this.transform.Find("tresure_2").GetComponent<AdventureTreasure>();
        m_treasure[2] = this.transform.Find("tresure_3").GetComponent<AdventureTreasure>();
        m_guage = GetComponentsInChildren<Guage>(true);
        // Stars earned on the current difficulty; they are compared with each chest's STAR
        // threshold.
        nStarCheck = gMap.NumStarFromDifficult(gMap.m_nCurrentDifficult);
        // find star from difficult
        m_gameBonus = gMap.GetBonus(gMap.m_nCurrentDifficult);
        // Without bonus data for this difficulty the bar is hidden and the chests are left
        // untouched.
        if (m_gameBonus == null)
        {
            this.gameObject.SetActive(false);
            return;
        }
        this.gameObject.SetActive(true);
        for (int i = 0; i < 3; i++)
        {
            m_treasure[i].SetStar(m_gameBonus.STAR(i));
            // A claimed chest shows as emptied even when its star threshold is not met.
            if (GamePlay.data.Player.IsClaimedTreasure(m_gameBonus.TREASUREID(i)))
            {
                m_treasure[i].SetState(2);
            }
            else if (nStarCheck >= m_gameBonus.STAR(i))
            {
                m_treasure[i].SetState(1);
            }
            else
            {
                m_treasure[i].SetState(0);
            }

            m_treasure[i].SetMouseUpCallback(OnButtonClick);
        }
        // Each gauge covers the gap between thresholds. With thresholds 3, 6, 9 and 7 stars, the
        // gauges get 7/3, 4/3 and 1/3. The gauges come in hierarchy order, including inactive
        // ones.
        m_guage[0].SetValue(nStarCheck, m_gameBonus.STAR(0), 1);
        m_guage[1].SetValue(nStarCheck - m_gameBonus.STAR(0), m_gameBonus.STAR(1) - m_gameBonus.STAR(0), 1);
        m_guage[2].SetValue(nStarCheck - m_gameBonus.STAR(1), m_gameBonus.STAR(2) - m_gameBonus.STAR(1), 1);
    }

    void Update()
    {

    }
    // create dialog claim
    private void OnButtonClick(GameObject go)
    {
        GameObject goClaim = (GameObject)Resources.Load("UI/areaMap/TreasureClaimDialog");
        goClaim = Instantiate(goClaim);
        DialogTreasureClaim gTreasure = goClaim.GetComponent<DialogTreasureClaim>();
        // Maps the clicked object back to its chest index; 0 if none matches.
        int nIndex = 0;
        if (go == m_treasure[0].gameObject)
            nIndex = 0;
        else if (go == m_treasure[1].gameObject)
            nIndex = 1;
        else if (go == m_treasure[2].gameObject)
            nIndex = 2;
        gTreasure.SetTreasureItem(m_gameBonus, nIndex, nStarCheck);
        gTreasure.m_acOnClaim = OnClaim; ;
        // Added beside the bar under the same parent, not inside it.
        goClaim.transform.parent = this.transform.parent;
        // export call back to close chest
        if (m_acOnOpenTresure != null)
            m_acOnOpenTresure();
    }

    // claim
    private void OnClaim()
    {
        UpdateBar();
    }
}

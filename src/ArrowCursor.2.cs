/*
 * Shows which elemental advantage one character has over another by turning on one of four arrow
 * child objects. SetAdventage asks the player character for its advantage value against the target
 * and passes it to SetArrowColor. There, 100 turns on arrow_b, other positive values arrow_g,
 * negative values arrow, and zero arrow_y.
 */
using UnityEngine;
public partial class ArrowCursor : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Stores both characters, then picks the arrow from the player's advantage against the target.
    /// </summary>
    public void SetAdventage(GameCharacter gcPlayer, GameCharacter gcTarget)
    {
        m_player = gcPlayer;
        m_target = gcTarget;

        int nAdvantage = m_player.GetElementAdventage(m_target);
        SetArrowColor(nAdvantage);
    }

    public void SetArrowColor(int nMode)
    {
        // 100 is checked before the general positive case. Otherwise it would match nMode > 0 and
        // show arrow_g instead of arrow_b.
        if (nMode == 100)
        {
            // Guarantee
            transform.Find("arrow").gameObject.SetActive(false);
            transform.Find("arrow_g").gameObject.SetActive(false);
            transform.Find("arrow_y").gameObject.SetActive(false);
            transform.Find("arrow_b").gameObject.SetActive(true);
        }
        else
        if (nMode > 0)
        {
            // Favor
            transform.Find("arrow").gameObject.SetActive(false);
            transform.Find("arrow_g").gameObject.SetActive(true);
            transform.Find("arrow_y").gameObject.SetActive(false);
            transform.Find("arrow_b").gameObject.SetActive(false);
        }
        else if (nMode < 0)
        {
            // Disfavor
            transform.Find("arrow").gameObject.SetActive(true);
            transform.Find("arrow_g").gameObject.SetActive(false);
            transform.Find("arrow_y").gameObject.SetActive(false);
            transform.Find("arrow_b").gameObject.SetActive(false);
        }
        else
        {
            // Evenly
            transform.Find("arrow").gameObject.SetActive(false);
            transform.Find("arrow_g").gameObject.SetActive(false);
            transform.Find("arrow_y").gameObject.SetActive(true);
            transform.Find("arrow_b").gameObject.SetActive(false);
        }
    }
}

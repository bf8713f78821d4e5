/*
 * Fills one hero card in a library grid with stars, an icon, a "max" marker and a shortened name.
 * UpdateHero binds its child nodes on the first call, then shows heroes passed with bMax or bGot
 * in full color and tints the rest with the disable color. The label's own gradient colors are
 * captured once and restored on every call, so repeated updates of a reused card never stack the
 * dimming.
 */
using UnityEngine;

public class LibHeroItem : GameListItem
{
    private StarShow m_starShow;
    private SpriteRenderer m_heroimage;
    private SpriteRenderer m_Card;

    private GameObject m_goMax;

    private bool m_bEnable = false;

    /// <summary>
    /// Color.clear means "not captured yet", and the first UpdateHero replaces it with the label's
    /// real color.
    /// </summary>
    Color clDefaultColorTopLeft = Color.clear;
    Color clDefaultColorBottomLeft = Color.clear;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public override string GetName()
    {
        return "lib_hero_";
    }

    public void InitItem(GameItemData itmUse)
    {



    }

    bool IsHaveHero(GameCharacterData gcd)
    {
        return GamePlay.data.CharList.IsHaveCharacter(gcd.HeroID);
    }


    public void UpdateHero(GameCharacterData gcd,bool bMax = false,bool bGot = false)
    {
        // The lookups run only while either cached component is still missing.
        if (m_starShow == null || m_heroimage == null)
        {
            m_Card = transform.Find("card").GetComponent<SpriteRenderer>();
            m_starShow = transform.Find("card/star").GetComponent<StarShow>();
            m_heroimage = transform.Find("card/hero").GetComponent<SpriteRenderer>();
            m_goMax = transform.Find("card/max").gameObject; 
        }

        m_bEnable = true;


        
        m_starShow.ShowStar(gcd.Stars); //별 개수
        m_heroimage.sprite = gcd.GetCharIcon();
        
        m_goMax.SetActive(bMax);

        // Lowercases the title, capitalizes its first letter, and cuts anything longer than 12
        // characters to 12 plus "..", so "GREAT WARRIOR KING" becomes "Great warrio..". The title
        // must be non-empty for the Substring(0, 1) call.
        string strName = gcd.Title.ToLower();
        strName = strName.Substring(0, 1).ToUpper() + strName.Substring(1, strName.Length - 1);
        if (strName.Length > 12)
        {
            strName = strName.Substring(0, 12);
            strName += "..";
        }

        TypogenicText tt = transform.Find("card/text").GetComponent<TypogenicText>();

        Color clFont = tt.ColorBottomLeft;
        

        tt.Text = strName;
        if (m_bEnable)
        {
            GameUtil.UpdateBtnSelected(gameObject, Color.white ,false);
            clFont.a = 1;
        }
        else
        {
            GameUtil.UpdateBtnSelected(gameObject, GameUtil.colorNotSelected, false);
            clFont.a = 0.5f;
        }
        tt.ColorBottomLeft  = clFont;

        // The bottom-left default is captured after its alpha has been set to 1 just above.
        if (clDefaultColorBottomLeft.Equals(Color.clear))
        {
            clDefaultColorBottomLeft= tt.ColorBottomLeft;
        }
        if (clDefaultColorTopLeft.Equals(Color.clear))
        {
            clDefaultColorTopLeft = tt.ColorTopLeft;
        }


        // Owned or maxed heroes get the stored label colors. All others get the same stored colors
        // multiplied channel by channel by colorDisable, with full alpha; a red of 1.0 under a
        // disable red of 0.5 becomes 0.5.
        if (bMax|| bGot)
        {
            tt.ColorTopLeft = clDefaultColorTopLeft;
            tt.ColorBottomLeft = clDefaultColorBottomLeft;
            GameUtil.UpdateBtnSelected(transform.gameObject ,1);
        }
        else
        {
            // Resetting to the defaults first stops the multiplication from compounding across
            // calls.
            tt.ColorTopLeft = clDefaultColorTopLeft;
            tt.ColorBottomLeft = clDefaultColorBottomLeft;
            GameUtil.UpdateBtnSelected(transform.gameObject, GameUtil.colorDisable,true);

            Color clColor = tt.ColorTopLeft;
            clColor.r = clColor.r * GameUtil.colorDisable.r;
            clColor.g = clColor.g * GameUtil.colorDisable.g;
            clColor.b = clColor.b * GameUtil.colorDisable.b;
            clColor.a = 1;

            tt.ColorTopLeft = clColor;



            clColor = tt.ColorBottomLeft;
            clColor.r = clColor.r * GameUtil.colorDisable.r;
            clColor.g = clColor.g * GameUtil.colorDisable.g;
            clColor.b = clColor.b * GameUtil.colorDisable.b;
            clColor.a = 1;
            tt.ColorBottomLeft = clColor;
        }

    }

}

/*
 * Displays one hero card in the library grid. The list view calls UpdateHero per cell, which
 * caches the child renderers on first use and shows stars, icon and max marker. It also writes a
 * shortened name and tints the card and name either at full color or darkened by
 * GameUtil.colorDisable, depending on whether the hero is maxed or obtained.
 */
using UnityEngine;

public partial class LibHeroItem : GameListItem
{
    public LibHeroItem()
    {
        // Color.clear marks the default name colors as not yet captured; UpdateHero records the
        // real ones on its first call.
        clDefaultColorTopLeft = Color.clear;
        clDefaultColorBottomLeft = Color.clear;
    }

    private void Start()
    {
       
    }

    private void Update()
    {
       
    }

    public override string GetName()
    {
        return "lib_hero_";
    }
    

    public void InitItem(GameItemData itmUse)
    {
       
    }

    private bool IsHaveHero(GameCharacterData gcd)
    {
        return GamePlay.data.CharList.IsHaveCharacter(gcd.HeroID);
    }
    
    //update hero icon and star 
    public void UpdateHero(GameCharacterData gcd , bool bMax = false , bool bGot = false)
    {
          // Child lookups run once; later calls reuse the cached references.
          if(m_starShow == null || m_heroimage == null)
          {
               m_Card = transform.Find("card").GetComponent<SpriteRenderer>();
               m_starShow = transform.Find("card/star").GetComponent<StarShow>();
               m_heroimage = transform.Find("card/hero").GetComponent<SpriteRenderer>();
               m_goMax = transform.Find("card/max").gameObject;
          }
          
          m_bEnable = true;
          m_starShow.ShowStar(gcd.Stars);
          m_heroimage.sprite = gcd.GetCharIcon();
          m_goMax.SetActive(bMax);
          string strHero = gcd.Title.ToLower();
          // Capitalizes only the first letter, so "ARES" becomes "Ares"; an empty title makes
          // Substring throw.
          strHero = strHero.Substring(0 , 1).ToUpper() + strHero.Substring(1, strHero.Length - 1);
          // Names longer than 12 characters keep the first 12 plus "..", so a 15-character name
          // shows as 14 characters.
          if(strHero.Length > 12)
          {
               strHero = strHero.Substring(0 , 12);
               strHero += "..";
          }
          
          TypogenicText text = transform.Find("card/text").GetComponent<TypogenicText>();
          Color cl = text.ColorBottomLeft;
          text.Text = strHero;
        if(m_bEnable)
        {
             GameUtil.UpdateBtnSelected(gameObject , Color.white , false);
             cl.a = 1;
        }
        else
        {
            GameUtil.UpdateBtnSelected(gameObject ,    GameUtil.colorNotSelected , false);
            cl.a = 0.5f;
        }
        
        text.ColorBottomLeft = cl;
        
        
        // Defaults are captured from the text only once, after the alpha above has been set to 1,
        // so later calls always restore the same base colors.
        if(clDefaultColorBottomLeft.Equals(Color.clear))
        {
            clDefaultColorBottomLeft = text.ColorBottomLeft;
        }
        
        if(clDefaultColorTopLeft.Equals(Color.clear))
        {
            clDefaultColorTopLeft = text.ColorTopLeft;
        }
        
        
        if(bMax || bGot)
        {
               
               text.ColorTopLeft = clDefaultColorTopLeft;
               text.ColorBottomLeft = clDefaultColorBottomLeft;
               GameUtil.UpdateBtnSelected(this.transform.gameObject , 1);
          }
          else
          {
             // Restoring the defaults before multiplying stops repeated calls on the same cell
             // from darkening the name further each time. Each channel is scaled by colorDisable
             // with alpha forced to 1.
             text.ColorTopLeft = clDefaultColorTopLeft;
               text.ColorBottomLeft = clDefaultColorBottomLeft;
               GameUtil.UpdateBtnSelected(this.transform.gameObject , GameUtil.colorDisable , true);
               
               Color cl2 = text.ColorTopLeft;
               cl2.r *= GameUtil.colorDisable.r;
               cl2.g *= GameUtil.colorDisable.g;
               cl2.b *= GameUtil.colorDisable.b;
               cl2.a = 1;
               text.ColorTopLeft = cl2;
               
               cl2 = text.ColorBottomLeft;
               cl2.r *= GameUtil.colorDisable.r;
               cl2.g *= GameUtil.colorDisable.g;
               cl2.b *= GameUtil.colorDisable.b;
               cl2.a = 1;
               text.ColorBottomLeft = cl2;
          }
    }
    
}

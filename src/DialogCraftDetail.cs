/*
 * Fills a detail popup with an item's title in upper case and lines saying where it can be
 * obtained. It then stretches the "bg" child's y scale to match the height of the text. Show can
 * be called again for another item, and GetSize reports the world bounds of the resized
 * background.
 */
using UnityEngine;

public class DialogCraftDetail : MonoBehaviour
{
    private GameItemData m_item;
    private TypogenicText m_textName;
    private TypogenicText m_textDetail;
    private bool bFirstRun = false;
    private Vector3 m_vOriginalScale;
    private Vector3 m_vCurrentPos;
    private GameObject m_gText;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    internal void Show(GameItemData itm)
    {
        m_item = itm;
        m_textName = transform.Find("text/text_name").GetComponent<TypogenicText>();
        m_textDetail = transform.Find("text/text_detail").GetComponent<TypogenicText>();
        m_textName.Text = itm.Title.ToUpper();
        m_textDetail.Text = string.Empty;
        // The else branches bind like this: items that can be bought get either the arena-shop
        // line or the shop line. Items that can't be bought get the arena line only if their type
        // contains "arena", and otherwise get no line.
        if (itm.IsCanBuy())
            if (itm.Type.Contains("arena"))
                m_textDetail.Text += "- " + GameUtil.TEXT("dialog_craft_detail_arena_shop") + "\n";
            else
                m_textDetail.Text += "- " + GameUtil.TEXT("dialog_craft_detail_shop") + "\n";
        else
            if (itm.Type.Contains("arena"))
            m_textDetail.Text += "- " + GameUtil.TEXT("dialog_craft_detail_arena") + "\n";
        m_textDetail.Text += itm.GetPlaceNameShow();
        m_textDetail.RebuildMesh();

        // The original scale is captured only on the first Show, so later calls scale from it
        // rather than from an already stretched size.
        if (!bFirstRun)
        {
            bFirstRun = true;
            m_vOriginalScale = transform.Find("bg").localScale;
        }


        Vector3 newScale = m_vOriginalScale;
        float fHeight =m_textDetail.Height+0.6f;
        // For example, a text height of 1.4 gives fHeight 2.0 and a y scale of 2.0 × 50 + 5 = 105.
        // The x and z scales stay at their original values.
        newScale.y = (fHeight) * 50f + 5f;
        transform.Find("bg").localScale = newScale;
    }


    public Vector3 GetSize()
    {
        return transform.Find("bg").GetComponent<Renderer>().bounds.size;
    }


}

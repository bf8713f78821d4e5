/*
 * Fills a detail popup for a craftable item. Show writes the upper-cased title, builds the detail
 * text from where the item can be obtained, then stretches the "bg" child vertically to fit that
 * text. GetSize reports the rendered bounds that result from this resizing.
 */
using UnityEngine;

public partial class DialogCraftDetail : MonoBehaviour
{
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
        this.m_item = itm;
        this.m_textName = transform.Find("text/text_name").GetComponent<TypogenicText>();
        this.m_textDetail = transform.Find("text/text_detail").GetComponent<TypogenicText>();

        this.m_textName.Text = (itm.Title).ToUpper();

        this.m_textDetail.Text = string.Empty;

        // A buyable item gets one shop line, worded for the arena shop when its type contains
        // "arena". An item that cannot be bought gets the arena line only if it is arena-typed,
        // and otherwise gets no prefix line.
        if(itm.IsCanBuy())
        {
            if(itm.Type.Contains("arena"))
            {
                this.m_textDetail.Text += "- " + GameUtil.TEXT("dialog_craft_detail_arena_shop") + "\n";
            }
            else
            {
                this.m_textDetail.Text += "- " + GameUtil.TEXT("dialog_craft_detail_shop") + "\n";
            }
        }
        else if (itm.Type.Contains("arena"))
        {
            this.m_textDetail.Text += "- " + GameUtil.TEXT("dialog_craft_detail_arena") + "\n";
        }

        this.m_textDetail.Text = this.m_textDetail.Text + itm.GetPlaceNameShow();

        // The mesh is rebuilt before Height is read below, so the background is sized to the new
        // text.
        this.m_textDetail.RebuildMesh();

        if(bFirstRun == false)
        {
            bFirstRun = true;
            // The bg scale is captured only on the first call, and each resize works from a copy
            // of it in which only y is replaced.
            m_vOriginalScale = transform.Find("bg").localScale;
        }

        Vector3 size = m_vOriginalScale;
        float HEIGHT_MAGIC = (this.m_textDetail.Height + 0.6f);
        // Example: a text height of 1.4 gives (1.4 + 0.6) * 50 + 5 = 105 for the y scale.
        size.y = HEIGHT_MAGIC * 50 + 5;
        transform.Find("bg").localScale = size;
    }

    public Vector3 GetSize()
    {
        return transform.Find("bg").GetComponent<Renderer>().bounds.size;
    }
}

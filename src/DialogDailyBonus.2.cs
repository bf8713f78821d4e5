/*
 * Shows a reward popup from server JSON. InitData takes the first entry of an array and
 * InitDataWitJson takes a single gift object. Either one draws the gift into "item_detail", makes
 * "bt_yes" destroy the dialog, and plays two sounds. When there is nothing to show, the dialog
 * destroys itself at once.
 */
using UnityEngine;

public partial class DialogDailyBonus : MonoBehaviour
{
    
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void InitData(LitJson.JsonData js)
    {
        // Only element 0 is drawn; later gifts in the array are not shown, and an empty array
        // closes the dialog immediately.
        if (js.Count > 0)
        {
            var gift = new GiftJsonData(js[0]);
            gift.ShowData(transform.Find("item_detail"));

            m_btClose = transform.Find("bt_yes").GetComponent<HudInput>();
            m_btClose.SetMouseUpCallback((GameObject go) =>
            {
                Destroy(this.gameObject);
            });
            SceneManage.PlaySound("firework");
            SceneManage.PlaySound("item");
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    public void InitDataWitJson(LitJson.JsonData js)
    {
        // A null object closes the dialog at once, the same way an empty array does in InitData.
        if (js != null)
        {
            var gift = new GiftJsonData(js);
            gift.ShowData(transform.Find("item_detail"));

            m_btClose = transform.Find("bt_yes").GetComponent<HudInput>();
            m_btClose.SetMouseUpCallback((GameObject go) =>
            {
                Destroy(this.gameObject);
            });
            SceneManage.PlaySound("firework");
            SceneManage.PlaySound("item");
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    private void OnBtClose(GameObject go)
    {
        Destroy(this.gameObject);
    }

    private void OnBtYes(GameObject go)
    {
        Destroy(this.gameObject);
    }
}

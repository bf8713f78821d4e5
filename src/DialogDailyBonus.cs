/*
 * Shows one gift from server JSON in the "item_detail" child, makes "bt_yes" destroy the dialog,
 * and plays two sounds. When there is nothing to show, the dialog destroys itself at once.
 * InitData takes an array and uses its first element; InitDataWitJson takes a single gift object.
 */
using UnityEngine;
using LitJson;

public class DialogDailyBonus : MonoBehaviour
{
    private HudInput m_btClose;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void InitData(JsonData js)
    {
        // Only js[0] is shown; any further elements are ignored.
        if (js.Count > 0)
        {
            GiftJsonData gift = new GiftJsonData(js[0]);
            gift.ShowData(transform.Find("item_detail"));
            m_btClose = transform.Find("bt_yes").GetComponent<HudInput>();
            m_btClose.SetMouseUpCallback((GameObject go) =>
            {
                Destroy(gameObject);
            });
            SceneManage.PlaySound("firework", false);
            SceneManage.PlaySound("item", false);
        }
        else
        {
            Destroy(gameObject);
        }
    }

     public void InitDataWitJson(JsonData js)
    {
        // A null argument destroys the dialog without showing anything.
        if (js != null)
        {
            GiftJsonData gift = new GiftJsonData(js);
            gift.ShowData(transform.Find("item_detail"));
            m_btClose = transform.Find("bt_yes").GetComponent<HudInput>();
            m_btClose.SetMouseUpCallback((GameObject go) =>
            {
                Destroy(gameObject);
            });
            SceneManage.PlaySound("firework", false);
            SceneManage.PlaySound("item", false);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}

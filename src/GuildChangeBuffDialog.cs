/*
 * Dialog for picking a stat type for one guild buff slot. Start looks up one button, icon and
 * label per child of "buff_type" and wires clicks. Show activates the object and runs a coroutine
 * that waits for the "icon_status" asset bundle and for Start to finish before filling icons and
 * labels. A click on a type reports the slot number and type index through the change callback,
 * and closing calls the save callback before hiding. SetSlotNumber and SetCB are expected to be
 * called before Show, since the labels and callbacks read them.
 */
using UnityEngine;
using System.Collections;
using System;

public class GuildChangeBuffDialog : MonoBehaviour
{
    private HudInput m_btCloseDialogChangeBuff;
    private HudInput[] m_btBuffType;

    private SpriteRenderer[] m_sprBuffType;
    private TypogenicText[] m_TextBuffType;
    public int m_buffTypeCode = -1;
    private int m_nBuffSlotNumber = -1;

    bool m_bStartDone = false;
    private Action<int, int> m_CBChangeBuffDone = null;
    private Action m_CBSaveChangeBuff = null;

    private Transform m_tBuffTypeHightlight;

    void Start()
    {
        m_btCloseDialogChangeBuff = transform.Find("bt_close").GetComponent<HudInput>();
        m_btCloseDialogChangeBuff.SetMouseUpCallback(OnClickCloseBuffSlot);

        int nBuffTypeCount = transform.Find("buff_type").childCount;
        m_btBuffType = new HudInput[nBuffTypeCount];

        m_sprBuffType = new SpriteRenderer[nBuffTypeCount];
        m_TextBuffType = new TypogenicText[nBuffTypeCount];
        for (int i = 0; i < m_btBuffType.Length; ++i)
        {
            // Buttons are named from 1, so index i maps to "bt_buffSlot_" + (i + 1); the child
            // count must not exceed the nine entries in the GuildBuffData text and icon tables.
            m_btBuffType[i] = transform.Find("buff_type/bt_buffSlot_" + (i + 1)).GetComponent<HudInput>();
            m_btBuffType[i].SetMouseUpCallback(OnClickBuffType);

            m_TextBuffType[i] = transform.Find("buff_type/bt_buffSlot_" + (i + 1) + "/text_bonus_name").GetComponent<TypogenicText>();
            m_sprBuffType[i] = transform.Find("buff_type/bt_buffSlot_" + (i + 1) + "/buff_icon").GetComponent<SpriteRenderer>();
        }

        m_tBuffTypeHightlight = transform.Find("buffSlot_HL").GetComponent<Transform>();

        SetPositionBuffHightlight();
        m_bStartDone = true;
    }

    void Update()
    {
        
    }

    void OnClickCloseBuffSlot(GameObject go)
    {
        if(m_CBSaveChangeBuff != null)
        {
            m_CBSaveChangeBuff();
        }

        Hide();
    }

    public void Show()
    {
        gameObject.SetActive(true);

        // Clears the previous choice, so the highlight is hidden once the coroutine finishes.
        m_buffTypeCode = -1;
        StartCoroutine(SetBuffIconInfo());
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void SetCB(Action<int, int> CBChangeBuffDone, Action CBSaveChangeBuff)
    {
        m_CBChangeBuffDone = CBChangeBuffDone;
        m_CBSaveChangeBuff = CBSaveChangeBuff;
    }

    void OnClickBuffType(GameObject go)
    {
        for(int i = 0; i < m_btBuffType.Length; ++i)
        {
            if(go == m_btBuffType[i].gameObject)
            {
                // If the clicked object matches no button, the previous type index is kept and
                // reported again.
                m_buffTypeCode = i;
                break;
            }
        }

        if(m_CBChangeBuffDone != null)
        {
            m_CBChangeBuffDone(m_nBuffSlotNumber, m_buffTypeCode);
        }

        SetPositionBuffHightlight();
    }

    private void SetPositionBuffHightlight()
    {
        if(m_buffTypeCode >= 0)
        {
            Vector3 v3Pos;
            
            Vector3 v3SlotPos = m_btBuffType[m_buffTypeCode].transform.position;
            // Takes x and y from the chosen button and keeps the highlight's own z so its draw
            // depth does not change.
            v3Pos = new Vector3(v3SlotPos.x, m_btBuffType[m_buffTypeCode].transform.position.y, m_tBuffTypeHightlight.position.z);
            m_tBuffTypeHightlight.position = v3Pos;
            m_tBuffTypeHightlight.gameObject.SetActive(true);
        }
        else
        {
            m_tBuffTypeHightlight.gameObject.SetActive(false);
        }
    }

    IEnumerator SetBuffIconInfo()
    {
        WWW w = ABLoader.PrepareAssetBundleFromFileCompressSync("icon_status");

        // Wait for it to finish
        if (w != null)
        {
            // Show can run before Start, so the loop also waits on m_bStartDone, because the
            // arrays filled below are created in Start.
            while (!w.isDone || !m_bStartDone)
            {
                yield return new WaitForEndOfFrame();
            }

            ABLoader.SetAsset("icon_status", w);

            w = null;
        }
        else
        {
            while (!m_bStartDone)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        for (int i = 0; i < m_sprBuffType.Length; ++i)
        {
            m_sprBuffType[i].sprite = ABLoader.Load("icon_status", GuildBuffData.BuffSlotIcon[i], typeof(Sprite)) as Sprite;
            m_sprBuffType[i].transform.localScale = new Vector3(2.25f, 2.25f, 2.25f);
            // Each label shows the multiplier of the current slot, e.g. 5 for slot 2; the slot
            // number must be 0 to 3 here.
            m_TextBuffType[i].Text = GameUtil.TEXT(GuildBuffData.BuffSlotText[i], (int)(GuildBuffData.BuffMultiplier[m_nBuffSlotNumber]));
        }

        SetPositionBuffHightlight();
    }

    public void SetSlotNumber(int nBuffSlotNumber)
    {
        m_nBuffSlotNumber = nBuffSlotNumber;
    }
}

/*
 * A spin dialog in which a strip of 11 reward icons scrolls left, speeds up, slows down and stops
 * with the server-granted reward at the center. SetJsonData must run before Start, because Start
 * reads the reward list and text objects that it stores. Pressing wish calls SpinReward, and a
 * status-1 reply starts the spin. Update then recycles icons and counts them until the jackpot
 * icon crosses the center. Between spins, Update shows the countdown and re-enables the wish
 * button when it ends.
 */
using UnityEngine;
using LitJson;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

public partial class LuckySpinDialog : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        if (!ABLoader.IsReady())
            return;

        m_strReady = GameUtil.TEXT("wishing_wait_ready");

        // The first 12 spin_reward entries fill the fixed preview icons in order.
        m_ItemPossibleShow = new GiftAllItemIcon[12];
        for (int i = 0; i < 12; i++)
        {
            GiftJsonData opg = new GiftJsonData(m_jsSpinRewardUse[i]);
            m_ItemPossibleShow[i] = new GiftAllItemIcon();
            m_ItemPossibleShow[i].Init(transform.Find("DLG/bg_2/item_show/icon_lucky_spin_" + (i+1)), opg.Item(), false);
        }

        m_limitLeft = transform.Find("DLG/left_limit");
        m_fCenter = transform.Find("DLG/center_limit").position.x;
        m_gBar = transform.Find("DLG/bar/item_spin").gameObject;
        m_objSpinItem = new GameObject[11];
        m_ItemSpinShow = new GiftAllItemIcon[11];
        float fL = 0;
        m_fStep = 0;
        for (int i = 0; i < 11; i++)
        {
            GiftJsonData opg = GetRandomGift();
            m_objSpinItem[i] = transform.Find("DLG/bar/item_spin/icon_lucky_spin_" + (i + 1)).gameObject;
            m_ItemSpinShow[i] = new GiftAllItemIcon();
            m_ItemSpinShow[i].Init(m_objSpinItem[i].transform, opg.Item(), false);
            if (i == 0)
                fL = m_objSpinItem[i].transform.position.x;

            if (i == 1)
                m_fStep = m_objSpinItem[i].transform.position.x - fL;

            m_fTailPos = m_objSpinItem[i].transform.position.x;
        }
        m_fTailPos -= fL;
        m_fTailPos += m_fStep;

        m_textNumSpin.Text = GameUtil.TEXT("wishing_next_wish");
        m_textNumSpin.gameObject.SetActive(false);

        CheckEnableWishButton();
    }

    internal void SetJsonData(JsonData jsWishing)
    {
        m_btWish = transform.Find("DLG/bt_wish").GetComponent<HudInput>();
        m_btClose = transform.Find("DLG/bt_wish_close").GetComponent<HudInput>();

        m_textNumSpin = transform.Find("DLG/text_numspin").GetComponent<TypogenicText>();
        m_textTimeCount = transform.Find("DLG/text_times").GetComponent<TypogenicText>();

        m_btWish.SetMouseUpCallback(OnBtClick);
        m_btClose.SetMouseUpCallback(OnBtClick);

        m_jsSpinRewardUse = jsWishing["spin_reward"];
        JsonData jsWish = jsWishing["wish_time_data"];


        m_strTimes = jsWish["times"].ToString();
        // next_spin is the number of seconds until the next wish. m_FinishTime stores now plus
        // that, in ticks, for comparison with the current time.
        double fSpin = double.Parse(jsWish["next_spin"].ToString());

        m_FinishTime = new TimeSpan(DateTime.Now.Ticks);
        m_FinishTime += TimeSpan.FromSeconds(fSpin);

        m_btWish.m_bEnable = false;
        GameUtil.UpdateBtnSelected(m_btWish, GameUtil.colorDisable);

        CheckEnableWishButton();
    }

    void CheckEnableWishButton()
    {
        // m_strTimes holds a pair such as "2/5". The text shows it whole, and the part before the
        // slash is the spins left. With "0/5" the button is disabled, the text turns red and the
        // countdown is hidden. With spins left but the timer still running, the button stays
        // disabled and the text stays white.
        m_textNumSpin.Text = GameUtil.TEXT("wishing_per_day").Replace("%d", m_strTimes);
        int spin = (int.Parse(m_strTimes.Split('/')[0]));
        bool bIsCoutingDown = (m_FinishTime.Ticks > DateTime.Now.Ticks);
        if (spin <= 0 || bIsCoutingDown)
        {
            m_btWish.m_bEnable = false;
            GameUtil.UpdateBtnSelected(m_btWish, GameUtil.colorDisable);
            if (spin <= 0)
                m_textNumSpin.ColorBottomLeft = Color.red;
            else
                m_textNumSpin.ColorBottomLeft = Color.white;

            m_textNumSpin.gameObject.SetActive(true);
        }
        else
        {
            m_btWish.m_bEnable = true;
            GameUtil.UpdateBtnSelected(m_btWish, GameUtil.colorEnable);
            m_textNumSpin.ColorBottomLeft = Color.white;
            m_textNumSpin.gameObject.SetActive(true);
        }

        if (spin <= 0)
            m_textTimeCount.gameObject.SetActive(false);
        else
            m_textTimeCount.gameObject.SetActive(true);
    }

    GiftJsonData GetRandomGift()
    {
        // k runs from 0 to 140 and picks a spin_reward index by weight: 0 to 14 gives index 0, 15
        // to 24 gives index 1, and so on up to 133 to 139 for index 11. A k that passes every test
        // leaves j at 0. The granted reward comes from GetFinalGift instead.
        int k = UnityEngine.Random.Range(0, 141);
        int j = 0;
        if (k < 15)
        {
            j = 0;
        }
        else if (k < 25)
        {
            j = 1;
        }
        else if (k < 30)
        {
            j = 2;
        }
        else if (k < 60)
        {
            j = 3;
        }
        else if (k < 75)
        {
            j = 4;
        }
        else if (k < 80)
        {
            j = 5;
        }
        else if (k < 85)
        {
            j = 6;
        }
        else if (k < 88)
        {
            j = 7;
        }
        else if (k < 108)
        {
            j = 8;
        }
        else if (k < 123)
        {
            j = 9;
        }
        else if (k < 133)
        {
            j = 10;
        }
        else if (k < 140)
        {
            j = 11;
        }

        return new GiftJsonData(m_jsSpinRewardUse[j]);
    }

    GiftJsonData GetFinalGift()
    {
        return new GiftJsonData(m_jsPlayerGotReward);
    }

    // Update is called once per frame
    void Update()
    {
        if (!ABLoader.IsReady())
            return;

        if (m_bBeginSpin)
        {
            m_gBar.transform.Translate(new Vector3(-m_fSpeed * Time.smoothDeltaTime, 0, 0));

            // m_nRoundJackpot is 20 to 29. The strip accelerates until 10 wraps remain before the
            // jackpot, with m_fVelo rising by 20 per second and speed capped at 12. It then slows
            // by 5 per second down to a floor of 1.5.
            if (m_nCount < m_nRoundJackpot - 10)
            {
                m_fVelo += Time.smoothDeltaTime * 20;
                m_fSpeed += Time.smoothDeltaTime * m_fVelo;

                if (m_fSpeed > 12)
                {
                    m_fSpeed = 12;
                }
            }
            else
            {
                m_fSpeed -= Time.smoothDeltaTime * 5;

                if (m_fSpeed < 1.5f)
                {
                    m_fSpeed = 1.5f;
                }
            }



            bool bPlayed = false;
            for (int i = 0; i < 11; i++)
            {
                // A slot past the left limit jumps forward by m_fTailPos and gets a new random
                // gift. Only one pop sound plays per frame, however many slots wrap.
                if (m_objSpinItem[i].transform.position.x < m_limitLeft.position.x)
                {
                    Vector3 vPos = m_objSpinItem[i].transform.position;
                    vPos.x += m_fTailPos;
                    m_objSpinItem[i].transform.position = vPos;

                    GiftJsonData opg = GetRandomGift();
                    m_ItemSpinShow[i].Init(m_objSpinItem[i].transform, opg.Item(), false);

                    if (!bPlayed)
                    {
                        SceneManage.PlaySound("pop4b");
                        bPlayed = true;
                    }

                    ++m_nCount;
                    // The m_nRoundJackpot-th wrapped slot shows the server's reward instead, and
                    // its index is kept so the strip can stop when that slot reaches the center.
                    if (m_nCount == m_nRoundJackpot)
                    {
                        GiftAllItem itemGived = GetFinalGift().Item();
                        itemGived.SendFeedWishing();
                        m_ItemSpinShow[i].Init(m_objSpinItem[i].transform, itemGived, false);

                        m_nIdJackpot = i;
                    }
                }

                // Slots within 1 unit of the center scale up. At the center the scale is 2; at 0.8
                // away, x and y are 1.6 and z is 2.4. At 1 away it reaches 1.5, the same as the
                // value used outside.
                float fDis = Mathf.Abs(m_objSpinItem[i].transform.position.x - m_fCenter);
                if (fDis < 1)
                {
                    float fSmallLevel = fDis * 0.5f;
                    m_objSpinItem[i].transform.localScale = new Vector3(2 - fSmallLevel, 2 - fSmallLevel, 2 + fSmallLevel);
                }
                else
                {
                    m_objSpinItem[i].transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
                }



                if (m_nIdJackpot == i)
                {
                    // Stopping returns to state 0 so the countdown resumes. It also rechecks the
                    // wish button and gives the close button back its callback.
                    if (m_objSpinItem[i].transform.position.x <= m_fCenter)
                    {
                        SceneManage.ShowSpinRewardBonus(m_jsPlayerGotReward);
                        m_bBeginSpin = false;
                        m_nState = 0;
                        CheckEnableWishButton();

                        m_btClose.m_bEnable = true;
                        m_btClose.SetMouseUpCallback(OnBtClick);
                    }
                }
            }
        }

        if (m_nState == 0)
        {
            TimeSpan ts = m_FinishTime.Subtract(new TimeSpan(DateTime.Now.Ticks));
            GameUtil.CountTime(m_textTimeCount, ts, m_strReady);
            // Once the timer has run out and the button is off, the check can turn it back on.
            if (!m_btWish.m_bEnable && ts.TotalSeconds <= 0)
            {
                CheckEnableWishButton();
            }
        }
    }

    private void OnBtClick(GameObject go)
    {
        if (go == m_btWish.gameObject)
        {
            // State 1 pauses the countdown during the spin. The close button stays disabled, with
            // its callback removed, until the spin ends or the call fails.
            m_nState = 1;
            m_nIdJackpot = -1;
            m_nCount = 0;

            m_nRoundJackpot = 10 + UnityEngine.Random.Range(10, 20);

            // m_elapsedtime keeps the current second, and CallLuckySpinAPI sends the difference in
            // seconds to SpinReward.
            m_elapsedtime = (uint)DateTime.Now.Second;

            CallLuckySpinAPI(true);

            m_btClose.m_bEnable = false;
            m_btClose.SetMouseUpCallback(null);
            m_btWish.m_bEnable = false;
            GameUtil.UpdateBtnSelected(m_btWish, GameUtil.colorDisable);
        }

        if (go == m_btClose.gameObject)
        {
            Destroy(gameObject);

            if (m_acClose != null)
            {
                m_acClose();
            }
        }
    }

    private void CallLuckySpinAPI(bool getReward)
    {
        if (getReward)
        {
            m_elapsedtime = ((uint)DateTime.Now.Second) - m_elapsedtime;

            CallService.Use(this).SpinReward(m_elapsedtime, CBSpinRewardDone);
        }
        else
        {
            // With getReward false, this only restores the idle state: the spin is off, the button
            // is rechecked, the state is 0 and the close button works again.
            m_bBeginSpin = false;
            CheckEnableWishButton();
            m_nState = 0;

            m_btClose.m_bEnable = true;
            m_btClose.SetMouseUpCallback(OnBtClick);
        }
    }

    public void CBSpinRewardDone(bool access, string result)
    {
        if (access)
        {
            JsonReader reader = new JsonReader(result);
            JsonData jdata = JsonMapper.ToObject(reader);
            if (jdata["status"].ToString() == "1")
            {
                JsonData JSDATA = jdata["data"];
                // The save is updated before the reward and wish data are read from the same
                // reply. SetJsonData also restarts the countdown from the new next_spin.
                GamePlay.data.UpdateGameSave(JSDATA, true);

                m_jsPlayerGotReward = JSDATA["spin_reward"];
                SetJsonData(JSDATA["wishing"]);

                // The spin starts only on a status-1 reply; any other status turns the buttons
                // back on.
                m_bBeginSpin = true;
                // Speed and its growth start at zero, so each spin accelerates from rest.
                m_fVelo = 0;
                m_fSpeed = 0;
            }
            else
            {
                CallLuckySpinAPI(false);
            }
        }
        else
        {
            // A failed connection restores the idle state and shows an error box whose handler is
            // empty.
            CallLuckySpinAPI(false);
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_access_server_fail"), () =>
            {
            }, "UI_12");
        }
    }

    public void SetCloseCallback(System.Action acClose)
    {
        m_acClose = acClose;
    }

    void OnDestroy()
    {
        // Forces a full garbage collection and waits for finalizers whenever the dialog is
        // destroyed.
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
    }
}

/*
 * Runs a lucky-spin dialog in which a strip of 11 icons scrolls left. Icons that leave the view
 * wrap back to the tail with random rewards, and the strip stops once the server-chosen reward
 * reaches the center marker. SetJsonData must run before Start, because Start reads the reward
 * table and the labels that only SetJsonData assigns. SetJsonData is called again with fresh data
 * after each successful spin reply. A wish click locks both buttons and calls the spin service,
 * and the reply callback either starts the animation in Update or resets the buttons. While
 * m_nState is 0, Update shows a countdown to the next allowed wish and re-checks the button once
 * it expires.
 */
using LitJson;
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using UnityEngine;

public class LuckySpinDialog : MonoBehaviour
{
    /// <summary>
    /// Twelve fixed icons showing each possible reward, bound one-to-one to the first twelve
    /// entries of the reward table.
    /// </summary>
    private GiftAllItemIcon[] m_ItemPossibleShow;
    /// <summary>
    /// Icon wrappers for the 11 scrolling strip items, at the same index as the matching object in
    /// m_objSpinItem.
    /// </summary>
    private GiftAllItemIcon[] m_ItemSpinShow;
    private GameObject[] m_objSpinItem;
    private GameObject m_gBar;
    private Transform m_limitLeft;
    private HudInput m_btWish;
    private HudInput m_btClose;
    /// <summary>
    /// Span of the whole strip: the distance from the first to the last icon plus one spacing. An
    /// icon that passes m_limitLeft is moved right by this amount to become the new tail.
    /// </summary>
    private float m_fTailPos;
    private float m_fStep;
    /// <summary>
    /// World x of the center marker; both the zoom effect and the landing test measure against it.
    /// </summary>
    private float m_fCenter;
    private JsonData m_jsSpinRewardUse;
    /// <summary>
    /// Reward returned by the server for the current spin; GetFinalGift builds the landing icon
    /// from it and it is passed to the reward popup.
    /// </summary>
    private JsonData m_jsPlayerGotReward;
    private Action m_acClose;
    private TypogenicText m_textNumSpin;
    private TypogenicText m_textTimeCount;
    /// <summary>
    /// Moment the next wish is allowed, held as a TimeSpan of local DateTime ticks so it can be
    /// compared with DateTime.Now.Ticks.
    /// </summary>
    private TimeSpan m_FinishTime;
    private String m_strReady;
    private String m_strTimes;
    /// <summary>
    /// Second-of-minute read at the wish click; CallLuckySpinAPI replaces it with the difference to
    /// a second reading and sends that to the service.
    /// </summary>
    private ObscuredUInt m_elapsedtime;

    /// <summary>
    /// Index of the strip icon carrying the final reward, or -1 before that icon has been placed.
    /// </summary>
    private int m_nIdJackpot = -1;
    private bool m_bBeginSpin = false;
    /// <summary>
    /// Number of icon wraps in the current spin; it is compared with m_nRoundJackpot to decide when
    /// to slow down and when to place the reward.
    /// </summary>
    private int m_nCount = 0;
    private int m_nRoundJackpot = 100;
    private float m_fSpeed = 3.0f;
    private float m_fVelo = 0;
    /// <summary>
    /// 0 while idle, so Update runs the countdown; 1 from a wish click until the spin lands or the
    /// request fails.
    /// </summary>
    private int m_nState = 0;

    // Use this for initialization
    void Start()
    {
        // Without ready asset bundles, neither this setup nor Update does anything.
        if (!ABLoader.IsReady())
            return;
        m_strReady = GameUtil.TEXT("wishing_wait_ready");
        m_ItemPossibleShow = new GiftAllItemIcon[12];
        // Icons 1 to 12 under item_show are bound to reward entries 0 to 11, so the table needs at
        // least twelve entries.
        for (int i = 0; i < 12; ++i)
        {
            GiftJsonData gft = new GiftJsonData(m_jsSpinRewardUse[i]);
            m_ItemPossibleShow[i] = new GiftAllItemIcon();
            m_ItemPossibleShow[i].Init(transform.Find("DLG/bg_2/item_show/icon_lucky_spin_" + (i + 1)), gft.Item());
        }
        m_limitLeft = transform.Find("DLG/left_limit");
        m_fCenter = transform.Find("DLG/center_limit").transform.position.x;
        m_gBar = transform.Find("DLG/bar/item_spin").gameObject;
        m_objSpinItem = new GameObject[11];
        m_ItemSpinShow = new GiftAllItemIcon[11];
        float fLeftPos = 0.0f;
        m_fStep = 0.0f;
        // Each strip slot gets a weighted random reward. The x positions of slots 0 and 1 give the
        // spacing, and the last slot's x is left in m_fTailPos.
        for (int i = 0; i < 11; ++i)
        {
            GiftJsonData gft = GetRandomGift();
            m_objSpinItem[i] = transform.Find("DLG/bar/item_spin/icon_lucky_spin_" + (i + 1)).gameObject;
            m_ItemSpinShow[i] = new GiftAllItemIcon();
            m_ItemSpinShow[i].Init(m_objSpinItem[i].transform, gft.Item());
            if (i == 0)
            {
                fLeftPos = m_objSpinItem[i].transform.position.x;
            }
            if (i == 1)
            {
                m_fStep = m_objSpinItem[i].transform.position.x - fLeftPos;
            }
            m_fTailPos = m_objSpinItem[i].transform.position.x;
        }
        // Example: a first icon at x 0 with spacing 1 puts the eleventh at 10, so the tail span is
        // 10 - 0 + 1 = 11.
        m_fTailPos -= fLeftPos;
        m_fTailPos += m_fStep;
        m_textNumSpin.Text = GameUtil.TEXT("wishing_next_wish");
        m_textNumSpin.gameObject.SetActive(false);
        CheckEnableWishButton();
    }

    internal void SetJsonData(JsonData jsWishing)
    {
        // Buttons and labels are looked up on every call, so this works before Start and again
        // after each spin reply.
        m_btWish = transform.Find("DLG/bt_wish").GetComponent<HudInput>();
        m_btClose = transform.Find("DLG/bt_wish_close").GetComponent<HudInput>();
        m_textNumSpin = transform.Find("DLG/text_numspin").GetComponent<TypogenicText>();
        m_textTimeCount = transform.Find("DLG/text_times").GetComponent<TypogenicText>();
        m_btWish.SetMouseUpCallback(OnBtClick);
        m_btClose.SetMouseUpCallback(OnBtClick);
        m_jsSpinRewardUse = jsWishing["spin_reward"];
        JsonData jwishdata = jsWishing["wish_time_data"];
        // Kept as slash-separated text; CheckEnableWishButton treats the number before the slash
        // as the remaining count.
        m_strTimes = jwishdata["times"].ToString();
        double fSecNextSpin = double.Parse(jwishdata["next_spin"].ToString());
        // The next_spin seconds are added to the current time; for example, "90" allows the next
        // wish 90 seconds from now.
        m_FinishTime = new TimeSpan(DateTime.Now.Ticks);
        m_FinishTime = m_FinishTime + TimeSpan.FromSeconds(fSecNextSpin);

        // Disabled first; CheckEnableWishButton turns it back on if a wish is possible.
        m_btWish.m_bEnable = false;
        GameUtil.UpdateBtnSelected(m_btWish, GameUtil.colorDisable);
        CheckEnableWishButton();
    }
    private void CheckEnableWishButton()
    {

        // Example: times "2/3" gives 2 remaining. The button is enabled only when that count is
        // above 0 and m_FinishTime has passed.
        m_textNumSpin.Text = GameUtil.TEXT("wishing_per_day").Replace("%d", m_strTimes);
        int nRemainSpin = int.Parse(m_strTimes.Split('/')[0]);
        bool bResTime = (m_FinishTime.Ticks > DateTime.Now.Ticks);
        if (nRemainSpin <= 0 || bResTime)
        {
            m_btWish.m_bEnable = false;
            GameUtil.UpdateBtnSelected(m_btWish, GameUtil.colorDisable);
            // The label is red when no wishes remain and white when the only block is the timer.
            if (nRemainSpin <= 0)
            {
                m_textNumSpin.ColorBottomLeft = Color.red;
            }
            else
            {
                m_textNumSpin.ColorBottomLeft = Color.white;
            }
            m_textNumSpin.gameObject.SetActive(true);
        }
        else
        {
            m_btWish.m_bEnable = true;
            GameUtil.UpdateBtnSelected(m_btWish, GameUtil.colorEnable);
            m_textNumSpin.ColorBottomLeft = Color.white;
            m_textNumSpin.gameObject.SetActive(true);
        }
        // The countdown label is hidden once no wishes remain, since there is nothing to count
        // down to.
        if (nRemainSpin <= 0)
        {
            m_textTimeCount.gameObject.SetActive(false);
        }
        else
        {
            m_textTimeCount.gameObject.SetActive(true);
        }
    }

    private GiftJsonData GetRandomGift()
    {
        // Weighted pick over 141 values (0 to 140). Entries 0 to 11 cover 15, 10, 5, 30, 15, 5, 5,
        // 3, 20, 15, 10 and 7 values. A roll of 140 matches no branch and keeps index 0, so entry
        // 0 gets sixteen. Example: roll 57 is below 60 but not below 30, so it picks entry 3.
        int nNum = UnityEngine.Random.Range(0, 141);
        int nGiftNormal = 0;
        if (nNum < 15)
        {
            nGiftNormal = 0;
        }
        else if (nNum < 25)
        {
            nGiftNormal = 1;
        }
        else if (nNum < 30)
        {
            nGiftNormal = 2;
        }
        else if (nNum < 60)
        {
            nGiftNormal = 3;
        }
        else if (nNum < 75)
        {
            nGiftNormal = 4;
        }
        else if (nNum < 80)
        {
            nGiftNormal = 5;
        }
        else if (nNum < 85)
        {
            nGiftNormal = 6;
        }
        else if (nNum < 88)
        {
            nGiftNormal = 7;
        }
        else if (nNum < 108)
        {
            nGiftNormal = 8;
        }
        else if (nNum < 123)
        {
            nGiftNormal = 9;
        }
        else if (nNum < 133)
        {
            nGiftNormal = 10;
        }
        else if (nNum < 140)
        {
            nGiftNormal = 11;
        }
        GiftJsonData gft = new GiftJsonData(m_jsSpinRewardUse[nGiftNormal]);
        return gft;
    }
    private GiftJsonData GetFinalGift()
    {
        // Built from the reward stored by CBSpinRewardDone, so it is meaningful only after a
        // successful reply.
        GiftJsonData gft = new GiftJsonData(m_jsPlayerGotReward);
        return gft;
    }
    // Update is called once per frame
    void Update()
    {
        if (!ABLoader.IsReady())
            return;
        if (m_bBeginSpin)
        {
            // Moves the parent bar left; the icons move with it, so their world x falls every
            // frame.
            m_gBar.transform.Translate(new Vector3(-m_fSpeed * Time.smoothDeltaTime, 0, 0));
            // Speed rises until ten wraps before the landing count and falls afterwards.
            // Acceleration grows by 20 per second and speed is capped at 12; later speed drops by
            // 5 per second but never below 1.5, so the strip keeps moving until it lands. Example:
            // with m_nRoundJackpot 25, slowing starts at count 15.
            if (m_nCount < m_nRoundJackpot - 10)
            {
                m_fVelo += (Time.smoothDeltaTime * 20);
                m_fSpeed += Time.smoothDeltaTime * m_fVelo;
                if (m_fSpeed > 12)
                {
                    m_fSpeed = 12.0f;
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
            // Plays the wrap sound at most once per frame, even when several icons wrap together.
            bool bAlreadyPlay = false;
            for (int i = 0; i < 11; ++i)
            {
                // An icon past the left limit jumps to the tail and gets a new random reward.
                if (m_objSpinItem[i].transform.position.x < m_limitLeft.position.x)
                {
                    Vector3 vn = m_objSpinItem[i].transform.position;
                    vn.x = vn.x + m_fTailPos;
                    m_objSpinItem[i].transform.position = vn;
                    GiftJsonData gft = GetRandomGift();
                    m_ItemSpinShow[i].Init(m_objSpinItem[i].transform, gft.Item());
                    if (!bAlreadyPlay)
                    {
                        SceneManage.PlaySound("pop4b");
                        bAlreadyPlay = true;
                    }
                    ++m_nCount;
                    // The icon that wraps on the landing count shows the server's reward instead
                    // and becomes the target. It starts at the tail, so it crosses the view while
                    // the strip is slowing.
                    if (m_nCount == m_nRoundJackpot)
                    {
                        GiftAllItem itm = GetFinalGift().Item();
                        itm.SendFeedWishing();
                        m_ItemSpinShow[i].Init(m_objSpinItem[i].transform, itm);
                        m_nIdJackpot = i;
                    }
                }
                float fCenter;
                // Zoom by distance d from the center: within 1 unit, x and y scale to 2 - d/2 and
                // z to 2 + d/2. For example, d 0.4 gives 1.8, 1.8, 2.2, and at d 1 the size meets
                // the 1.5 used elsewhere.
                fCenter = Mathf.Abs(m_objSpinItem[i].transform.position.x - m_fCenter);
                if (fCenter < 1.0f)
                {
                    float fScale = fCenter * 0.5f;
                    m_objSpinItem[i].transform.localScale = new Vector3(2.0f - fScale, 2.0f - fScale, 2.0f + fScale);
                }
                else
                {
                    m_objSpinItem[i].transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
                }
                if (m_nIdJackpot == i)
                {
                    // The spin ends when the target reaches or passes the center: the reward popup
                    // opens, the state returns to idle and the buttons are restored.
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
        // The countdown runs only while idle. Once time is up and the button is still disabled,
        // the button state is re-checked each frame.
        if (m_nState == 0)
        {
            TimeSpan timeLeft = m_FinishTime.Subtract(new TimeSpan(DateTime.Now.Ticks));
            GameUtil.CountTime(m_textTimeCount, timeLeft, m_strReady);
            if (!m_btWish.m_bEnable && timeLeft.TotalSeconds <= 0)
            {
                CheckEnableWishButton();
            }
        }
    }
    void OnBtClick(GameObject go)
    {
        if (go == m_btWish.gameObject)
        {
            // State 1 stops the countdown branch in Update; the counters are cleared for the new
            // spin.
            m_nState = 1;
            m_nIdJackpot = -1;
            m_nCount = 0;

            // Range(10, 20) returns 10 to 19, so the landing count is 20 to 29 wraps.
            m_nRoundJackpot = 10 + UnityEngine.Random.Range(10, 20);
            m_elapsedtime = (ObscuredUInt)DateTime.Now.Second;
            // The close button is locked while the request and animation run. It is re-enabled
            // when the spin lands or the request fails.
            CallLuckySpinAPI(true);
            m_btClose.m_bEnable = false;
            m_btClose.SetMouseUpCallback(null);
            m_btWish.m_bEnable = false;
            GameUtil.UpdateBtnSelected(m_btWish, GameUtil.colorDisable);
        }
        if (go == m_btClose.gameObject)
        {
            // Destroy takes effect at the end of the frame, so the close callback still runs while
            // the dialog exists.
            GameObject.Destroy(this.gameObject);
            if (m_acClose != null)
                m_acClose();
        }
    }
    void CallLuckySpinAPI(bool getReward)
    {
        if (getReward)
        {
            // Unsigned subtraction of the two second-of-minute readings; the result is the value
            // sent with the spin request.
            m_elapsedtime = (ObscuredUInt)((uint)DateTime.Now.Second - m_elapsedtime);
            CallService.Use(this).SpinReward(m_elapsedtime, CBSpinRewardDone);
        }
        else
        {
            // Reset path for a failed request or a reply whose status is not "1".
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
            JsonData data = JsonMapper.ToObject(reader);
            // The animation starts only on status "1". Any other status resets the buttons
            // and state.
            if (data["status"].ToString() == "1")
            {
                JsonData jsData = data["data"];
                GamePlay.data.UpdateGameSave(jsData);
                m_jsPlayerGotReward = jsData["spin_reward"];
                // Refreshes the counts and timer from the returned data; m_nState stays 1, so the
                // countdown waits until the spin lands.
                SetJsonData(jsData["wishing"]);
                // The animation starts from rest, and Update builds speed up from zero.
                m_bBeginSpin = true;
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
            // On a network failure the buttons and state are reset.
            CallLuckySpinAPI(false);
            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"),
                                    GameUtil.TEXT("alert_access_server_fail"), () =>
                                    {
                                    }
                                    );
        }
    }

    public void SetCloseCallback(Action acClose)
    {
        m_acClose = acClose;
    }
    void OnDestroy()
    {
        // Forces a full garbage collection and waits for finalizers each time the dialog is
        // destroyed.
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
    }
}

/*
 * Drives the in-battle options dialog. All four buttons share OnCLick, which compares the clicked
 * object with each button. Continue destroys the dialog, the camera button cycles a lock mode and
 * reports it through m_acOnBTCam, and home and exit ask for confirmation before invoking their
 * actions. The actions are assigned by other code and are skipped when null.
 */
using UnityEngine;

public class BattleOption : MonoBehaviour
{
    HudInput m_btContinue;
    HudInput m_btCam;
    HudInput m_btHome;
    HudInput m_btExit;

    TypogenicText m_textCamUse;

    internal System.Action<int> m_acOnBTCam;
    internal System.Action m_acOnBTHome;
    internal System.Action m_acOnBTExit;

    int m_nCamLock;

    void Start()
    {

        m_btContinue = transform.Find("DLG/bt_continue").GetComponent<HudInput>();
        m_btCam = transform.Find("DLG/bt_cam").GetComponent<HudInput>();
        m_btHome = transform.Find("DLG/bt_home").GetComponent<HudInput>();
        m_btExit = transform.Find("DLG/bt_exit").GetComponent<HudInput>();


        m_textCamUse = transform.Find("DLG/bt_cam/text").GetComponent<TypogenicText>();
        m_btContinue.SetMouseUpCallback(OnCLick);
        m_btCam.SetMouseUpCallback(OnCLick);
        m_btHome.SetMouseUpCallback(OnCLick);
        m_btExit.SetMouseUpCallback(OnCLick);

        // Starts from the camera's current lock mode so the label matches it.
        m_nCamLock = GameCamera.m_nLockCam;
        SetCamtext();
    }

    void Update()
    {

    }
    void OnCLick(GameObject gObj)
    {
        if (gObj == m_btContinue.gameObject)
        {
            Destroy(gameObject);
        }

        if (gObj == m_btCam.gameObject && m_acOnBTCam != null)
        {
            // Cycles 0, 1, 2, 3 and back to 0; it advances only when m_acOnBTCam is set.
            m_nCamLock++;
            if (m_nCamLock > 3)
            {
                m_nCamLock = 0;
            }
            m_acOnBTCam(m_nCamLock);

            SetCamtext();
        }

        if (gObj == m_btHome.gameObject)
        {
            string sHeader = GameUtil.TEXT("battleoption_return_home_header");
            string sDesc =GameUtil.TEXT("battleoption_return_home_desc");

                // OnBackHomeOK runs only if the player confirms; cancel does nothing.
                GameUtil.ShowMessageBoxCANCEL(sHeader, sDesc, OnBackHomeOK, null, "UI_12");
            
        }

        if (gObj == m_btExit.gameObject)
        {
            string sHeader = GameUtil.TEXT("battleoption_return_areamap_header");
            string sDesc =GameUtil.TEXT("battleoption_return_areamap_desc");

                GameUtil.ShowMessageBoxCANCEL(sHeader, sDesc, OnExitOK, null, "UI_12");
            
        }

    }

    void SetCamtext()
    {
        // Mode 0 shows the CAM_AUTO text; modes 1 to 3 pass the number into the CAM text.
        if (m_nCamLock > 0)
        {
             m_textCamUse.Text = GameUtil.TEXT("CAM" , m_nCamLock);
        }
        else
        {
            m_textCamUse.Text = GameUtil.TEXT("CAM_AUTO");
        }
    }

    void OnBackHomeOK()
    {
        if (m_acOnBTHome != null)
        {
            m_acOnBTHome();
        }
    }

    void OnExitOK()
    {
        if (m_acOnBTExit != null)
        {
            m_acOnBTExit();
        }
    }
}
